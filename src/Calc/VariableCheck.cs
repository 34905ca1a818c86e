using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a class to check variables
	/// </summary>
	class VariableCheck : ExpressionCheck {
		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {
			IDictionary v = ToolBox.Instance.Variables;
			for (int i = 0; i < tf.Count; i++) {
				TokenData t = tf[i];
				// A missing key in the variables dictionary gives null, so unset variables are
				// reported.
				if (t.Token is Variable && v[t.Value] == null) {
					errors.Add(new CheckResult(Strings.Get("error.unknown.variable"), t.Index, t.Length));
				}
			}
			return errors;
		}
	}
}
