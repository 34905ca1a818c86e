using System;
using System.ComponentModel;
using System.Windows.Forms;
using Pelvavio.UserControls;
using Calc;

namespace Calc
{
	/// <summary>
	/// Rich text box that reports the cursor position and the insert mode.
	/// </summary>
	public class MyRichTextBox : Pelvavio.UserControls.AdvRichTextBox
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private bool insertMode = true;
		const int WM_PAINT = 15;

		protected override void WndProc(ref Message msg)
		{
			// Every paint message first calls OnPaint with null arguments, so any OnPaint override
			// here must accept a null PaintEventArgs.
			if (msg.Msg == WM_PAINT)
				this.OnPaint(null);
			base.WndProc(ref msg);
		}
		#region Event
		public event System.EventHandler CursorPositionChanged;
		public event System.EventHandler InsertModeChanged;

		protected virtual void OnInsertModeChanged(EventArgs e)
		{
			if (InsertModeChanged != null)
				InsertModeChanged(this, e);
		}
		#endregion

		public MyRichTextBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected virtual void OnCursorPositionChanged(EventArgs e)
		{
			if (CursorPositionChanged != null)
				CursorPositionChanged(this, e);
		}

		//Events
		protected override void OnSelectionChanged(EventArgs e)
		{
			// With no selection, only CursorPositionChanged is raised and the base is skipped, so
			// SelectionChanged subscribers hear only of non-empty selections.
			if (this.SelectionLength == 0)
			{
				OnCursorPositionChanged(e);
			}
			else
				base.OnSelectionChanged(e);
		}

		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			// The mode flips and the event fires with null args before base handling. Handlers
			// must not read the arguments. The mode starts as insert.
			if (e.KeyCode == Keys.Insert)
			{
				insertMode = !insertMode;
				OnInsertModeChanged(null);
			}
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Both positions follow SelectionStart, so with a selection they report its start, not the
		/// caret end.
		/// </summary>
		public int CurrentPositionColumn
		{
			get { return CursorPosition.Column(this, this.SelectionStart); }
		}

		public int CurrentPositionLine
		{
			get { return CursorPosition.Line(this, this.SelectionStart); }
		}

		public bool InsertMode
		{
			get
			{
				return insertMode;
			}
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
