using System;
using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a class to check comma
	/// </summary>
	class CommaCheck : ExpressionCheck {
		private TokensFacade tf;
		
		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {
			this.tf = tf;
			for (int i = 0; i < tf.Count; i++) {
				TokenData t = tf[i];
				if (t.Token is Comma && !this.CommaIsValid(i)) {
					errors.Add(new CheckResult(Strings.Get("error.comma"), t.Index, t.Length));
				}
			}
			return errors;
		}

		/// <summary>
		/// Determines the enclosing open parenthesis
		/// </summary>
		/// <param name="i">Index position</param>
		/// <returns>Index position</returns>
		private int EnclosingOpenParenthesis(int i) {
			TokenData t;
			int open = 1;
			while (open != 0) {
				// Walks left from the comma, which is counted as one open level; unbalanced input
				// runs out of range and is caught by CommaIsValid.
				t = tf[i--];
				if (t.Token is OpenParenthesis) open--;
				if (t.Token is ClosedParenthesis) open++;
			}
			return i + 1;
		}

		/// <summary>
		/// Determines the enclosing closed parenthesis
		/// </summary>
		/// <param name="i">Index position</param>
		/// <returns>Index position</returns>
		private int EnclosingClosedParenthesis(int i) {
			TokenData t;
			int open = 1;
			while (open != 0) {
				t = tf[i++];
				if (t.Token is OpenParenthesis) open++;
				if (t.Token is ClosedParenthesis) open--;
			}
			return i - 1;
		}

		/// <summary>
		/// Determines if comma is valid
		/// </summary>
		/// <param name="i">Index position</param>
		/// <returns>true if comma is valid; false otherwise</returns>
		private bool CommaIsValid(int i) {
			try {
				// Any exception, such as walking past either end of the token list, makes the
				// comma invalid.
				return CommaValid(i);
			} catch {
				return false;
			}
		}
		
		/// <summary>
		/// Determines if comma is valid
		/// </summary>
		/// <param name="i">Index position</param>
		/// <returns>true if comma is valid; false otherwise</returns>
		private bool CommaValid(int i) {
			TokenData t;
			int begin = this.EnclosingOpenParenthesis(i);
			int end = this.EnclosingClosedParenthesis(i);
			// Extra wrapping parentheses like "f((a,b))" are peeled off pairwise until a
			// non-parenthesis is reached.
			while (tf[begin].Token is OpenParenthesis && tf[end].Token is ClosedParenthesis) {
				begin--; end++;
			}
			t = tf[begin];
			// A comma is valid only when the first token outside its parentheses is a function
			// name.
			if (t.Token is Function) return true;
			return false;
		}
	}
}
