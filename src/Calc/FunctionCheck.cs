using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a class to check functions
	/// </summary>
	class FunctionCheck : ExpressionCheck {
		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {
			Functions f = ToolBox.Instance.Functions;
			for (int i = 0; i < tf.Count; i++) {
				TokenData t = tf[i];
				// A null value means the function name is not registered.
				if (t.Token is Function && f.GetValue(t.Value) == null) {
					errors.Add(new CheckResult(Strings.Get("error.unknown.function"), t.Index, t.Length));
				}
			}
			return errors;
		}
	}
}
