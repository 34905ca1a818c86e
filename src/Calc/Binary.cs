/*
 * Base-2 number token with its conversion inherited from BaseNumber.
 */
using Pelvavio.Mathematics;

namespace Calc{
	public class Binary: BaseNumber{
		public Binary(string val, NumberSize size): base(val, size){}
		protected override int Base{
			get{
				return 2;
			}
		}
	}
}
