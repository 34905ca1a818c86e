/*
 * A tree view that treats Tab and Ctrl+Tab as input keys, so they reach the control instead of
 * moving focus.
 */
using System.Windows.Forms;

namespace Calc
{
	public class CoolTreeView : System.Windows.Forms.TreeView
	{
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Tab: return true;
				case Keys.Tab|Keys.Control: return true;
				default: return base.IsInputKey(keyData);
			}
		}
	}
}
