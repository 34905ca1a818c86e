/*
 * Maps a parser category and text to the matching token object. Number-like tokens receive the
 * NumberSize. A variable is built from the string stored under its name in the variables
 * dictionary, and it keeps the name as its text. A category without a case returns null.
 */
using System.Collections;

namespace Calc{
	public abstract class TokenFactory{

		
		internal static Token GetObject(TokenCategories e, string s, Pelvavio.Mathematics.NumberSize size, IDictionary variables){
			switch(e){
				case TokenCategories.Real:	return new Real(s);
				case TokenCategories.Hexadecimal:	return new Hexadecimal(s, size);
				case TokenCategories.Octal:	return new Octal(s, size);
				case TokenCategories.Binary:	return new Binary(s, size);
				case TokenCategories.Variable: return new Variable((string)variables[s], size, s);

				case TokenCategories.Function: return new Function(s);

				case TokenCategories.UnaryOperator:	return new UnaryOperator(s);
				case TokenCategories.BinaryOperator:	return new BinaryOperator(s);

				case TokenCategories.OpenStandardParenthesis: return new OpenStandardParenthesis(s);
				case TokenCategories.OpenSquareBracket:	return new OpenSquareBracket(s);
				case TokenCategories.OpenCurlyBrace: return new OpenCurlyBrace(s);

				case TokenCategories.ClosedStandardParenthesis: return new ClosedStandardParenthesis(s);
				case TokenCategories.ClosedSquareBracket:	return new ClosedSquareBracket(s);
				case TokenCategories.ClosedCurlyBrace: return new ClosedCurlyBrace(s);

				case TokenCategories.Fraction:	return new Fraction(s);
				case TokenCategories.Comma:	return new Comma(s);
			}
			return null;
		}
	}
}
