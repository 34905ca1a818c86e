/*
 * Checks the calculator's arithmetic core: exact fractions, and whole expressions run through
 * TestLayout.Evaluate and TestLayout.Errors for functions, angular modes, user-defined functions
 * and operator priorities. The last test checks that start-up data from the layout TestLayout
 * copies has loaded: strings, ToolBox subtrees, operators, saved options and a translated name for
 * each token category. Tests that add functions to the shared ToolBox.Instance remove them again
 * in a finally block. The assembly-wide STA apartment is what Windows Forms controls and the
 * clipboard in FormsTests need.
 */
using System;
using System.ComponentModel;
using NUnit.Framework;
using Pelvavio.Mathematics;

[assembly: Apartment(System.Threading.ApartmentState.STA)]

namespace Calc
{
	[TestFixture]
	public class EvaluationTests
	{
		#region Fraction
		[Test]
		public void FractionIsReducedWithTheSignOnTheNumerator()
		{
			// The fraction is reduced by the common divisor, so 2/4 becomes 1/2. A negative
			// denominator moves its sign to the numerator, and two negative signs cancel.
			Assert.AreEqual("1/2", Pelvavio.Mathematics.Fraction.Parse("2/4").ToString());
			Assert.AreEqual("-3/4", Pelvavio.Mathematics.Fraction.Parse("3/-4").ToString());
			Assert.AreEqual("3/4", Pelvavio.Mathematics.Fraction.Parse("-3/-4").ToString());
			// a/b/c/d means (a/b)/(c/d)
			Assert.AreEqual("2/3", Pelvavio.Mathematics.Fraction.Parse("1/2/3/4").ToString());
			// The explicit double conversion divides numerator by denominator, so -3/4 gives
			// -0.75.
			Assert.AreEqual(-0.75, (double) Pelvavio.Mathematics.Fraction.Parse("-3/4"));
		}

		[Test]
		public void FractionRefusesOverflowZeroDenominatorAndOtherText()
		{
			// 2147483647 is int.MaxValue, so adding one must throw instead of wrapping round to a
			// negative value.
			Pelvavio.Mathematics.Fraction big = Pelvavio.Mathematics.Fraction.Parse("2147483647/1");
			Assert.Throws<OverflowException>(delegate { Pelvavio.Mathematics.Fraction f = big + new Pelvavio.Mathematics.Fraction(1); });
			Assert.Throws<OverflowException>(delegate { Pelvavio.Mathematics.Fraction.Parse("99999999999/2"); });
			Assert.Throws<DivideByZeroException>(delegate { Pelvavio.Mathematics.Fraction.Parse("1/0"); });
			// Here the zero is the third term, so (1/2)/(0/3) divides by a zero fraction.
			Assert.Throws<DivideByZeroException>(delegate { Pelvavio.Mathematics.Fraction.Parse("1/2/0/3"); });
			// A whole number, a decimal, a hex literal, three terms and letters must each raise
			// FormatException. Passing s as the message makes a failure name the input.
			foreach (string s in new string[] { "2", "2.5", "#hFF", "1/2/3", "a/b" })
				Assert.Throws<FormatException>(delegate { Pelvavio.Mathematics.Fraction.Parse(s); }, s);
		}

		/// <summary>
		/// 6/3 reduces to a whole number and prints without a slash. In the last case 2147483647 +
		/// 1 overflows the fraction, so the sum comes back as a double.
		/// </summary>
		[TestCase("1/2 + 1/3", "5/6")]
		[TestCase("2 ** -1", "1/2")]
		[TestCase("6/3", "2")]
		[TestCase("-1/2 * 4", "-2")]
		// Overflowing fractions fall back to doubles.
		[TestCase("2147483647 + 1", "2147483648")]
		public void FractionsEvaluateExactly(string expression, string result)
		{
			// Evaluate first asserts that Checker found no errors, so a case with bad syntax fails
			// there and never reaches this comparison.
			Assert.AreEqual(result, TestLayout.Evaluate(expression));
		}
		#endregion

		#region Built-in and user-defined functions
		[TestCase("cosh(0)", 1)]
		[TestCase("ln(e)", 1)]
		[TestCase("sqrt(16) + abs(-2)", 6)]
		[TestCase("pow(2, 10)", 1024)]
		[TestCase("sum(1, 2, 3, 4)", 10)]
		[TestCase("average(1, 2, 6)", 3)]
		[TestCase("max(1, 7, 3) - min(4, 2, 9)", 5)]
		public void BuiltInFunctionsEvaluate(string expression, double result)
		{
			// Numbers are compared within 1e-9, because these functions return doubles whose last
			// digits can drift.
			Assert.AreEqual(result, Real.Parse(TestLayout.Evaluate(expression)), 1e-9);
		}

		/// <summary>
		/// 90 degrees, 100 grads and pi/2 radians are the same right angle, so sin gives 1 in every
		/// mode. asin(1) converts back to that mode's value.
		/// </summary>
		[TestCase(DegRadGrad.Deg, "sin(90)", 1)]
		[TestCase(DegRadGrad.Grad, "sin(100)", 1)]
		[TestCase(DegRadGrad.Rad, "sin(pi / 2)", 1)]
		[TestCase(DegRadGrad.Deg, "asin(1)", 90)]
		[TestCase(DegRadGrad.Grad, "asin(1)", 100)]
		[TestCase(DegRadGrad.Rad, "asin(1)", Math.PI / 2)]
		public void TrigonometryFollowsTheAngularMode(DegRadGrad drg, string expression, double result)
		{
			Assert.AreEqual(result, Real.Parse(TestLayout.Evaluate(expression, drg)), 1e-9);
		}

