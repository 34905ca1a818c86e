using System;

namespace Pelvavio.Mathematics
{
	/// <summary>
	/// Provides methods for converting integral numbers between number bases.
	/// </summary>
	public abstract class BaseConvert
	{
		#region General Methods

		/// <summary>
		/// Takes the exponential <c>d</c> to the <c>n</c>-th power.
		/// </summary>
		public static decimal Pow(
			int d,
			int n)
		{
			// A zero or negative n leaves the result at 1.
			decimal result = 1.0M;

			for (int i = 0; i < n; i++)
				result *= d;

			return result;
		}

		/// <summary>
		/// Converts a number from 0 to 15 to its corresponding digit symbol {0-9 or A-F}.
		/// </summary>
		public static char Digit(
			int d)
		{
			switch (d)
			{
				case 10: return 'A';
				case 11: return 'B';
				case 12: return 'C';
				case 13: return 'D';
				case 14: return 'E';
				case 15: return 'F';
				// Values 0 to 9 map onto the characters '0' to '9'.
				default: return (char) (d + '0');
			}
		}

		/// <summary>
		/// Convert a decimal number into a string of decimal or hexadecimal digits.
		/// </summary>
		public static string DecimalToBase(
			decimal r,
			int @base,
			NumberSize size)
		{
			string S;

			switch (size)
			{
				case NumberSize.Bits_8:
					// Negative values are reinterpreted as their unsigned bit pattern, so -1 at 8
					// bits becomes 255 and prints as "FF" in base 16.
					if ((-128.0M <= r) && (r <= 127.0M))
						r = (byte)((sbyte) r);
					else
					   throw new OverflowException();
					break;

				case NumberSize.Bits_16:
					if ((-32768.0M <= r) && (r <= 32767.0M))
						r = (ushort) ((short) r);
					else
						throw new OverflowException();
					break;

				case NumberSize.Bits_32:
					if ((-2147483648.0M <= r) && (r <= 2147483647.0M))
						r = (uint) ((int) r);
					else
						throw new OverflowException();
					break;

				case NumberSize.Bits_64:
					if ((-9223372036854775808.0M <= r) && (r <= 9223372036854775807.0M))
						r = (ulong) ((long) r);
					else
						throw new OverflowException();
					break;

				default:
					throw new Exception("Invalid number size");
			}

			S = String.Empty;

			// Repeated division emits digits least significant first, each prepended. Example: 255
			// in base 16 gives 15 then 15, so "FF".
			while (r != 0.0M)
			{
				S = Digit((int) (r % @base)) + S;
				r = Decimal.Floor(r / @base);
			}

			// A zero input never enters the loop, so "0" is returned explicitly.
			return S == String.Empty ? "0" : S;
		}

		/// <summary>
		/// Converts a string a decimal or hexadecimal digits into a real decimal number.
		/// </summary>
		public static decimal BaseToDecimal(
			string s,
			int @base,
			NumberSize size)
		{
			decimal r = 0.0M;
			// Digits are read right to left, with n counting the power of the base for the current
			// position.
			int i = s.Length - 1, n = 0;

			while (i >= 0)
			{
				// Equate the digit weight with its corresponding number.
				r += DigitWeight(s[i]) * Pow(@base, n);
				i--;
				n++;
			}

			switch (size)
			{
				case NumberSize.Bits_8:
					// Only the upper bound is checked because the digit sum is never negative for
					// valid digits; values above the signed maximum wrap back, so "FF" at 8 bits
					// returns -1.
					if (r <= 255.0M)
						return (sbyte) ((byte) r);
					
					throw new OverflowException();

				case NumberSize.Bits_16:
					if (r <= 65535.0M)
						return (short) ((ushort) r);

					throw new OverflowException();

				case NumberSize.Bits_32:
					if (r <= 4294967295.0M)
						return (int) ((uint) r);

					throw new OverflowException();

				case NumberSize.Bits_64:
					if (r <= 18446744073709551615.0M)
						return (long) ((ulong) r);

					throw new OverflowException();

				default:
					throw new Exception("Invalid number size");
			}
		}

		/// <summary>
		/// Returns the digit weight as an integer according to the
		/// hexadecimal  number  system  {0, 1, 2, 3, ..., 9, A, B, C, D, E, F}.
		/// </summary>
		public static int DigitWeight(
			char c)
		{
			// First check uppercase letters, next lowercase letters.
			// Otherwise, treat the character as a decimal digit.

			return 'A' <= c && c <= 'F' ? c - 'A' + 10 : ('a' <= c && c <= 'f' ? c - 'a' + 10 : c - '0');
		}

		#endregion
	}

	/// <summary>
	/// Allows the user to specify the size of the number to 8, 16, 32, or 64 bits.
	/// </summary>
	public enum NumberSize
	{
		/// <summary>
		/// The member order matches the switch cases in the conversion methods.
		/// </summary>
		Bits_8,
		Bits_16,
		Bits_32,
		Bits_64
	};
}
