using System.Collections;
using Pelvavio.Mathematics;

namespace Calc {
	/// <summary>
	/// Defines a class to check parentheses
	/// </summary>
	class ParenthesesCheck : ExpressionCheck {
		/// <summary>
		/// Determines the index position of first found parentheses
		/// </summary>
		/// <param name="tf">Facade for easy access to token data</param>
		/// <returns>Index position</returns>
		private int FirstParenthesisIndex(TokensFacade tf) {
			TokenData t = new TokenData();
			for (int i = 0; i < tf.Count; i++) {
				t = tf[i];
				// If no parenthesis exists, the index of the last token is returned instead.
				if (t.Token is Parenthesis) break;
			}
			return t.Index;
		}

		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {
			// Balance is tested on the raw text, not on tokens, and only one error of length 1 is
			// reported.
			bool valid = Parentheses.Valid(tf.Expression);
			if (!valid) {
				errors.Add(new CheckResult(Strings.Get("error.parentheses"), FirstParenthesisIndex(tf), 1));
			}
			return errors;
		}
	}
}
