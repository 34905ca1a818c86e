using System;

namespace Calc {
	/// <summary>
	/// Defines a class used to simplify token data
	/// </summary>
	internal class TokensFacade {
		Parser p;
		Tokens t;

		/// <summary>
		/// Initializes a new instance of TokensFacade class
		/// </summary>
		/// <param name="p">The parser</param>
		/// <param name="size">The byte size of numbers</param>
		public TokensFacade(Parser p, Pelvavio.Mathematics.NumberSize size) {
			// The token list is built once here; each indexer call reads the token at position i
			// and the parser result at the same position, so both sequences must stay aligned.
			this.p = p;
			t = new Tokens(p, size, ToolBox.Instance.Variables);
		}
		
		/// <summary>
		/// Number of tokens
		/// </summary>
		public int Count {
			get {
				return t.Count;
			}
		}

		/// <summary>
		/// The expression
		/// </summary>
		public string Expression {
			get {
				return p.Expression;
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
				t.Token = this.t[i];
				t.Value = p[i].Value;
				t.Index = p[i].Position;
				t.Length = p[i].Length;
				t.Name = Strings.Get(p[i].Name);
				return t;
			}
		}
	}
}
