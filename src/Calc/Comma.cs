/*
 * Token holding a comma, stored only as its text.
 */
namespace Calc{
	public class Comma: Token{
		public Comma(string val):base(val){}
	}
}
