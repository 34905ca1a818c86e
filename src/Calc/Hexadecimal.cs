/*
 * Base-16 number token with its conversion inherited from BaseNumber.
 */
using Pelvavio.Mathematics;

namespace Calc{
	public class Hexadecimal: BaseNumber{
		public Hexadecimal(string val, NumberSize size): base(val, size){}
		protected override int Base{
			get{
				return 16;
			}
		}
	}
}
