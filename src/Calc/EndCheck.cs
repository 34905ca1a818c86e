using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a class to check the end of an expression
	/// </summary>
	class EndCheck : ExpressionCheck {
		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {
			// With no token, the begin check has already reported the blank text.
			if (tf.Count == 0) return errors;
			TokenData t = tf[tf.Count - 1];
			if (!(t.Token is Number || t.Token is Variable || t.Token is ClosedParenthesis)) {
				errors.Add(new CheckResult(Strings.Get("error.end"), t.Index, t.Length));
			}
			return errors;
		}
	}
}
