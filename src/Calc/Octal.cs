/*
 * Base-8 number token with its conversion inherited from BaseNumber.
 */
using Pelvavio.Mathematics;

namespace Calc{
	public class Octal: BaseNumber{
		public Octal(string val, NumberSize size): base(val, size){}
		protected override int Base{
			get{
				return 8;
			}
		}
	}
}
