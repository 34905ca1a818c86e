/*
 * Variable token. Its Value is the variable's name, while a separate string holds the value it was
 * given.
 */
using System;
using Pelvavio.Mathematics;

namespace Calc{
	public class Variable: Number{

		public Variable(string variableValue, NumberSize size, string val): base(val){
			this.size = size;
			this.variableValue = variableValue;
		}

		/// <summary>
		/// A fraction value is negated exactly through a Fraction token. Other values go through
		/// the double-based base method.
		/// </summary>
		public override Number UnaryMinus(){
			if( this.IsFraction() ){
				Fraction f = new Fraction(this.variableValue);
				return f.UnaryMinus();
			}
			return base.UnaryMinus();
		}

		public override Number UnaryPlus(){
			if( this.IsFraction() ){
				Fraction f = new Fraction(this.variableValue);
				return f.UnaryPlus();
			}
			return base.UnaryPlus();
		}

		private bool IsHexadecimal(){
			return this.variableValue.StartsWith(RegexElements.HexPrefix);
		}
		private bool IsOctal(){
			return this.variableValue.StartsWith(RegexElements.OctPrefix);
		}
		private bool IsBinary(){
			return this.variableValue.StartsWith(RegexElements.BinPrefix);
		}
		/// <summary>
		/// Detects a fraction by trying to parse it, and treats any exception as not a fraction.
		/// </summary>
		private bool IsFraction(){
			try{
				Pelvavio.Mathematics.Fraction.Parse(this.variableValue);
				return true;
			}
			catch{
				return false;
			}
		}

		/// <summary>
		/// A non-fraction value goes through Real, so only whole numbers convert.
		/// </summary>
		public override Pelvavio.Mathematics.Fraction ToFraction(){
			if(this.IsFraction()){
				return Pelvavio.Mathematics.Fraction.Parse(this.variableValue);
			}
			double val = ToDouble();
			Real r = new Real(Real.ToString(val));
			return r.ToFraction();
		}

		/// <summary>
		/// The checks run in order: fraction, then hexadecimal, octal and binary prefixes, then
		/// plain decimal. For a prefixed value, the prefix is dropped before conversion with the
		/// stored NumberSize.
		/// </summary>
		public override double ToDouble(){
			if(this.IsFraction()){
				return (double)Pelvavio.Mathematics.Fraction.Parse(this.variableValue);
			}
			if( this.IsHexadecimal() ){
				return (double)BaseConvert.BaseToDecimal(this.variableValue.Substring(RegexElements.PrefixLength), 16, size);
			}
			if( this.IsOctal() ){
				return (double)BaseConvert.BaseToDecimal(this.variableValue.Substring(RegexElements.PrefixLength), 8, size);
			}
			if( this.IsBinary() ){
				return (double)BaseConvert.BaseToDecimal(this.variableValue.Substring(RegexElements.PrefixLength), 2, size);
			}
			return Real.Parse(this.variableValue);
		}
		
		private NumberSize size;
		private string variableValue;
	}
}
