/*
 * Checks that a one-character expression is found whether the cursor is on it or past the end, and
 * with a leading space or newline.
 */
using NUnit.Framework;

namespace Calc
{
	[TestFixture]
	public class ExpressionSplitTest
	{
		[Test]
		public void ExpressionSplit1()
		{
			ExpressionSplit split = new ExpressionSplit("1", 0);
			Assert.AreEqual(split.Start, 0);
			Assert.AreEqual(split.Length, 1);
			
			// Position 1 equals the string length, so the cursor is stepped back onto index 0.
			split = new ExpressionSplit("1", 1);
			Assert.AreEqual(split.Start, 0);
			Assert.AreEqual(split.Length, 1);
			
			split = new ExpressionSplit(" 1", 0);
			Assert.AreEqual(split.Start, 1);
			Assert.AreEqual(split.Length, 1);
			
			split = new ExpressionSplit(" 1", 1);
			Assert.AreEqual(split.Start, 1);
			Assert.AreEqual(split.Length, 1);
			
			split = new ExpressionSplit("\n1", 0);
			Assert.AreEqual(split.Start, 1);
			Assert.AreEqual(split.Length, 1);
			
			split = new ExpressionSplit("\n1", 1);
			Assert.AreEqual(split.Start, 1);
			Assert.AreEqual(split.Length, 1);
		}
	}
}
