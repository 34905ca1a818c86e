using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a abstract class to implement an expression check 
	/// </summary>
	abstract class ExpressionCheck {		
		/// <summary>
		/// Collection used to save syntax error
		/// </summary>
		protected IList errors = new ArrayList();
		
		/// <summary>
		/// Performs a specific syntax check
		/// </summary>
		/// <param name="tf">Facade for easy access to token data</param>
		/// <returns>Collection containing errors</returns>
		abstract public IList Check(TokensFacade tf);
	}
}
