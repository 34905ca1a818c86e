using System;

namespace Calc {
	/// <summary>
	/// Defines a class used to simplify token data
	/// </summary>
	internal class TokensFacade {
		Parser parser;
		Tokens tokens;

		/// <summary>
		/// Initializes a new instance of TokensFacade class
		/// </summary>
		/// <param name="parser">The parser</param>
		/// <param name="size">The byte size of numbers</param>
		public TokensFacade(Parser parser, Pelvavio.Mathematics.NumberSize size) {
			// The token list is built once here; each indexer call reads the token at position i
			// and the parser result at the same position, so both sequences must stay aligned.
			this.parser = parser;
			tokens = new Tokens(parser, size, ToolBox.Instance.Variables);
		}
		
		/// <summary>
		/// Number of tokens
		/// </summary>
		public int Count {
			get {
				return tokens.Count;
			}
		}

		/// <summary>
		/// The expression
		/// </summary>
		public string Expression {
			get {
				return parser.Expression;
			}
		}
		
		/// <summary>
		/// Order number
		/// </summary>
		/// <param name="i">Index</param>
		/// <returns>TokenData struct</returns>
		public TokenData this[int i] {
			get {
				// A struct is returned by value, so changing the copy never alters the token list.
				TokenData t;
				t.Token = tokens[i];
				t.Value = parser[i].Value;
				t.Index = parser[i].Position;
				t.Length = parser[i].Length;
				t.Name = Strings.Get(parser[i].Name);
				return t;
			}
		}
	}
}
