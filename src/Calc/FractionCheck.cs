/*
 * Parses every fraction token and reports either an overflow or, for any other arithmetic failure,
 * a denominator error over that token's span.
 */
using System;
using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a class to check fraction overflow
	/// </summary>
	class FractionCheck : ExpressionCheck {
		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {
			for (int i = 0; i < tf.Count; i++) {
				TokenData t = tf[i];
				if (t.Token is Fraction) {
					try {
						// The overflow handler comes first because OverflowException derives from
						// ArithmeticException.
						Pelvavio.Mathematics.Fraction.Parse(t.Value);
					} catch (OverflowException) {
						errors.Add(new CheckResult(Strings.Get("error.fraction.overflow"), t.Index, t.Length));
					} catch (ArithmeticException) {
						errors.Add(new CheckResult(Strings.Get("error.fraction.denominator"), t.Index, t.Length));
					}
				}
			}
			return errors;
		}
	}
}
