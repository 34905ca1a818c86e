/*
 * Decimal number token. Formatting and parsing are fixed to the en-US format, so the decimal
 * separator stays a point whatever the current culture.
 */
using System;
using System.Globalization;
using Pelvavio.Mathematics;


namespace Calc{
	public class Real: Number{

		static readonly NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;

		public Real(string val): base(val){}

		public static string ToString(double d){
			return d.ToString(nfi);
		}

		public static double Parse(string s){
			return double.Parse(s, nfi);
		}

		public override double ToDouble(){
			return Real.Parse(this.Value);
		}

		/// <summary>
		/// Only whole values convert. Any fractional part throws, so arithmetic on such a Real
		/// fails.
		/// </summary>
		public override Pelvavio.Mathematics.Fraction ToFraction(){
			double val = ToDouble();
			if(Number.InIntegerRange(val)){
				return new Pelvavio.Mathematics.Fraction((int)val);
			}
			throw new Exception();
		}
	}
}
