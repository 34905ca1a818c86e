/*
 * A toolbar that calls its own OnPaint after each native paint message.
 */
using System.Windows.Forms;

namespace Calc
{
	public class CoolBar : ToolBar
	{
		private const int WM_PAINT = 15;
	
		protected override void WndProc(ref System.Windows.Forms.Message msg)
		{
			base.WndProc(ref msg);
			if (msg.Msg == WM_PAINT) OnPaint(null);
		}
	}
}
