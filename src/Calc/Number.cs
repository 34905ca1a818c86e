/*
 * Abstract numeric token. Binary arithmetic converts both operands to exact fractions, combines
 * them, and reduces the result to a Real or a Fraction. Unary operators work on doubles instead.
 */
using System;
using Pelvavio.Mathematics;



namespace Calc{
	public abstract class Number: Token{

		public abstract double ToDouble();
		public abstract Pelvavio.Mathematics.Fraction ToFraction();

		public Number(string val): base(val){}

		/// <summary>
		/// A denominator of 1 or -1 means a whole number, so it becomes a Real. For example, 4/1
		/// yields Real "4". Any other denominator keeps the result as a Fraction.
		/// </summary>
		protected static Number ReducedResult(Pelvavio.Mathematics.Fraction c){
			if( Math.Abs(c.Denominator) == 1){
				return new Real(((int)((double)c)).ToString());
			}
			return new Fraction(c.ToString());
		}

		#region Operators
		public static Number operator +(Number a, Number b){
			Pelvavio.Mathematics.Fraction c = a.ToFraction() + b.ToFraction();
			return ReducedResult(c);
		}

		public static Number operator -(Number a, Number b){
			Pelvavio.Mathematics.Fraction c = a.ToFraction() - b.ToFraction();
			return ReducedResult(c);
		}

		public static Number operator *(Number a, Number b){
			Pelvavio.Mathematics.Fraction c = a.ToFraction() * b.ToFraction();
			return ReducedResult(c);
		}

		public static Number operator /(Number a, Number b){
			Pelvavio.Mathematics.Fraction c = a.ToFraction() / b.ToFraction();
			return ReducedResult(c);
		}

		/// <summary>
		/// The exponent must be a whole number: 2 is accepted, while 2.5 throws before any power is
		/// taken.
		/// </summary>
		public static Number operator ^(Number a, Number b){
			if(b.ToDouble() != (int)b.ToDouble()){
				throw new Exception();
			}
			Pelvavio.Mathematics.Fraction c = a.ToFraction() ^ (int)b.ToDouble();
			return ReducedResult(c);
		}

		/// <summary>
		/// Formats through Real.ToString, so the result text uses the en-US number format.
		/// </summary>
		private Number Result(double result){
			return new Real(Real.ToString(result));
		}

		/// <summary>
		/// Bitwise complement of the integer value: 5 gives -6. A value with a fractional part
		/// gives NaN.
		/// </summary>
		public Number UnaryNot(){
			double val = this.ToDouble();

			if(Number.InIntegerRange(val)){
				return this.Result(~((int)val));
			}
			return this.Result(double.NaN);
		}

		public virtual Number UnaryMinus(){
			double val = this.ToDouble() * -1;
			return this.Result(val);
		}

		public virtual Number UnaryPlus(){
			double val = this.ToDouble();
			return this.Result(val);
		}
		#endregion

		/// <summary>
		/// True when the value survives a cast to int unchanged: 3.0 is true, 3.5 is false.
		/// </summary>
		public static bool InIntegerRange(double x){

			if(x == (int)x){
				return true;
			}
			return false;
		}
		public override string ToString(){
			return this.Value.ToString();
		}
	}
}
