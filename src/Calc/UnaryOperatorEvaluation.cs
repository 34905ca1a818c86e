/*
 * Reads the number at a position with the sign tokens directly before it applied, leaving the
 * tokens in place.
 */
namespace Calc
{
	public class UnaryOperatorEvaluation
	{
		private Tokens tokens;
		private int pos;
		
		public UnaryOperatorEvaluation(Tokens tokens, int pos)
		{
			this.tokens = tokens;
			this.pos = pos;
		}
		
		private Number Evaluate(string op, Number n)
		{
			switch (op)
			{
			case "+": return n.UnaryPlus();
			case "-": return n.UnaryMinus();
			}
			
			return n.UnaryNot();
		}
		
		public Number Result
		{
			get
			{
				Number num = (Number) tokens[pos];
				
				// Applies the nearest sign first, so - - 5 gives -5 then 5.
				for (int i = pos-1;
					i >= 0 && tokens[i] is UnaryOperator;
					i--)
				{
					Token token = tokens[i];
					num = Evaluate(token.Value, num);
				}
				
				return num;
			}
		}
	}
}
