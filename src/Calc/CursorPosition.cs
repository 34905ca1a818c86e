using System.Drawing;
using System.Windows.Forms;


namespace Calc
{
    public class CursorPosition
    {
        /// <summary>
        /// Return number of Line
        /// Номер строки курсора
        /// </summary>
        public static int Line(RichTextBox e, int index)
        {
            return e.GetLineFromCharIndex(index) + 1;
        }

        /// <summary>
        /// Return number of Column
        /// Номер столбца курсора
        /// </summary>
        public static int Column(RichTextBox e, int index1)
        {
            int Line1, Line2, Column;
            Point Point;

            Line1 = e.GetLineFromCharIndex(index1) + 1;
            Point = e.GetPositionFromCharIndex(index1);
            Point.X = 0;
            int index2 = e.GetCharIndexFromPosition(Point);
            Line2 = e.GetLineFromCharIndex(index2) + 1;
            // Counts from the character at the left edge of the caret's row, 1-based. The Line2 -
            // Line1 term adjusts when that lookup lands on another line. Caret index 7, row
            // starting at 5, same line: 7 - 5 + 0 + 1 = 3.
            Column = index1 - index2 + Line2 - Line1 + 1;
            return Column;
        }
    }
}
