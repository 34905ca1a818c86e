using System;
using System.Collections;
using Pelvavio.Mathematics;

namespace Calc {
	/// <summary>
	/// Defines a class to check the sintax of an expression
	/// </summary>
	public class Checker {
		private Parser parser;
		private NumberSize size;

		/// <summary>
		/// Initializes a new instance of Checker class
		/// </summary>
		/// <param name="parser">The parser</param>
		/// <param name="size">The byte size of numbers</param>
		public Checker(Parser parser, NumberSize size) {
			this.parser = parser;
			this.size = size;
		}

		/// <summary>
		/// Executes checks
		/// </summary>
		/// <returns>Collection containing errors</returns>
		public IList Execute() {
			// One facade is shared by every check, so the expression is tokenized only once per
			// Execute call.
			TokensFacade tf = new TokensFacade(parser, size);
			ExpressionCheck[] list = {
				new InvalidTokenCheck(), new FunctionCheck(), new VariableCheck(),
				new ParenthesesCheck(), new BeginCheck(), new EndCheck(), new SequenceCheck(),
				new CommaCheck(), new FunctionArgumentCheck(), new UDFCheck(size),
				new FractionCheck(), new DecimalOverflowCheck(), new BaseNumberOverflowCheck(size)
			};
			ArrayList errors = new ArrayList();
			// The first four checks find invalid tokens, unknown names and unbalanced parentheses;
			// the later checks walk parentheses and look up function values, which they rely on
			// being sound.
			for (int i = 0; i < 4; i++) errors.AddRange(list[i].Check(tf));
			if (errors.Count == 0)
				for (int i = 4; i < list.Length; i++) errors.AddRange(list[i].Check(tf));
			// Errors come from several checks in turn, so sorting by Index makes them appear in
			// text order.
			errors.Sort(0, errors.Count, new SortCheckingErrors());
			return errors;
		}
	}
}
