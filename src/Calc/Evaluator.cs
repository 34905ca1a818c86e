/*
 * Reduces a token list to one value step by step, rewriting the shared Tokens in place and
 * recording the expression text after each step. Each step takes the innermost parenthesis pair
 * and applies the highest-priority binary operator inside it. When no operator is left, it
 * collapses the pair or the function call around it instead. Sign tokens are folded into operands
 * as they are read.
 */
using System;
using System.Collections;
using Pelvavio.Mathematics;

namespace Calc
{
	public class Evaluator
	{
		private Tokens tokens;
		private DegRadGrad drg;
		private NumberSize size;
		
		public Evaluator(Tokens tokens, DegRadGrad drg)
		{
			this.tokens = tokens;
			this.drg = drg;
			size = tokens.NumberSize;
		}
		
		/// <summary>
		/// pos is the function name's index, so pos + 2 skips the name and its open parenthesis.
		/// Each Number before the closing parenthesis becomes one parameter, with its leading signs
		/// applied, and other tokens are skipped, so "f()" yields an empty array.
		/// </summary>
		private Number[] FunctionParameters(int pos)
		{
			Token token;
			ArrayList pars = new ArrayList();
			
			int start = pos + 2;
			while(!((token = tokens[start++]) is ClosedParenthesis))
			{
				if (token is Number)
				{
					UnaryOperatorEvaluation expr = new UnaryOperatorEvaluation(tokens, start - 1);
					Number num = expr.Result;
					pars.Add( num );
				}
			}
			
			Number[] buf = new Number[ pars.Count ];
			pars.CopyTo( buf );
			
			return buf;
		}
			
		/// <summary>
		/// The last entry holds the final value; a lone token still gets one entry after UnaryPlus
		/// is applied.
		/// </summary>
		public IList Result()
		{
			IList steps = new ArrayList();
			if (tokens.Count == 1)
			{
				Number num = (Number) tokens[0];
				tokens[0] = num.UnaryPlus();
				
				steps.Add(tokens.Expression);
				return steps;
			}
			
			while (tokens.Count > 1)
			{
				PerformStepOfEvaluation();
				
				steps.Add(tokens.Expression);
			}
			
			return steps;
		}

		/*
		 *	Before performing delimited /x + y/ calculations,
		 *	we should erase parentheses and calculate delimitd arguments of methods.
		 */
		
		private void PerformStepOfEvaluation()
		{
			ParenthesesFinder pf = new ParenthesesFinder(tokens);
			Range parentheses = pf.MostNestedPairOfParentheses();
			
			HighestPriorityOperator hpo;
			hpo= new HighestPriorityOperator(tokens, parentheses);
			int pos = hpo.GetPosition();
			
			// No operator was found, remove parenthese pair
			
			if (pos == -1)
			{
				// No parentheses? Let's remove the last operand
				
				if (parentheses == null)
				{
					// The signs directly before the last number are folded into it, then every
					// earlier token is removed.
					int i = tokens.Count - 1;
					
					UnaryOperatorEvaluation expr = new UnaryOperatorEvaluation(tokens, i);
					Number before = expr.Result;
					
					for ( ; i > 0; i--)
						tokens.Remove(0);
						
					tokens[0] = before;
					
					return;
				}
				
				if (parentheses.Begin-1 >= 0 &&
					tokens[parentheses.Begin-1] is Function)
				{
					Token lefttoken = tokens[parentheses.Begin-1];
					
					Functions f = ToolBox.Instance.Functions;
					string definition = f.GetDefinition(lefttoken.Value);
					
					Number result;
					if (definition == null)
					{
						Number[] numbers = FunctionParameters(parentheses.Begin - 1);
						double[] parameters = new double[ numbers.Length ];
						for (int i = 0; i < numbers.Length; i++)
							parameters[ i ] = numbers[ i ].ToDouble();
						
						FunctionResult fr = new FunctionResult(lefttoken.Value, drg, parameters);
						result = new Real(Real.ToString(fr.Result));
					}
					else
					{
						Number[] parameters = FunctionParameters(parentheses.Begin - 1);
						UDF udf= new UDF(parameters, definition, drg, size);
						result = udf.GetResult();
					}
						
					// Removing parentheses and function's name
					do {
						// Deletes from the function name until the closing parenthesis slides into
						// that index, where the result then overwrites it.
						tokens.Remove(parentheses.Begin - 1);
					} while (!(tokens[parentheses.Begin - 1] is ClosedParenthesis));
					
					// Preserving function result
					tokens[parentheses.Begin - 1] = result;
					
					return;
				}
				
				UnaryOperatorEvaluation expr2 = new UnaryOperatorEvaluation(tokens, parentheses.End - 1);
				Token result2 = expr2.Result;
				
				// For ( - 3 ) with Begin 0 and End 3, the sign is folded into 3, and three
				// removals bring the closing parenthesis to Begin, where -3 replaces it.
				for (int i = parentheses.End - parentheses.Begin; i > 0 ; i--)
					tokens.Remove( parentheses.Begin );
				tokens[parentheses.Begin] = result2;
				
				return;
			}
			
			// Current operater was found =================================
				
			UnaryOperatorEvaluation leftEvaluation = new UnaryOperatorEvaluation(tokens, pos - 1);
			Token left = leftEvaluation.Result;
			Token op = tokens[ pos ];
			
			int rightPos = pos;
			while (!(tokens[rightPos] is Number)) rightPos++;
			
			UnaryOperatorEvaluation rightEvaluation = new UnaryOperatorEvaluation(tokens, rightPos);
			Token right = rightEvaluation.Result;
			OperatorEvaluation oe = new OperatorEvaluation((Number) left, op.Value, (Number) right);
			Token resvalue = oe.Result;
			
			int resultPos = RemoveTokens(pos);
			tokens[ resultPos ] = resvalue;
		}
		
		/// <summary>
		/// For 2 * - 3 with pos 1, i backs up to 0 and j reaches 3. Three removals leave the right
		/// number at index 0, returned for the result.
		/// </summary>
		private int RemoveTokens(int pos)
		{
			int i = pos - 1;
			for ( ; i >= 0 && (tokens[i] is Number || tokens[i] is UnaryOperator); i--);
			
			i++;
		
			// skipping last number
			
			int j = pos + 1;
			for ( ; !(tokens[j] is Number); j++);
			
			// removing tokens from i to j
			
			int count = j - i;
			
			for (int t = 0; t < count; t++)
				tokens.Remove(i);
			
			return i;
		}
	}
}
