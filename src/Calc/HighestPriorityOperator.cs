/*
 * Picks the next binary operator to apply within a token range, using each operator's priority
 * from the shared operator table.
 */
using System;
using System.Collections;

namespace Calc
{
	public class HighestPriorityOperator
	{
		private Tokens tokens;
		private Range r;
		
		public HighestPriorityOperator(Tokens t, Range r)
		{
			tokens = t;
			this.r = r;
		}
		
		public int GetPosition()
		{
			IDictionary PriorityList = ToolBox.Instance.Operators;
			int maxValue = int.MinValue;
			int maxPos = -1;
			
			int begin, end;
			if (r == null)
			{
				begin = 0;
				end = tokens.Count;
			}
			else
			{
				begin = r.Begin;
				end = r.End;
			}
			
			for (int i = begin; i < end; i++)
			{
				Token token = tokens[ i ];
				if (!(token is BinaryOperator)) continue;
				string op = token.Value;
				int priority = int.Parse(PriorityList[ token.Value ].ToString());
				// Ties keep the leftmost operator except **, where the later one wins, so 2 ** 3
				// ** 2 evaluates 3 ** 2 first.
				if (((priority > maxValue)) ||
					(op == "**" && priority == maxValue))
				{
					maxValue = priority;
					maxPos = i;
				}
			}
			
			return maxPos;
		}
	}
}
