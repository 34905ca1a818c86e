/*
 * Evaluates one binary operator on two Number operands. Result first tries exact arithmetic
 * through Number's operators, which are mapped here only for +, -, *, / and **. Any exception on
 * that path, such as an overflow or an unknown operator, drops to double arithmetic, and that
 * value is wrapped in a Real. The double path also covers comparisons, logic and integer bit
 * operations.
 */
using System;

namespace Calc
{
public class OperatorEvaluation {

	private Number operand1, operand2;

	private string op;


	public OperatorEvaluation(Number operand1, string op, Number operand2) {
		this.operand1 = operand1;
		this.op = op;
		this.operand2 = operand2;
	}

	public Number Result {
		get {

			Number r = null;
			try {
				r = FractionResult();
			} catch { // Including Overflow exceptions
				// Fall back to using doubles
				double d = RealResult(operand1.ToDouble(), op, operand2.ToDouble());
				r = new Real(Real.ToString(d));
			}
			return r;
		}
	}

	private Number FractionResult() {

		Number op1 = operand1;
		Number op2 = operand2;

		switch (op) {

			case "+":
				return op1 + op2;

			case "-":
				return op1 - op2;

			case "*":
				return op1 * op2;

			case "/":
				return op1 / op2;

			// ** maps to Number's ^ operator, so ^ means power on the exact path, unlike the
			// bitwise ^ on the double path.
			case "**":
				return op1 ^ op2;

			default:
				// Unknown operators throw here so that Result retries them on the double path.
				throw new System.Exception();
		}

	}

	private double RealResult(double x, string op, double y) {

		// Operators matched by no case yield 0.0.
		double result = 0.0;

		switch (op) {
		case "**":
			result = System.Math.Pow(x,y);
			break;
		case "*":
			result = x*y;
		        break;
		case "/":
		case ":":
			result = x/y;
			break;
		case "%":
			result = x%y;
			break;
		case "+":
			result = x+y;
			break;
		case "-":
			result = x-y;
			break;
		case ">>":
			// Bit operations truncate both values to int, and give NaN when either value is
			// outside integer range.
			if (Number.InIntegerRange(x) && Number.InIntegerRange(y)) result = (int)x >> (int)y;
			else result = double.NaN;
			break;
		case "<<":
			if (Number.InIntegerRange(x) && Number.InIntegerRange(y)) result = (int)x << (int)y;
			else result = double.NaN;
			break;
		case "<":
			// Comparisons and logic operators return 1 for true and 0 for false.
			result = x<y?1:0;
			break;
		case ">":
			result = x>y?1:0;
			break;
		case "<=":
			result = x<=y?1:0;
			break;
		case ">=":
			result = x>=y?1:0;
			break;
		case "==":
			result = x==y?1:0;
			break;
		case "!=":
			result = x!=y?1:0;
			break;
		case "&":
			if (Number.InIntegerRange(x) && Number.InIntegerRange(y)) result = (int)x & (int)y;
			else result = double.NaN;
			break;
		case "^":
			if (Number.InIntegerRange(x) && Number.InIntegerRange(y)) result = (int)x ^ (int)y;
			else result = double.NaN;
			break;
		case "|":
			if (Number.InIntegerRange(x) && Number.InIntegerRange(y)) result = (int)x | (int)y;
			else result = double.NaN;
			break;
		case "&&":
			result = x!=0 && y!= 0?1:0;
			break;
		case "||":
			result = x!=0 || y!= 0?1:0;
			break;
		};

		return result;
	}
}
}
