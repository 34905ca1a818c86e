using System;
using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a class to check base number overflow
	/// </summary>
	class BaseNumberOverflowCheck : ExpressionCheck {
		private Pelvavio.Mathematics.NumberSize size;

		/// <summary>
		/// Initializes a new instance of BaseNumberOverflowCheck
		/// </summary>
		/// <param name="size">The byte size of numbers</param>
		public BaseNumberOverflowCheck(Pelvavio.Mathematics.NumberSize size) {
			this.size = size;
		}
		
		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {			
			for (int i = 0; i < tf.Count; i++) {
				TokenData t = tf[i];
				try {
					// Only OverflowException is caught; any other error from the conversion
					// propagates to the caller of Execute.
					if (t.Token is Hexadecimal)
						Pelvavio.Mathematics.BaseConvert.BaseToDecimal(t.Value.Substring(RegexElements.PrefixLength), 16, this.size);
					if (t.Token is Octal)
						Pelvavio.Mathematics.BaseConvert.BaseToDecimal(t.Value.Substring(RegexElements.PrefixLength), 8, this.size);
					if (t.Token is Binary)
						Pelvavio.Mathematics.BaseConvert.BaseToDecimal(t.Value.Substring(RegexElements.PrefixLength), 2, this.size);						
				} catch(OverflowException) {
					errors.Add(new CheckResult(Strings.Get("error.number.overflow"), t.Index, t.Length));
				}
			}
			return errors;
		}
	}
}
