/*
 * Reports as invalid tokens the stretches of expression text that no token covers: before the
 * first token, between adjacent tokens and after the last one. AddError trims each stretch and
 * drops those holding only whitespace, so spaces between tokens never count.
 */
using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a class to check invalid token
	/// </summary>
	class InvalidTokenCheck : ExpressionCheck {
		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {
			string expression = tf.Expression;
			// With no tokens the whole text is one uncovered stretch, and blank text then gives no
			// error here.
			if (tf.Count == 0) {
				AddError(expression, 0, expression.Length);
				return errors;
			}
			TokenData t = tf[0];
			AddError(expression, 0, t.Index);
			for (int i = 0; i < tf.Count - 1; i++) {
				t = tf[i];
				TokenData t2 = tf[i + 1];
				int index = t.Index + t.Length;
				int length = t2.Index - index;
				if (length != 0) AddError(expression, index, length);
			}
			t = tf[tf.Count - 1];
			AddError(expression, t.Index + t.Length, tf.Expression.Substring(t.Index + t.Length).Length);
			return errors;
		}

		/// <summary>
		/// Adds errors to the collection
		/// </summary>
		/// <param name="expression">The expression</param>
		/// <param name="index">Index position</param>
		/// <param name="length">Length</param>
		private void AddError(string expression, int index, int length) {
			if (length == 0) return;
			string subexpression = expression.Substring(index, length);
			// Leading spaces shift the start: "  x " at index 5 becomes "x" at index 7 with length
			// 1.
			int spaces = subexpression.Length - subexpression.TrimStart().Length;
			subexpression = subexpression.Trim();
			index = index + spaces;
			length = subexpression.Length;
			if (subexpression.Length != 0) errors.Add(new CheckResult(Strings.Get("error.invalid.token"), index, length));
		}
	}
}
