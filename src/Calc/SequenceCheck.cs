using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a class to check sequence of tokens
	/// </summary>
	class SequenceCheck : ExpressionCheck {
		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {
			for (int i = 0; i < tf.Count - 1; i++) {
				TokenData t1 = tf[i];
				TokenData t2 = tf[i + 1];
				if (!this.SequenceValid(t1, t2)) {
					// The span covers both tokens and the gap between them, from the start of the
					// first to the end of the second.
					errors.Add(new CheckResult(Strings.Get("error.sequence"), t1.Index, t2.Index - t1.Index + t2.Length));
				}
			}
			return errors;
		}

		/// <summary>
		/// Determines if two tokens have a valid sequence
		/// </summary>
		/// <param name="t1">Token data</param>
		/// <param name="t2">Token data</param>
		/// <returns>true if the sequence is valid; false otherwise</returns>
		private bool SequenceValid(TokenData t1, TokenData t2) {
			if (t1.Token is Number || t1.Token is Variable || t1.Token is ClosedParenthesis) {
				if (t2.Token is Comma || t2.Token is BinaryOperator || t2.Token is ClosedParenthesis) {
					return true;
				} else {
					return false;
				}
			} else if (t1.Token is Comma || t1.Token is BinaryOperator || t1.Token is OpenParenthesis || t1.Token is UnaryOperator) {
				if (t2.Token is Number || t2.Token is Variable || t2.Token is Function || t2.Token is UnaryOperator || t2.Token is OpenParenthesis) {
					return true;
				} else {
					return false;
				}
			} else {
				// Functions fall here; what follows a function is not checked.
				return true;
			}
		}
	}
}
