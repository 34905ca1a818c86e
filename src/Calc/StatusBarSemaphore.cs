/*
 * Paints a status indicator straight onto a StatusBar as a green or red filled band with a
 * localized label in white. Each method takes a temporary Graphics from the control, draws, then
 * disposes it together with its per-call brush, while the static font and white brush are shared
 * across calls.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Calc
{
    public abstract class StatusBarSemaphore
    {
        private const int top = 2;
        private const int left = 4;
        private const int height = 15;

        public static readonly Font StatusBarFont = new Font("Microsoft Sans Serif", 8);
        public static readonly SolidBrush StatusBarBrush = new SolidBrush(Color.White);

        public static void StatusBarOk(StatusBar statusBar, int width)
        {
            Graphics g = statusBar.CreateGraphics();
            SolidBrush b = new SolidBrush(Color.Green);
            // The band starts at x=2, y=4 and is width minus 4 wide and 15 high, so a width of 100
            // gives a 96-pixel band.
            g.FillRectangle(b, top, left, width - left, height);
            string statusString = Strings.Get("statusbar.semaphore.green");
            g.DrawString(statusString, StatusBarFont, StatusBarBrush, 1, 5);
            b.Dispose();
            g.Dispose();
        }

        public static void StatusBarError(StatusBar statusBar, int width)
        {
            Graphics g = statusBar.CreateGraphics();
            SolidBrush b = new SolidBrush(Color.Red);
            // Same geometry as the green band, so either state overdraws the other completely.
            g.FillRectangle(b, top, left, width - left, height);
            string statusString = Strings.Get("statusbar.semaphore.red");
            g.DrawString(statusString, StatusBarFont, StatusBarBrush, 1, 5);
            b.Dispose();
            g.Dispose();
        }

    }

    public enum StatusBarSemaphoreEnum
    {
        Green,
        Red
    }

}
