using System;
using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a class to check decimal overflow
	/// </summary>
	class DecimalOverflowCheck : ExpressionCheck {
		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {
			for (int i = 0; i < tf.Count; i++) {
				TokenData t = tf[i];
				if (t.Token is Real) {
					try {
						// Any exception while parsing the literal is reported as decimal overflow.
						Real.Parse(t.Value);
					} catch {
						errors.Add(new CheckResult(Strings.Get("error.decimal.overflow"), t.Index, t.Length));
					}
				}
			}
			return errors;
		}
	}
}
