/*
 * Token for a function name, stored only as its text.
 */
namespace Calc{
	public class Function: Token{
		public Function(string val): base(val){}
	}
}
