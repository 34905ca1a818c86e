/*
 * Ordered token list built from a parser's results, one token per result, through TokenFactory. It
 * keeps the NumberSize for later use. Indexed replacement and removal let callers rewrite the list
 * in place.
 */
using System;
using System.Collections;

namespace Calc{
	public class Tokens: IEnumerable{
		private IList tokens = new ArrayList();

		private Pelvavio.Mathematics.NumberSize size;

		public Tokens(Parser parser, Pelvavio.Mathematics.NumberSize size, IDictionary variables){
			
			this.size = size;

			Token token;

			foreach(ParserResult pr in parser){

				token = TokenFactory.GetObject(pr.Category, pr.Value, size, variables);
				
				tokens.Add(token);
			}
		}

		public void Remove(int index){
			this.tokens.RemoveAt(index);
		}

		public IEnumerator GetEnumerator(){
			return this.tokens.GetEnumerator();
		}

		public string Expression{
			get{
				string expression=string.Empty;

				foreach(Token t in this){
					// Puts a space after each token except unary operators, so "-", "3", "+", "4"
					// becomes "-3 + 4". TrimEnd removes the final space.
					expression += t.Value + ((t is UnaryOperator)? string.Empty: " ");
				}
				return expression.TrimEnd();
			}
		}

		public int Count{
			get{
				return this.tokens.Count;
			}
		}

		public Pelvavio.Mathematics.NumberSize NumberSize{
			get{
				return this.size;
			}
		}

		public Token this[int i]{
			get{
				return (Token)this.tokens[i];
			}
			set{
				this.tokens[i] = value;
			}
		}
	}
}
