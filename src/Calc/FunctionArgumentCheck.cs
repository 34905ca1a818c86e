using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a class to check the number of functions arguments
	/// </summary>
	class FunctionArgumentCheck : ExpressionCheck {
		private TokensFacade tf;
		
		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {
			this.tf = tf;
			for (int i = 0; i < tf.Count; i++) {
				TokenData t = tf[i];
				if (t.Token is Function && !this.ArgumentsAreValid(i)) {
					errors.Add(new CheckResult(Strings.Get("error.function"), t.Index, t.Length));
				}
			}
			return errors;
		}

		/// <summary>
		/// Dertermines the index position end of a function
		/// </summary>
		/// <param name="i">Index position</param>
		/// <returns>The index position end of a function</returns>
		private int EndOfFunction(int i) {
			// Assumes the function name is followed by its opening parenthesis at i+1, so scanning
			// starts at i+2 with one parenthesis open.
			int control = 1;
			i += 2;
			while (control != 0) {
				TokenData t = tf[i];
				if (t.Token is OpenParenthesis) control++;
				if (t.Token is ClosedParenthesis) control--;
				i++;
			}
			// Returns the index of the matching closing parenthesis; for "f ( 1 )" at 0 this is 3.
			return i - 1;
		}

		/// <summary>
		/// Determines the number of arguments of a function
		/// </summary>
		/// <param name="i">Index position</param>
		/// <returns>The number of arguments of a function</returns>
		private int NumberOfArguments(int i) {
			int commas = 0;
			int end = this.EndOfFunction(i);
			i = i + 2;
			// Nothing between the parentheses means zero arguments, which is always invalid.
			if (i == end) return 0;
			while (i < end) { 
				TokenData t = tf[i];
				// Nested calls are skipped whole so their commas are not counted for the outer
				// function.
				if (t.Token is Function) i = this.EndOfFunction(i);
				if (t.Token is Comma) commas++;
				i++;
			}
			return commas + 1;
		}

		/// <summary>
		/// Determines if the arguments are valid
		/// </summary>
		/// <param name="i">Index position</param>
		/// <returns>true if the number of arguments is valid; false otherwise</returns>
		private bool ArgumentsAreValid(int i) {
			Functions f = ToolBox.Instance.Functions;
			TokenData t = tf[i];
			string s = t.Value;
			string value = f.GetValue(s);
			int length = this.NumberOfArguments(i);
			if (length == 0) return false;
			// Functions whose value is "variable" accept any nonzero argument count; other values
			// must parse as an integer.
			if (value == "variable") return true;
			int arguments = int.Parse(value);
			if (length == arguments) return true;
			return false;
		}
	}
}
