/*
 * Operator tokens, split by kind so callers can tell unary from binary by type.
 */
namespace Calc{
	public abstract class Operator: Token{
		public Operator(string val):base(val){}
	}

	public class UnaryOperator: Operator{
		public UnaryOperator(string val):base(val){}
	}
	public class BinaryOperator: Operator{
		public BinaryOperator(string val):base(val){}
	}
}
