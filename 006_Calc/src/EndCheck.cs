using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a class to check the end of an expression
	/// </summary>
	class EndCheck : ExpressionCheck {
		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {
			// Depends on the same nonempty token list as the begin check.
			TokenData t = tf[tf.Count - 1];
			if (!(t.Token is Number || t.Token is Variable || t.Token is ClosedParenthesis)) {
				errors.Add(new CheckResult(Strings.Get("error.end"), t.Index, t.Length));
			}
			return errors;
		}
	}
}
