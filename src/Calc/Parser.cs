/*
 * Splits an expression string into tokens using one regular expression built in the constructor.
 * Each TokenCategories member, in declaration order, adds an alternative taken from the
 * RegexElements constant of the same name. After construction the token list is fixed and is read
 * by enumeration, Count or the indexer. Text that no alternative matches produces no token.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Reflection;

namespace Calc
{
	public class Parser : IEnumerable
	{
		#region Properties

		string expression;

		public String Expression
		{
			get { return expression; }
		}

		#endregion

		#region Enumerator Implementation

		ArrayList tokens = new ArrayList ();

		public IEnumerator GetEnumerator()
		{
			return tokens.GetEnumerator();
		}

		#endregion

		#region Collent Interface

		public int Count
		{
			get
			{
				return tokens.Count;
			}
		}

		/// <summary>
		/// Indexes follow match order, left to right through the expression.
		/// </summary>
		public ParserResult this [int i]
		{
			get { return (ParserResult) tokens [i]; }
		}

		void Tokenize (Regex r, String expression)
		{
			ParserResult token = new ParserResult ();
			MatchCollection mc = r.Matches (expression);
			GroupCollection gc;
			int i;

			foreach (Match match in mc)
			{
				gc = match.Groups;
				// Group 0 is the whole match; with ExplicitCapture only the Token groups are
				// numbered, so group i holds category i-1, e.g. group 4 is Real.
				for (i = 1 ; i < gc.Count ; i++)
				{
					if (gc [i].Success)
					{
						token.Category = (TokenCategories)(i - 1);
						token.Position = gc [i].Index;
						token.Value = gc [i].Value;
						token.Length = token.Value.Length;
                        token.Name = GetCategoryName(token.Category.ToString());
						// ParserResult is a struct, so Add boxes a copy and reusing token for
						// later matches leaves stored entries unchanged.
						tokens.Add (token);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Reads the TokenCategoryAttribute on the enum field with this name, giving e.g.
		/// token.decimal for Real.
		/// </summary>
		string GetCategoryName (string category)
		{
			Type type = typeof (TokenCategories);
			FieldInfo f = type.GetField (category, BindingFlags.Static | BindingFlags.Public);
			return ((TokenCategoryAttribute) Attribute.GetCustomAttribute (f,
				typeof (TokenCategoryAttribute))).Name;
		}

		#endregion

		#region Constructor

		public Parser(String expression)
		{
			this.expression = expression;
			string regex = GenerateRegex ();
            Regex r = new Regex(regex, RegexOptions.Multiline | RegexOptions.ExplicitCapture);
            Tokenize(r, expression);
		}

		/// <summary>
		/// Needs a public static field on RegexElements named exactly like the enum member;
		/// otherwise fi is null and GetValue throws.
		/// </summary>
		string RegexDefinition (TokenCategories t)
		{
			Type type = typeof (RegexElements);
			FieldInfo fi = type.GetField (t.ToString (), BindingFlags.Static | BindingFlags.Public);
			return fi.GetValue (null).ToString ();
		}

		string GenerateRegex ()
		{
			String result = String.Empty;
			TokenCategories t;
			foreach (int i in Enum.GetValues (typeof (TokenCategories)))
			{
				t = (TokenCategories)i;
				// Alternatives are tried left to right at each position, so enum order sets
				// precedence: Fraction precedes Real, making "1/2" one Fraction instead of Real,
				// operator, Real.
				result += @"(?<Token" + i + ">(" + RegexDefinition (t) + "))|";
			}
			// Drops the trailing | left by the loop.
			return result.Substring (0, result.Length-1);
		}

		#endregion
	}
    #region Regex Elements

    /// <summary>
    /// RegexDefinition finds only the public constants here; the private ones are building blocks.
    /// </summary>
    public abstract class RegexElements
    {
        const string Exponent = @"[eE][+-]?\d+";
        const string ExponentOptional = @"([eE][+-]?\d+)?";
        const string SingleFraction = @"[+-]?\d+\/[+-]?\d+";
        const string DoubleFraction = @"[+-]?\d+\/[+-]?\d+\/[+-]?\d+\/[+-]?\d+";
        /// <summary>
        /// Treats + or - as binary only after a letter, digit, underscore or closing bracket,
        /// allowing whitespace between: in "2 - x" the - is binary, while in "-x" it falls through
        /// to UnaryOperator.
        /// </summary>
        const string BinaryPlusMinus = @"(?<=[a-zA-Z0-9\)\]\}_]\s*)[+-]";
        const string BinaryOthers = @"(\*(\*)?)|(&(&)?)|(\|(\|)?)|[/:%^]|(==)|(<([<=])?)|(>([>=])?)|(!=)";

        const string DecimalFormat1 = @"\d+\.\d+([eE][+-]?\d+)?";
        const string DecimalFormat2 = @"\.\d+([eE][+-]?\d+)?";
        const string DecimalFormat3 = @"\d+[eE][+-]?\d+";
        const string DecimalFormat4 = @"\d+";

        public const string HexPrefix = "#h";
        public const string OctPrefix = "#o";
        public const string BinPrefix = "#b";
        public const int PrefixLength = 2;

        /// <summary>
        /// The four-part form comes first so "1/2/3/4" is not cut short after "1/2".
        /// </summary>
        public const string Fraction = "(" + DoubleFraction + ")|(" + SingleFraction + ")";
        public const string Real = "(" + DecimalFormat1 + ")|(" + DecimalFormat2 + ")|(" + DecimalFormat3 + ")|(" + DecimalFormat4 + ")";
        public const string Hexadecimal = HexPrefix + @"[A-Fa-f0-9]+";
        public const string Octal = OctPrefix + @"[0-7]+";
        public const string Binary = BinPrefix + @"[01]+";
        public const string Variable = @"[A-Za-z]{1}[A-Za-z0-9_]*";
        /// <summary>
        /// The lookahead checks for an opening bracket without consuming it, so the bracket becomes
        /// its own token.
        /// </summary>
        public const string Function = @"[A-Za-z]{1}[A-Za-z0-9_]*(?=\s*[\(\{\[])";
        public const string UnaryOperator = @"[\+\-\~]";
        public const string BinaryOperator = "(" + BinaryPlusMinus + ")|(" + BinaryOthers + ")";
        public const string Comma = ",";
        public const string OpenStandardParenthesis = @"\(";
        public const string OpenSquareBracket = @"\[";
        public const string OpenCurlyBrace = @"\{";
        public const string ClosedStandardParenthesis = @"\)";
        public const string ClosedSquareBracket = @"\]";
        public const string ClosedCurlyBrace = @"\}";
    }

    #endregion
}
