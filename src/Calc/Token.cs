/*
 * Base token type that carries only its source text.
 */
namespace Calc{
	public abstract class Token{

		private string value;

		public Token(string value){
			this.value = value;
		}

		public string Value{
			get{
				return this.value;
			}
		}
	}
}