		[Test]
		public void UserDefinedFunctionEvaluatesItsDefinition()
		{
			// The second argument is stored as the function's value, here "1", and the definition
			// names its argument @1.
			ToolBox.Instance.Functions.Add("twice", "1", "@1 * 2");
			ToolBox.Instance.Functions.Add("loop", "1", "loop(@1)");
			// pair calls twice, then back, which calls pair again, then itself.
			ToolBox.Instance.Functions.Add("pair", "1", "twice(@1) + back(@1) + pair(@1)");
			// back is added after pair already refers to it, so a definition may name a function
			// that does not exist yet.
			ToolBox.Instance.Functions.Add("back", "1", "pair(@1)");
			ToolBox.Instance.Functions.Add("all", "variable", "sum(@1)");
			try
			{
				Assert.AreEqual("42", TestLayout.Evaluate("twice(20) + 2"));
				// The argument stays a fraction: 5/6 * 2 = 10/6, which reduces to 5/3.
				Assert.AreEqual("5/3", TestLayout.Evaluate("twice(5/6)"));
				// Checker reports error.udf, alone, for direct recursion, for recursion through
				// another function, and for the variable-argument function all.
				Assert.AreEqual(new string[] { Strings.Get("error.udf") }, TestLayout.Errors("loop(1)"));
				Assert.AreEqual(new string[] { Strings.Get("error.udf") }, TestLayout.Errors("pair(1)"));
				Assert.AreEqual(new string[] { Strings.Get("error.udf") }, TestLayout.Errors("all(1, 2)"));
				// Running the first expression again shows that the failed checks left the user
				// functions usable.
				Assert.AreEqual("42", TestLayout.Evaluate("twice(20) + 2"));
			}
			finally
			{
				foreach (string name in new string[] { "twice", "loop", "pair", "back", "all" })
					ToolBox.Instance.Functions.Remove(name);
			}
		}
		#endregion

		#region Operators and data files
		/// <summary>
		/// 4 ** 2 = 16 is taken first, then 3 * 16 = 48, then 2 + 48 = 50. 2 ** 3 ** 2 gives 512 =
		/// 2 ** 9, so ** groups from the right; grouping from the left would give 64. 1 &lt;&lt; 4
		/// | 1 is 16 | 1 = 17, and #hFF + #b11 is 255 + 3 = 258.
		/// </summary>
		[TestCase("2 + 3 * 4 ** 2", "50")]
		[TestCase("1 < 2 && 0", "0")]
		[TestCase("2 ** 3 ** 2", "512")]
		[TestCase("(2 + 3) * 4", "20")]
		[TestCase("1 << 4 | 1", "17")]
		[TestCase("7 % 4 == 3", "1")]
		[TestCase("#hFF + #b11", "258")]
		public void OperatorsFollowTheirPriorities(string expression, string result)
		{
			Assert.AreEqual(result, TestLayout.Evaluate(expression));
		}

		[Test]
		public void StartUpLoadsTheDataFiles()
		{
			// These texts come from the data files in the copied layout. The ampersand marks the
			// menu's access key.
			Assert.AreEqual("&File", Strings.Get("menu.file"));
			Assert.AreEqual("Functions", ToolBox.Instance.FunctionsSubtree.Text);
			Assert.AreEqual("Variables", ToolBox.Instance.VariablesSubtree.Text);
			Assert.AreEqual("Operators", ToolBox.Instance.OperatorsSubtree.Text);
			Assert.AreEqual("variable", ToolBox.Instance.Functions.GetValue("sum"));
			// sin is built in, so it has a value but no definition.
			Assert.IsNull(ToolBox.Instance.Functions.GetDefinition("sin"));
			// Every binary operator the parser knows has a priority.
			foreach (string op in new string[] { "**", "*", "/", ":", "%", "+", "-", "<<", ">>", "<", "<=", ">", ">=", "==", "!=", "&", "^", "|", "&&", "||" })
				int.Parse((string) ToolBox.Instance.Operators[op]);

			// The options are read straight from the layout's file rather than through Parent, so
			// these checks see what is stored on disk.
			UserOptions options = (UserOptions) OptionsUtil.Load(Paths.Options, typeof(UserOptions));
			Assert.AreEqual("", options.LicenseKey);
			Assert.AreEqual(NumberSize.Bits_32, options.NumberSize);
			Assert.IsTrue(options.History);
			Assert.IsNotNull(options.ExpressionsFont);
			// The options dialog shows every browsable option under translated texts.
			foreach (PropertyDescriptor p in ((ICustomTypeDescriptor) options).GetProperties(new Attribute[] { BrowsableAttribute.Yes }))
			{
				Assert.IsNotNull(p.DisplayName, p.Name);
				Assert.IsNotNull(p.Description, p.Name);
				Assert.IsNotNull(p.Category, p.Name);
			}
			// The tokens list shows a translated name for every token category.
			Parser parser = new Parser("- 1/2 + 2.5 , #hF #o7 #b1 sin ( x ) [ ] { }");
			// The text above must yield exactly as many tokens as TokenCategories has values. A
			// new category needs a token added to that text.
			Assert.AreEqual(Enum.GetValues(typeof(TokenCategories)).Length, parser.Count);
			foreach (ParserResult r in parser)
				Assert.IsNotNull(Strings.Get(r.Name), r.Category.ToString());
		}
		#endregion
	}
}
