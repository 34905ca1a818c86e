/*
 * Abstract base for numbers written with a radix prefix. Subclasses supply only the base. Values
 * are converted to double through the digits after the prefix, at the given NumberSize.
 */
using Pelvavio.Mathematics;

namespace Calc{
	public abstract class BaseNumber: Number{

		private NumberSize size;

		protected abstract int Base{get;}

		public BaseNumber(string val, NumberSize size): base(val){
			this.size = size;
		}

		public override double ToDouble(){
			// Skips the first RegexElements.PrefixLength characters so only the digits go to
			// BaseConvert.
			return (double) BaseConvert.BaseToDecimal(this.Value.Substring(RegexElements.PrefixLength),this.Base, size);	
		}

		public override Pelvavio.Mathematics.Fraction ToFraction(){
			// Goes through a Real built from the double, so only whole values convert to a
			// fraction.
			Real r = new Real(Real.ToString(this.ToDouble()));
			return r.ToFraction();
		}
	}
}
