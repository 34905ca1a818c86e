using System;

namespace Pelvavio.Mathematics
{
	/// <summary>
	/// An exact rational number with int numerator and denominator, always reduced, with the sign
	/// on the numerator.
	/// </summary>
	public class Fraction
	{
		#region Members

		private int numerator;
		private int denominator;

		#endregion

		#region Construction

		public Fraction(
			int n)
			: this(n, 1)
		{
		}

		/// <summary>
		/// A zero denominator throws DivideByZeroException; a result outside int throws
		/// OverflowException.
		/// </summary>
		private Fraction(
			long n,
			long d)
		{
			if (d == 0)
				throw new DivideByZeroException();

			long g = Gcd(n, d);
			n /= g;
			d /= g;
			if (d < 0)
			{
				n = -n;
				d = -d;
			}

			numerator = checked((int) n);
			denominator = checked((int) d);
		}

		private static long Gcd(
			long a,
			long b)
		{
			a = Math.Abs(a);
			b = Math.Abs(b);
			while (b != 0)
			{
				long t = a % b;
				a = b;
				b = t;
			}
			return a == 0 ? 1 : a;
		}

		#endregion

		#region Properties

		public int Denominator
		{
			get { return denominator; }
		}

		#endregion

		#region Operators

		public static Fraction operator +(Fraction a, Fraction b)
		{
			return new Fraction((long) a.numerator * b.denominator + (long) b.numerator * a.denominator, (long) a.denominator * b.denominator);
		}

		public static Fraction operator -(Fraction a, Fraction b)
		{
			return new Fraction((long) a.numerator * b.denominator - (long) b.numerator * a.denominator, (long) a.denominator * b.denominator);
		}

		public static Fraction operator *(Fraction a, Fraction b)
		{
			return new Fraction((long) a.numerator * b.numerator, (long) a.denominator * b.denominator);
		}

		public static Fraction operator *(Fraction a, int b)
		{
			return a * new Fraction(b);
		}

		public static Fraction operator /(Fraction a, Fraction b)
		{
			return new Fraction((long) a.numerator * b.denominator, (long) a.denominator * b.numerator);
		}

		/// <summary>
		/// Raises to a whole power; a negative exponent gives the power of the reciprocal.
		/// </summary>
		public static Fraction operator ^(Fraction a, int n)
		{
			Fraction result = new Fraction(1);
			Fraction factor = a;
			long e = n;
			if (e < 0)
			{
				factor = new Fraction(1) / a;
				e = -e;
			}
			// Squaring keeps the number of steps small for large exponents.
			while (e > 0)
			{
				if ((e & 1) == 1)
					result = result * factor;
				e >>= 1;
				if (e > 0)
					factor = factor * factor;
			}
			return result;
		}

		public static explicit operator double(Fraction f)
		{
			return (double) f.numerator / f.denominator;
		}

		#endregion

		#region Text

		/// <summary>
		/// Gives "n/d", e.g. "-3/4" or "2/1", which Parse and the parser read back.
		/// </summary>
		public override string ToString()
		{
			return numerator + "/" + denominator;
		}

		/// <summary>
		/// Reads "a/b" or "a/b/c/d", meaning (a/b)/(c/d), each part with an optional sign; any
		/// other text throws FormatException.
		/// </summary>
		public static Fraction Parse(
			string s)
		{
			string[] parts = s.Trim().Split('/');
			if (parts.Length != 2 && parts.Length != 4)
				throw new FormatException();

			long[] values = new long[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				string p = parts[i];
				string digits = (p.StartsWith("+") || p.StartsWith("-")) ? p.Substring(1) : p;
				if (digits.Length == 0)
					throw new FormatException();
				foreach (char c in digits)
					if (c < '0' || c > '9')
						throw new FormatException();
				values[i] = checked((int) decimal.Parse(p));
			}

			Fraction result = new Fraction(values[0], values[1]);
			if (parts.Length == 4)
				result = result / new Fraction(values[2], values[3]);
			return result;
		}

		#endregion
	}
}
