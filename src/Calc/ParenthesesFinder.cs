/*
 * Locates the innermost parenthesis pair as a Range of token indices, which Evaluator and
 * HighestPriorityOperator use to limit each step.
 */
using System;

namespace Calc
{
	public class Range
	{
		private int begin;
		private int end;
		
		public Range(int begin, int end)
		{
			this.begin = begin;
			this.end = end;
		}

		public int Begin
		{
			get { return begin; }
		}

		public int End
		{
			get { return end; }
		}
	}


	public class ParenthesesFinder
	{
		private Tokens tokens;
		
		public ParenthesesFinder(Tokens tokens)
		{
			this.tokens = tokens;
		}
		
		/// <summary>
		/// The first closing parenthesis from the left pairs with the nearest open one before it,
		/// so nothing between them is a parenthesis; null means none remain.
		/// </summary>
		public Range MostNestedPairOfParentheses()
		{
			int pos = FindFirstClosedParenthesis();
			if (pos == -1) return null;

			int begin = FindMatchingOpenParenthesis(pos);
			
			return new Range(begin, pos);
		}
		
		private int FindFirstClosedParenthesis()
		{
			for (int i = 0; i < tokens.Count; i++)
			{
				Token token = tokens[i];
				if (token is ClosedParenthesis)
					return i;
			}
			
			return -1;
		}
		
		private int FindMatchingOpenParenthesis(int pos)
		{
			for ( ; pos >= 0; pos--)
			{
				Token token = tokens[pos];
				if (token is OpenParenthesis)
					break;
			}
			
			return pos;
		}
	}
}
