/*
 * Holds one token: category, matched text, length, start offset in the expression and the
 * category's dotted name.
 */
namespace Calc
{
    public struct ParserResult
    {
        public override string ToString()
        {
            return "Parser result : Value=\"" + Value + "\", Category=" + Category + ", Position=" + Position;
        }

        public TokenCategories Category;
        public string Value;
        public int Length;
        public int Position;
        public string Name;
    }
}
