/*
 * Locates the blank-line-separated block of text around a cursor position and reports it, trimmed
 * of surrounding whitespace, as a start index and length.
 */
using System;

namespace Calc
{
	public class ExpressionSplit
	{
		private string expressions;
		private int position;
		
		private int start;
		private int length;
		
		public ExpressionSplit(string expressions, int position)
		{
			// A cursor just past the end is moved onto the last character.
			if(position == expressions.Length) position--;
			while(position > 0 && char.IsWhiteSpace(expressions[position])) position--;
			
			this.expressions = expressions;
			this.position = position;
			this.start = BeginOfExpression();
			this.length = EndOfExpression(this.start);
		}
		
		public int Start
		{
			get { return this.start; }
		}
		
		public int Length
		{
			get { return this.length; }
		}
		
		private int BeginOfExpression()
		{
			// Searches backward from the cursor for a double newline; its newlines are then
			// skipped as leading whitespace.
			int start = this.expressions.LastIndexOf("\n\n", this.position);
			if(start == -1) start = 0;
			while(char.IsWhiteSpace(this.expressions[start])) start++;
			
			return start;
		}
		
		private int EndOfExpression(int start)
		{
			int end = this.expressions.IndexOf("\n\n", start);
			if(end == -1) end = this.expressions.Length - 1;
			while(char.IsWhiteSpace(this.expressions[end])) end--;
			
			return end + 1 - start;
		}
	}
}
