/*
 * Bracket tokens. The abstract open and closed classes let callers match any bracket kind by type.
 * The concrete classes distinguish round, square and curly forms. Each class only stores its text.
 */
namespace Calc{
	public abstract class Parenthesis: Token{
		public Parenthesis(string val):base(val){}
	}
	public abstract class OpenParenthesis: Parenthesis{
		public OpenParenthesis(string val):base(val){}
	}
	public abstract class ClosedParenthesis: Parenthesis{
		public ClosedParenthesis(string val):base(val){}
	}
		
	public class OpenStandardParenthesis: OpenParenthesis{
		public OpenStandardParenthesis(string val):base(val){}
	}
	public class OpenSquareBracket: OpenParenthesis{
		public OpenSquareBracket(string val):base(val){}
	}
	public class OpenCurlyBrace: OpenParenthesis{
		public OpenCurlyBrace(string val):base(val){}
	}

	public class ClosedStandardParenthesis: ClosedParenthesis{
		public ClosedStandardParenthesis(string val):base(val){}
	}
	public class ClosedSquareBracket: ClosedParenthesis{
		public ClosedSquareBracket(string val):base(val){}
	}
	public class ClosedCurlyBrace: ClosedParenthesis{
		public ClosedCurlyBrace(string val):base(val){}
	}
}
