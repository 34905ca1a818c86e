/*
 * Defines the token categories and an attribute naming each one; Parser reads both by reflection.
 */
using System;

namespace Calc
{
    #region TokenCategories Attribute

    [AttributeUsage (AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class TokenCategoryAttribute : Attribute
    {
        /// <summary>
        /// Dotted name that Parser copies into ParserResult.Name.
        /// </summary>
        public string Name;
        public TokenCategoryAttribute(string name)
        {
            this.Name = name;
        }
    }

    #endregion

    #region Categories

    /// <summary>
    /// Order matters: Parser numbers its regex groups by member value and tries alternatives in
    /// this order, so moving a member changes which pattern wins when two match at one position.
    /// Each member also needs a public constant of the same name in RegexElements.
    /// </summary>
    public enum TokenCategories
    {
        [TokenCategory ("token.operator.binary")]
        BinaryOperator,
        [TokenCategory ("token.fraction")]
        Fraction,
        [TokenCategory ("token.operator.unary")]
        UnaryOperator,
        [TokenCategory ("token.decimal")]
        Real,
        [TokenCategory ("token.hexadecimal")]
        Hexadecimal,
        [TokenCategory ("token.octal")]
        Octal,
        [TokenCategory ("token.binary")]
        Binary,
        [TokenCategory ("token.function")]
        Function,
        [TokenCategory ("token.variable")]
        Variable,
        [TokenCategory ("token.parenthesis.standard.open")]
        OpenStandardParenthesis,
        [TokenCategory ("token.parenthesis.square.open")]
        OpenSquareBracket,
        [TokenCategory ("token.parenthesis.curly.open")]
        OpenCurlyBrace,
        [TokenCategory ("token.parenthesis.standard.closed")]
        ClosedStandardParenthesis,
        [TokenCategory ("token.parenthesis.square.closed")]
        ClosedSquareBracket,
        [TokenCategory ("token.parenthesis.curly.closed")]
        ClosedCurlyBrace,
        [TokenCategory ("token.comma")]
        Comma
    }

    #endregion
}
