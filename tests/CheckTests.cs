/*
 * NUnit tests for the calculator's checks and helpers. They cover the error key each faulty
 * expression reports, BaseConvert's two's-complement wrap and overflow at each NumberSize,
 * Parentheses.Valid, and ExpressionSplit's blank-line boundaries. They also cover XmlItem and
 * XmlFolder edits, read back through XmlParser and Functions. The file tests edit the path
 * TestLayout.CopyOf returns for Paths.Variables or Paths.Functions, and each builds its own parser
 * afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using Pelvavio.Mathematics;

namespace Calc
{
	[TestFixture]
	public class CheckTests
	{
		[TestCase("2 $ 3", "error.invalid.token")]
		[TestCase("foo(1)", "error.unknown.function")]
		[TestCase("x + 1", "error.unknown.variable")]
		[TestCase("(1 + 2", "error.parentheses")]
		[TestCase("* 2", "error.begin")]
		[TestCase(" ", "error.begin")]
		[TestCase("2 +", "error.end")]
		[TestCase("2 3", "error.sequence")]
		[TestCase("1, 2", "error.comma")]
		[TestCase("sin(1, 2)", "error.function")]
		[TestCase("1/0", "error.fraction.denominator")]
		[TestCase("99999999999/2", "error.fraction.overflow")]
		[TestCase("1e999", "error.decimal.overflow")]
		[TestCase("#h1FF", "error.number.overflow")]
		public void EachCheckReportsItsError(string expression, string key)
		{
			// The whole list is compared, so an extra or missing message fails a case just as a
			// wrong one does; messages are compared, not keys.
			Assert.AreEqual(new string[] { Strings.Get(key) }, TestLayout.Errors(expression));
		}

		[Test]
		public void BaseConvertWrapsAtEachNumberSizeAndOverflowsPastIt()
		{
			// -1 in 8 bits is eight one bits, FF in hex; in 16 bits, octal 177777 is a 1 followed
			// by five 7s, which is 1 + 15 = 16 one bits.
			Assert.AreEqual("FF", BaseConvert.DecimalToBase(-1, 16, NumberSize.Bits_8));
			Assert.AreEqual("177777", BaseConvert.DecimalToBase(-1, 8, NumberSize.Bits_16));
			// int.MinValue has only the top of its 32 bits set, hence 80000000.
			Assert.AreEqual("80000000", BaseConvert.DecimalToBase(int.MinValue, 16, NumberSize.Bits_32));
			Assert.AreEqual("FFFFFFFFFFFFFFFF", BaseConvert.DecimalToBase(-1, 16, NumberSize.Bits_64));
			Assert.AreEqual("1010", BaseConvert.DecimalToBase(10, 2, NumberSize.Bits_8));
			// FF read as an 8-bit number has its sign bit set and becomes -1; the same digits in
			// 16 bits are 255.
			Assert.AreEqual(-1, BaseConvert.BaseToDecimal("FF", 16, NumberSize.Bits_8));
			Assert.AreEqual(255, BaseConvert.BaseToDecimal("FF", 16, NumberSize.Bits_16));
			// 128 is one past the 8-bit maximum 127, and 32768 is one past the 16-bit maximum
			// 32767, so positive values outside the signed range throw instead of wrapping.
			Assert.Throws<OverflowException>(delegate { BaseConvert.DecimalToBase(128, 2, NumberSize.Bits_8); });
			Assert.Throws<OverflowException>(delegate { BaseConvert.DecimalToBase(32768, 2, NumberSize.Bits_16); });
			// Hex 100000000 is 2^32 and needs 33 bits; hex 10000000000000000 is 2^64 and needs 65.
			Assert.Throws<OverflowException>(delegate { BaseConvert.BaseToDecimal("100000000", 16, NumberSize.Bits_32); });
			Assert.Throws<OverflowException>(delegate { BaseConvert.BaseToDecimal("10000000000000000", 16, NumberSize.Bits_64); });
		}

		[Test]
		public void ParenthesesMustNestAndMatch()
		{
			// Mixed brackets must close in reverse order, and an empty string counts as balanced.
			Assert.IsTrue(Parentheses.Valid("([1]{2})"));
			Assert.IsTrue(Parentheses.Valid(""));
			Assert.IsFalse(Parentheses.Valid("(]"));
			Assert.IsFalse(Parentheses.Valid(")("));
			Assert.IsFalse(Parentheses.Valid("(a[b)]"));
			Assert.IsFalse(Parentheses.Valid("(1"));
		}

		[Test]
		public void ExpressionSplitFindsTheExpressionBetweenBlankLines()
		{
			string text = "1+1\n\n 2+2 \n\n3+3";
			ExpressionSplit split = new ExpressionSplit(text, 7);
			Assert.AreEqual(6, split.Start);
			Assert.AreEqual(3, split.Length);
			// A position of text.Length, just after the last character, still finds the last
			// expression.
			split = new ExpressionSplit(text, text.Length);
			Assert.AreEqual("3+3", text.Substring(split.Start, split.Length));
			split = new ExpressionSplit(text, 1);
			Assert.AreEqual("1+1", text.Substring(split.Start, split.Length));
		}

		#region Builder files
		[Test]
		public void XmlItemEditsReadBackThroughXmlParser()
		{
			string file = TestLayout.CopyOf(Paths.Variables);
			XmlFolder.Create(file, @"\Variables", "Mine");
			XmlItem.Create(file, @"\Variables\Mine", "g", "9.81", "gravity", null);
			XmlItem.Create(file, @"\Variables\Mine", "k", "1/3", "third", null);
			XmlItem.Change(file, @"\Variables\Mine", "k", "2/3", "two thirds", null);
			// Rename takes only the key, with no folder path; afterwards g no longer appears in
			// the values.
			XmlItem.Rename(file, "g", "gravity");
			// pi moves from Constants to Mine, so Mine ends with gravity, k and pi, in the order
			// asserted below.
			XmlItem.Move(file, "pi", @"\Variables\Constants", @"\Variables\Mine");
			XmlItem.Delete(file, "e");

			XmlParser parser = new XmlParser(file);
			Assert.AreEqual("9.81", parser.Values["gravity"]);
			Assert.AreEqual("2/3", parser.Values["k"]);
			Assert.IsFalse(parser.Values.Contains("g"));
			Assert.IsFalse(parser.Values.Contains("e"));
			TreeNode constants = parser.Subtree.Nodes[0];
			TreeNode mine = parser.Subtree.Nodes[1];
			Assert.AreEqual("Constants", constants.Text);
			// Constants is now empty, so it still loads as a folder.
			Assert.AreEqual(0, constants.Nodes.Count);
			Assert.AreEqual((int) ImageListIcons.ClosedFolder, constants.ImageIndex);
			Assert.AreEqual("Mine", mine.Text);
			Assert.AreEqual(new string[] { "gravity", "k", "pi" }, new string[] { mine.Nodes[0].Text, mine.Nodes[1].Text, mine.Nodes[2].Text });
			Assert.AreEqual("two thirds", mine.Nodes[1].Tag);
			Assert.AreEqual((int) ImageListIcons.Leaf, mine.Nodes[0].ImageIndex);

			// A comment, an item with no hint and a second item with the same key are left out of
			// the tree and the values alike.
			File.WriteAllText(file, File.ReadAllText(file).Replace("<folder name=\"Constants\"", "<!-- c --><item key=\"h\" value=\"6\" /><item key=\"c\" value=\"1\" hint=\"c\" /><item key=\"c\" value=\"2\" hint=\"c\" /><folder name=\"Constants\""));
			parser = new XmlParser(file);
			// The inserted items come before the Constants folder, so the kept c is the root's
			// first node, followed by the two folders.
			Assert.AreEqual(new string[] { "c", "Constants", "Mine" }, new string[] { parser.Subtree.Nodes[0].Text, parser.Subtree.Nodes[1].Text, parser.Subtree.Nodes[2].Text });
			Assert.AreEqual(3, parser.Subtree.Nodes.Count);
			Assert.AreEqual("1", parser.Values["c"]);
			Assert.IsFalse(parser.Values.Contains("h"));
		}

		[Test]
		public void XmlFolderEditsAndUserFunctionsReadBack()
		{
			string file = TestLayout.CopyOf(Paths.Functions);
			XmlFolder.Create(file, @"\Functions", "Mine");
			XmlFolder.Create(file, @"\Functions\Mine", "Sub");
			XmlFolder.Rename(file, @"\Functions\Mine", "Own");
			// The path names Own, the folder's name after the rename above; the value 1 and the
			// definition @1 * 2 are read back through Functions below.
			XmlItem.Create(file, @"\Functions\Own\Sub", "twice", "1", "twice(x)", "@1 * 2");
			XmlFolder.Create(file, @"\Functions\Own", "Gone");
			XmlFolder.Delete(file, @"\Functions\Own\Gone");

			XmlParser parser = new XmlParser(file);
			Functions functions = new Functions(parser.Values, parser.Definitions);
			Assert.AreEqual("@1 * 2", functions.GetDefinition("twice"));
			Assert.AreEqual("1", functions.GetValue("twice"));
			// Own is taken as the root's last node, after the folders the file already held.
			TreeNode own = parser.Subtree.Nodes[parser.Subtree.Nodes.Count - 1];
			Assert.AreEqual("Own", own.Text);
			Assert.AreEqual(1, own.Nodes.Count);
			Assert.AreEqual("Sub", own.Nodes[0].Text);
			// An item with a definition loads with the UDF icon, whereas the variables' items load
			// as Leaf.
			Assert.AreEqual((int) ImageListIcons.UDF, own.Nodes[0].Nodes[0].ImageIndex);
		}
		#endregion
	}
}
