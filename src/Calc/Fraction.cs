/*
 * Exact fraction token whose text is parsed again on each use.
 */
using Pelvavio.Mathematics;

namespace Calc{
	public class Fraction: Number{

		public Fraction(string val): base(val){}

		public override Number UnaryMinus(){
			// Negates exactly through the fraction type. ReducedResult then turns a result with
			// denominator ±1 into a Real.
			Pelvavio.Mathematics.Fraction f = Pelvavio.Mathematics.Fraction.Parse(this.Value) * -1;
			return ReducedResult(f);
		}

		public override Number UnaryPlus(){
			Pelvavio.Mathematics.Fraction f = Pelvavio.Mathematics.Fraction.Parse(this.Value);
			return ReducedResult(f);
		}

		public override double ToDouble(){
			// Gives the fraction's value as a double.
			return (double)Pelvavio.Mathematics.Fraction.Parse(this.Value);			
		}

		public override Pelvavio.Mathematics.Fraction ToFraction(){
			return Pelvavio.Mathematics.Fraction.Parse(this.Value);
		}
	}
}
