using System;

namespace Calc {
	/// <summary>
	/// Defines a struct to manage parser result and expression indexes
	/// </summary>
	internal struct TokenData {
		/// <summary>
		/// Token
		/// </summary>
		public Token Token;
		
		/// <summary>
		/// The token 
		/// </summary>
		public string Value;

		/// <summary>
		/// Index position of expression
		/// </summary>
		public int Index;
		
		/// <summary>
		/// Length
		/// </summary>
		public int Length;
		
		/// <summary>
		/// Translated name of the token
		/// </summary>
		public string Name;
	}
}
