using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a class to check the begin of an expression
	/// </summary>
	class BeginCheck : ExpressionCheck {
		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {
			// Runs only after the early checks find nothing. Blank text passes them with no token
			// at all, and so has no beginning.
			if (tf.Count == 0) {
				errors.Add(new CheckResult(Strings.Get("error.begin"), 0, 0));
				return errors;
			}
			TokenData t = tf[0];
			if (!(t.Token is Number || t.Token is Variable || t.Token is Function
				|| t.Token is OpenParenthesis || t.Token is UnaryOperator)) {
				errors.Add(new CheckResult(Strings.Get("error.begin"), t.Index, t.Length));
			}
			return errors;
		}
	}
}
