/*
 * An MDI child window for editing expressions. Each calculation validates, tokenizes and evaluates
 * the expression around the caret or the selection, then fills the results, tokens and errors
 * tabs. The parent's Options supply the colours, fonts and sizes when the window is built, and get
 * the window size and editor height back on resize. The file fields are shared by the open, save
 * and close paths: the opened stream stays open and is rewritten in place on each save. The title
 * carries a trailing asterisk while there are unsaved edits. Status bar text is kept in fields the
 * parent reads, and is pushed to it on caret, selection and insert-mode changes.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using Pelvavio.Mathematics;

namespace Calc 
{
	/// <summary>
	/// MDI child class.
	/// </summary>
	public class Child : Form
	{
		/// <summary>
		/// The parent gets status bar and toolbar updates and owns the Options read all through
		/// this class.
		/// </summary>
		private Parent parent;
		/// <summary>
		/// Green until a calculation finds errors, then Red; it is sent to the parent after every
		/// Calculate that runs.
		/// </summary>
		private StatusBarSemaphoreEnum statusBarSuccess = StatusBarSemaphoreEnum.Green;
		private string statusBarPosition = null;
		private string statusBarInsert = null;
		/// <summary>
		/// Set by the first text change after a load or save, and cleared only by a successful
		/// Save; while it is set, closing asks whether to save.
		/// </summary>
		private bool isDirty = false;
		/// <summary>
		/// Picks the format SaveFile uses for a file that already has a name, and the filter SaveAs
		/// preselects; a file that loads as RTF sets it to true.
		/// </summary>
		private bool isRTF = false;
		/// <summary>
		/// Null means the document has no file yet, so SaveFile goes through SaveAs.
		/// </summary>
		private string fileName = null;
		/// <summary>
		/// Kept open after OpenFile or SaveAs so later saves rewrite the same stream; it is
		/// replaced when SaveAs moves to another file, and closed when the window closes.
		/// </summary>
		private FileStream openFile = null;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private MyRichTextBox expressions;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.RichTextBox results;
		private System.Windows.Forms.ListView tokens;
		private System.Windows.Forms.ListView errors;
		private System.Windows.Forms.TabPage tabResults;
		private System.Windows.Forms.TabPage tabTokens;
		private System.Windows.Forms.TabPage tabErrors;
		private System.Windows.Forms.ColumnHeader columnName;
		private System.Windows.Forms.ColumnHeader columnIndex;
		private System.Windows.Forms.ColumnHeader columnLength;
		private System.Windows.Forms.ColumnHeader columnValue;
		private System.Windows.Forms.ColumnHeader columnErrorName;
		private System.Windows.Forms.ColumnHeader columnErrorLine;
		private System.Windows.Forms.ColumnHeader columnErrorColumn;
		private System.Windows.Forms.ColumnHeader columnErrorIndex;
		private System.Windows.Forms.ColumnHeader columnErrorLength;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="p">reference to MDI parent</param>
		public Child(Parent p)
		{
			MdiParent = p;
			parent = p;
			// InitializeComponent must run first, since the calls after it set text, images and
			// values on the controls it creates.
			InitializeComponent();
			InitializeTabs();
			InitializeStatusBar();
			InitializeColumnHeaders();
			this.Icon = new Icon(Paths.Child);

			ExpressionsBackColor(parent.Options.ExpressionsBackColor);
			ExpressionsFont(parent.Options.ExpressionsFont);
			ResultsBackColor(parent.Options.ResultsBackColor);
			ResultsFont(parent.Options.ResultsFont);
			SetWindowSize(parent.Options.ChildSize);
			// The font size is truncated to an int, so for example 9.75 points gives a default
			// height of 9.
			expressions.SetDefaultHeight((int) parent.Options.ExpressionsFont.Size);
			ExpressionsHeight = parent.Options.ExpressionsHeight;
			// Hooked only after the stored height is applied, so setup does not write it back;
			// from then on every height change is copied into Options.
			expressions.Resize += new System.EventHandler(expressions_Resize);

			expressions.AllowDrop = true;
			expressions.DragEnter += new DragEventHandler(expressions_DragEnter);
			expressions.DragDrop += new DragEventHandler(expressions_DragDrop);
		}

		private void expressions_DragEnter(object sender, DragEventArgs e)
		{
			// The builder's drag offers Copy only.
			e.Effect = DragDropEffects.Copy;
		}

		private void expressions_DragDrop(object sender, DragEventArgs e)
		{
			try
			{
				// The drag data must be an object array holding the tree node and then its Subtree
				// kind; any other data fails a cast or index, and the empty catch drops it.
				object[] data = (object[]) e.Data.GetData(typeof(object[]));
				TreeNode node = (TreeNode) data[0];
				Subtree tree = (Subtree) data[1];

				InsertToken(node, tree);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Initializes tokens and errors columns' headers, merely for i18n reasons.
		/// </summary>
		private void InitializeColumnHeaders()
		{
			columnName.Text  = Strings.Get("tokens.header.name");
			columnIndex.Text = Strings.Get("tokens.header.index");
			columnLength.Text = Strings.Get("tokens.header.length");
			columnValue.Text = Strings.Get("tokens.header.value");

			columnErrorName.Text = Strings.Get("errors.header.message");
			columnErrorLine.Text = Strings.Get("errors.header.line");
			columnErrorColumn.Text = Strings.Get("errors.header.column");
			// The error list reuses the token header keys for its index and length columns.
			columnErrorIndex.Text = Strings.Get("tokens.header.index");
			columnErrorLength.Text = Strings.Get("tokens.header.length");
		}

		/// <summary>
		/// Initializes status bar default values.
		/// </summary>
		private void InitializeStatusBar()
		{
			statusBarSuccess = StatusBarSemaphoreEnum.Green;
			// GetPositionLine reads the editor's caret, so the controls must already exist.
			statusBarPosition = GetPositionLine();
			// The text starts as insert mode; expressions_InsertModeChanged replaces it when the
			// mode toggles.
			statusBarInsert = Strings.Get("statusbar.ins");
		}

		/// <summary>
		/// Initializes tabs.
		/// </summary>
		private void InitializeTabs()
		{
			// The images must be added in this order because the tabs refer to them by the indices
			// 0, 1 and 2 below.
			ImageList imageList = new ImageList();
			imageList.Images.Add(Image.FromFile(Paths.Results));
			imageList.Images.Add(Image.FromFile(Paths.Tokens));
			imageList.Images.Add(Image.FromFile(Paths.Errors));
			tabControl.ImageList = imageList;
			tabResults.ImageIndex = 0;
			tabTokens.ImageIndex = 1;
			tabErrors.ImageIndex = 2;

			tabResults.Text = Strings.Get("tab.results");
			tabTokens.Text = Strings.Get("tab.tokens");
			tabErrors.Text = Strings.Get("tab.errors");
		}

		public string FileName
		{
			get { return fileName; }
		}

		public void SaveAs()
		{
			// The title may end in the unsaved asterisk, which is stripped before it is offered as
			// the file name.
			saveFileDialog.FileName = this.Text.Replace("*", "");
			// FilterIndex counts from 1: 1 is the RTF entry and 2 the text entry of the dialog's
			// Filter string.
			if (isRTF)
			{
				saveFileDialog.FilterIndex = 1;
			} 
			else
			{
				saveFileDialog.FilterIndex = 2;
			}

			DialogResult dr = saveFileDialog.ShowDialog();
			if (dr == DialogResult.OK) 
			{
				string newfile = saveFileDialog.FileName;
				// The chosen filter decides the format, whatever extension the user typed.
				bool rtf = (saveFileDialog.FilterIndex == 1);
				// Choosing the path already open reuses the held stream instead of opening a
				// second one on the same file.
				if (newfile == fileName)
				{
					isRTF = rtf;
					SaveFile();
				}
				else 
				{
					FileStream file = null;
					try
					{
						// OpenOrCreate keeps any old content, and Save truncates it before
						// writing.
						file = new FileStream(newfile, FileMode.OpenOrCreate);
						// Save shows its own error; the unwritten file then goes as below, without
						// a second message.
						if (!Save(file, rtf))
						{
							file.Close();
							File.Delete(newfile);
							return;
						}

						// The old stream is released only after the new file was written, so a
						// failed Save As leaves the document tied to its old file.
						if (openFile != null)
							openFile.Close();
						openFile = file;
						fileName = newfile;
					}
					catch (Exception exc)
					{
						// Any exception after the stream opened closes it, deletes the target file
						// and shows the message; fileName and openFile stay unchanged.
						if (file != null) 
						{
							string name = file.Name;
							file.Close();
							File.Delete(name);
						}
						MessageBox.Show(this, exc.Message, "Error", 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		/// <returns>false when writing failed and the error was shown</returns>
		private bool Save(FileStream fs, bool rtf)
		{
			try
			{
				// Rewinding and truncating lets one stream be rewritten on every save; without
				// SetLength, a shorter document would leave old bytes at the end of the file.
				fs.Seek(0, SeekOrigin.Begin);
				fs.SetLength(0);
				if (rtf)
				{
					expressions.SaveFile(fs, RichTextBoxStreamType.RichText);
				}
				else 
				{
					expressions.SaveFile(fs, RichTextBoxStreamType.PlainText);
				}

				fs.Flush();
				// Clearing isDirty and resetting the title drop the asterisk together, so the next
				// edit adds exactly one again.
				isDirty = false;
				isRTF = rtf;
				this.Text = fs.Name;
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		public void OpenFile(string fileName)
		{
			// Unhooked so that loading the text does not mark the document dirty.
			expressions.TextChanged -= new System.EventHandler(expressions_TextChanged);
			// Opened outside the try, so a failure here, such as a missing file, goes to the
			// caller with no stream to close.
			openFile = new FileStream(fileName, FileMode.Open);
			try
			{
				try
				{
					openFile.Seek(0, SeekOrigin.Begin);
					// RTF is tried first. An ArgumentException means the content is not RTF, so
					// the stream is rewound and loaded as plain text, and isRTF is left as it was.
					// Mono loads any text as RTF without that exception, so the header is
					// checked here.
					if (openFile.ReadByte() != '{')
						throw new ArgumentException();
					openFile.Seek(0, SeekOrigin.Begin);
					expressions.LoadFile(openFile, RichTextBoxStreamType.RichText);
					isRTF = true;
				} 
				catch (ArgumentException)
				{
					openFile.Seek(0, SeekOrigin.Begin);
					expressions.LoadFile(openFile, RichTextBoxStreamType.PlainText);
				}
			}
			catch (Exception)
			{
				// Any other load failure closes the stream and rethrows; fileName and the title
				// keep their old values.
				if (openFile != null)
					openFile.Close();
				throw;
			}

			// The title becomes the full path passed in, with no asterisk, since loading did not
			// mark the document dirty.
			this.Text = this.fileName = fileName;
			// Re-hooked only after a successful load, so edits from now on mark the document
			// dirty.
			expressions.TextChanged += new System.EventHandler(expressions_TextChanged);
		}

		public void SaveFile()
		{
			// A document never saved has no stream yet, so it goes through the dialog.
			if (fileName == null) 
				SaveAs();
			else
				Save(openFile, isRTF);
		}

		/// <summary>
		/// Verifies if the "save as" dialog must be displayed when closing child.
		/// </summary>
		/// <param name="e">cancel or not the event</param>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);

			// Yes saves first, No closes without saving, and Cancel keeps the window open, as does
			// a save that was cancelled or failed. The stream is closed only when the close goes
			// ahead.
			if (isDirty)
			{
				DialogResult dr = MessageBox.Show(this, Strings.Get("save.question"), 
					this.Text.Replace("*", ""), 
					MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				switch (dr)
				{
					case DialogResult.Yes:
						SaveFile();
						// SaveFile clears isDirty only when writing succeeds, so a cancelled
						// dialog or a failed save keeps the window open.
						e.Cancel = isDirty;
						break;
					case DialogResult.Cancel:
						e.Cancel = true;
						break;
				}
			}

			if (!e.Cancel && openFile != null)
				openFile.Close();
		}

		private void MakeDirty()
		{
			// The guard keeps exactly one asterisk however many edits follow.
			if (!isDirty)
			{
				isDirty = true;
				this.Text += "*";
			}
		}

		private void expressions_TextChanged(object sender, EventArgs e)
		{
			MakeDirty();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.expressions = new MyRichTextBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabResults = new System.Windows.Forms.TabPage();
			this.results = new System.Windows.Forms.RichTextBox();
			this.tabTokens = new System.Windows.Forms.TabPage();
			this.tokens = new System.Windows.Forms.ListView();
			this.columnName = new System.Windows.Forms.ColumnHeader();
			this.columnIndex = new System.Windows.Forms.ColumnHeader();
			this.columnLength = new System.Windows.Forms.ColumnHeader();
			this.columnValue = new System.Windows.Forms.ColumnHeader();
			this.tabErrors = new System.Windows.Forms.TabPage();
			this.errors = new System.Windows.Forms.ListView();
			this.columnErrorName = new System.Windows.Forms.ColumnHeader();
			this.columnErrorLine = new System.Windows.Forms.ColumnHeader();
			this.columnErrorColumn = new System.Windows.Forms.ColumnHeader();
			this.columnErrorIndex = new System.Windows.Forms.ColumnHeader();
			this.columnErrorLength = new System.Windows.Forms.ColumnHeader();
			this.tabControl.SuspendLayout();
			this.tabResults.SuspendLayout();
			this.tabTokens.SuspendLayout();
			this.tabErrors.SuspendLayout();
			this.SuspendLayout();
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.Filter = "Rich Text Format (*.rtf)|*.rtf|Text Files (*.txt)|*.txt";
			this.saveFileDialog.InitialDirectory = "../expressions";
			this.saveFileDialog.RestoreDirectory = true;
			// 
			// expressions
			// 
			this.expressions.Dock = System.Windows.Forms.DockStyle.Top;
			this.expressions.Location = new System.Drawing.Point(0, 0);
			this.expressions.Name = "expressions";
			this.expressions.Size = new System.Drawing.Size(424, 144);
			this.expressions.TabIndex = 0;
			this.expressions.Text = "";
			this.expressions.WordWrap = false;
			this.expressions.KeyDown += new System.Windows.Forms.KeyEventHandler(this.expressions_KeyDown);
			this.expressions.CursorPositionChanged += new System.EventHandler(this.expressions_CursorPositionChanged);
			this.expressions.InsertModeChanged += new System.EventHandler(this.expressions_InsertModeChanged);
			this.expressions.TextChanged += new System.EventHandler(this.expressions_TextChanged);
			this.expressions.SelectionChanged += new System.EventHandler(this.expressions_SelectionChanged);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 144);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(424, 3);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabResults);
			this.tabControl.Controls.Add(this.tabTokens);
			this.tabControl.Controls.Add(this.tabErrors);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 147);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(424, 235);
			this.tabControl.TabIndex = 2;
			// 
			// tabResults
			// 
			this.tabResults.Controls.Add(this.results);
			this.tabResults.Location = new System.Drawing.Point(4, 22);
			this.tabResults.Name = "tabResults";
			this.tabResults.Size = new System.Drawing.Size(416, 209);
			this.tabResults.TabIndex = 0;
			this.tabResults.Text = "tabResults";
			// 
			// results
			// 
			this.results.Dock = System.Windows.Forms.DockStyle.Fill;
			this.results.Location = new System.Drawing.Point(0, 0);
			this.results.Name = "results";
			this.results.ReadOnly = true;
			this.results.Size = new System.Drawing.Size(416, 209);
			this.results.TabIndex = 0;
			this.results.Text = "";
			this.results.WordWrap = false;
			// 
			// tabTokens
			// 
			this.tabTokens.Controls.Add(this.tokens);
			this.tabTokens.Location = new System.Drawing.Point(4, 22);
			this.tabTokens.Name = "tabTokens";
			this.tabTokens.Size = new System.Drawing.Size(416, 209);
			this.tabTokens.TabIndex = 1;
			this.tabTokens.Text = "tabTokens";
			// 
			// tokens
			// 
			this.tokens.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					 this.columnName,
																					 this.columnIndex,
																					 this.columnLength,
																					 this.columnValue});
			this.tokens.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tokens.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.tokens.Location = new System.Drawing.Point(0, 0);
			this.tokens.Name = "tokens";
			this.tokens.Size = new System.Drawing.Size(416, 209);
			this.tokens.TabIndex = 0;
			this.tokens.View = System.Windows.Forms.View.Details;
			this.tokens.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tokens_KeyDown);
			this.tokens.GotFocus += new System.EventHandler(this.tokens_GotFocus);
			this.tokens.LostFocus += new System.EventHandler(this.tokens_LostFocus);
			this.tokens.SelectedIndexChanged += new System.EventHandler(this.tokens_SelectedIndexChanged);
			// 
			// columnName
			// 
			this.columnName.Width = 150;
			// 
			// columnIndex
			// 
			this.columnIndex.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// columnLength
			// 
			this.columnLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// columnValue
			// 
			this.columnValue.Width = 365;
			// 
			// tabErrors
			// 
			this.tabErrors.Controls.Add(this.errors);
			this.tabErrors.Location = new System.Drawing.Point(4, 22);
			this.tabErrors.Name = "tabErrors";
			this.tabErrors.Size = new System.Drawing.Size(416, 209);
			this.tabErrors.TabIndex = 2;
			this.tabErrors.Text = "tabErrors";
			// 
			// errors
			// 
			this.errors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					 this.columnErrorName,
																					 this.columnErrorLine,
																					 this.columnErrorColumn,
																					 this.columnErrorIndex,
																					 this.columnErrorLength});
			this.errors.Dock = System.Windows.Forms.DockStyle.Fill;
			this.errors.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.errors.Location = new System.Drawing.Point(0, 0);
			this.errors.Name = "errors";
			this.errors.Size = new System.Drawing.Size(416, 209);
			this.errors.TabIndex = 0;
			this.errors.View = System.Windows.Forms.View.Details;
			this.errors.KeyDown += new System.Windows.Forms.KeyEventHandler(this.errors_KeyDown);
			// 
			// columnErrorName
			// 
			this.columnErrorName.Width = 395;
			// 
			// columnErrorLine
			// 
			this.columnErrorLine.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// columnErrorColumn
			// 
			this.columnErrorColumn.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// columnErrorIndex
			// 
			this.columnErrorIndex.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// columnErrorLength
			// 
			this.columnErrorLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// Child
			// 
			// The size comes from parent.Options.ChildSize, already scaled by the last document;
			// scaling again made every new document wider where the font is wider than 5x13.
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(424, 382);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.expressions);
			this.Name = "Child";
			this.Text = "Child";
			this.Resize += new System.EventHandler(this.Child_Resize);
			this.tabControl.ResumeLayout(false);
			this.tabResults.ResumeLayout(false);
			this.tabTokens.ResumeLayout(false);
			this.tabErrors.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Sends the current position text to the parent and lets it refresh its toolbar for this
		/// child.
		/// </summary>
		private void UpdateParent()
		{
			parent.UpdateStatusBarPosition(statusBarPosition);
			parent.RefreshToolbar(this);
		}

		#region I/O Properties

		public bool HeightConsistent
		{
			get { return expressions.HeightConsistent(); }
		}

		public bool FontConsistent
		{
			get { return expressions.FontConsistent(); }
		}

		public string SelectionFont
		{
			get { return expressions.SelectionFont.FontFamily.Name; }
		}

		public string SelectionHeight
		{
			get { return expressions.GetSelectionHeight().ToString(); }
		}

		public void SetSelectionHeight(int h)
		{
			// Focus goes back to the editor so typing can continue after a toolbar change.
			expressions.SetSelectionHeight(h);
			expressions.Focus();
		}

		public void SetSelectionFont(string f)
		{
			expressions.SetSelectionFont(f);
			expressions.Focus();
		}

		public void SetExpressionsFocus()
		{
			expressions.Focus();
		}

		public int GetBoldState()
		{
			return expressions.GetBoldState();
		}

		public int GetItalicState()
		{
			return expressions.GetItalicState();
		}

		public int GetUnderlineState()
		{
			return expressions.GetUnderlineState();
		}

		public Color SelectionColor
		{
			get { return expressions.SelectionColor; }
			set { expressions.SelectionColor = value; }
		}

		public Color SelectionBackColor
		{
			get { return expressions.GetSelectionBackColor(); }
			set { expressions.SetSelectionBackColor(value); }
		}
		#endregion

		#region Statusbar

		private void expressions_SelectionChanged(object sender, EventArgs e)
		{
			// With a selection the status shows start, end and length; start 4 with length 3 shows
			// end 7.
			statusBarPosition = GetSelectionLine();
			UpdateParent();
		}

		private string GetSelectionLine()
		{
			return
				Strings.Get("statusbar.start") + " " + expressions.SelectionStart
				+ ", " + Strings.Get("statusbar.end") + " " + (expressions.SelectionStart + expressions.SelectionLength)
				+ ", " + Strings.Get("statusbar.length") + " " + expressions.SelectionLength;
		}

		private void expressions_CursorPositionChanged(object sender, EventArgs e)
		{
			statusBarPosition = GetPositionLine();
			UpdateParent();
		}

		private string GetPositionLine()
		{
			// The line and column come from the editor; the index is the caret's character offset
			// into the whole text.
			return
				Strings.Get("statusbar.line") + " " + expressions.CurrentPositionLine
				+ ", " + Strings.Get("statusbar.column") + " " + expressions.CurrentPositionColumn
				+ ", " + Strings.Get("statusbar.index") + " " + expressions.SelectionStart;
		}

		public StatusBarSemaphoreEnum StatusBarSuccess
		{
			get { return statusBarSuccess; }
		}

		public string StatusBarPosition
		{
			get { return statusBarPosition; }
		}

		public string StatusBarInsert
		{
			get { return statusBarInsert; }
		}

		#endregion

		#region Results

		/// <summary>
		/// Formats one value. If r parses as a fraction, it shows the fraction and its decimal
		/// value; otherwise it shows r as a decimal. Then it adds hex, octal and binary at the
		/// parent's NumberSize.
		/// </summary>
		private string SingleResult(string r)
		{
			string result = "";

			double db;
			Pelvavio.Mathematics.Fraction fr;
			try
			{
				fr = Pelvavio.Mathematics.Fraction.Parse(r);
				db = (double) fr;
				result = result + Strings.Get("result.fraction") + " : " + fr + "\n";
				result = result + Strings.Get("result.decimal") + " : " + Real.ToString(db) + "\n\n";
			}
			catch
			{
				// A value that parses as neither a fraction nor a real sends the exception from
				// Real.Parse on to the caller.
				db = Real.Parse(r);
				result = result + Strings.Get("result.decimal") + " : " + r + "\n\n";
			}

			try
			{
				// A value that cannot be converted to decimal or to a base drops all three base
				// lines through the empty catch.
				decimal dc = (decimal) db;
				result = result + Strings.Get("result.hex") + " : " + BaseConvert.DecimalToBase(dc, 16, parent.Options.NumberSize) + "\n";
				result = result + Strings.Get("result.oct") + " : " + BaseConvert.DecimalToBase(dc, 8, parent.Options.NumberSize) + "\n";
				result = result + Strings.Get("result.bin") + " : " + BaseConvert.DecimalToBase(dc, 2, parent.Options.NumberSize) + "\n";
			}
			catch
			{
			}

			return result;
		}

		/// <summary>
		/// Evaluates the current expression and shows the results.
		/// </summary>
		/// <param name="details">true to show every step of the evaluation</param>
		private void Evaluate(bool details)
		{
			int offset;
			string result = "";
			string expression = this.GetCurrentExpression(out offset);
			// This local tokens hides the token list field, so in this method tokens means the
			// parsed token object.
			Tokens tokens = new Tokens(new Parser(expression), parent.Options.NumberSize, ToolBox.Instance.Variables);
			string normalized = tokens.Expression;
			Evaluator evaluator = new Evaluator(tokens, parent.Options.AngularMode);
			IList stack = evaluator.Result();

			if (details)
			{
				// With details on, the normalized expression heads the output unless the stack has
				// one entry that already reads the same, so that text is not printed twice.
				if (stack.Count != 1 || normalized != stack[0].ToString())
				{
					result = result + normalized + "\n";
				}

				for (int i = 0; i < stack.Count; i++)
				{
					result = result + stack[i] + "\n";
				}
			}
			else 
			{
				// Without details, only the last stack entry, the final value, is formatted.
				result = result + SingleResult(stack[stack.Count-1].ToString());
			}

			string time = DateTime.Now.ToLongTimeString();
			// The history goes through Trace, so it reaches whatever trace listeners are
			// registered; spaces are removed from the expression first.
			if (parent.Options.History)
			{
				Trace.WriteLine(time + " : " + normalized.Replace(" ", ""));
				Trace.WriteLine(time + " : " + stack[stack.Count-1].ToString());
				Trace.WriteLine("");
			}

			results.Text = result;
		}

		private void Tokenize()
		{
			int offset;
			string expression = this.GetCurrentExpression(out offset);
			Parser parser = new Parser(expression);
			foreach (ParserResult res in parser)
			{
				// Adding offset turns each position into an index into the whole editor text,
				// which SelectToken and RectangleExpression rely on. For example, a token at 3 in
				// an expression starting at 20 is listed at 23.
				tokens.Items.Add(new ListViewItem(new string[] {
					Strings.Get(res.Name), 
					(res.Position+offset).ToString(), 
					res.Length.ToString(),
					res.Value
				}));
			}
		}

		private void ClearTabs()
		{
			// The token and error lists are only ever appended to, so they must be cleared before
			// each run or old rows would pile up.
			results.Clear();
			tokens.Items.Clear();
			errors.Items.Clear();
		}

		private bool ValidateExpression()
		{
			int offset;
			string expression = this.GetCurrentExpression(out offset);
			Parser parser = new Parser(expression);
			Checker checker = new Checker(parser, parent.Options.NumberSize);
			IList result = checker.Execute();

			foreach (CheckResult cr in result)
			{
				// Line and column are worked out from the absolute index; columns 3 and 4 hold the
				// index and length that SelectError reads.
				errors.Items.Add(new ListViewItem(new string[] {
					cr.Message, 
					CursorPosition.Line(expressions, (cr.Index + offset)).ToString(), 
					CursorPosition.Column(expressions, (cr.Index + offset)).ToString(),
					(cr.Index + offset).ToString(),
					cr.Length.ToString()
				}));
			}

			// The expression is valid only when the checker reports nothing.
			if (result.Count == 0)
				return true;
			else
				return false;
		}

		#region Split expression
		public void SelectCurrentExpression()
		{
			// A blank editor leaves the selection untouched.
			if (this.expressions.Text.Trim() == String.Empty)
				return;

			string text = this.expressions.Text;
			// ExpressionSplit finds the bounds of the expression around the caret, and the whole
			// expression is then selected.
			ExpressionSplit es = new ExpressionSplit(text, this.expressions.SelectionStart);
			this.expressions.Select(es.Start, es.Length);
		}

		private string GetCurrentExpression(out int start)
		{
			// With no selection, the expression around the caret is used and start is its offset.
			// Otherwise the selection is trimmed and start moves past any leading whitespace.
			if (expressions.SelectionLength == 0)
			{
				string text = this.expressions.Text;
				ExpressionSplit es = new ExpressionSplit(text, this.expressions.SelectionStart);
				text = text.Substring(es.Start, es.Length);
				start = es.Start;
				return text;	// whole expression
			}
			else
			{
				// trim start selection
				start = expressions.SelectionStart;
				int length = expressions.SelectionLength;
				string selection = expressions.Text.Substring(start, length);

				// For a selection "  2+3 " at 10, pos is 2, start becomes 12, and "2+3" is
				// returned.
				int pos = selection.Length - selection.TrimStart().Length;
				start += pos;

				return selection.Trim();
			}
		}
		#endregion

		#region Insert token
		/// <summary>
		/// Constructs the parameters suffix for the defined function name.
		/// </summary>
		/// <param name="s">function name</param>
		/// <returns>the parameters suffix</returns>
		private string ConstructParametersSufix(string s)
		{
			// The function table holds either the parameter count as text or "variable".
			string p = ToolBox.Instance.Functions.GetValue(s);
			if (p == "variable")
				return "(...)";

			// Any other non-numeric value makes int.Parse throw.
			int param = int.Parse(p);
			if (param <= 0)
				return "()";

			string suffix = "";
			for (int i=0; i<param; i++)
				suffix += "?, ";

			// Removes the trailing ", ", so 3 parameters give "( ?, ?, ? )".
			suffix = suffix.Substring(0, suffix.Length-2);
			return "( " + suffix + " )";
		}

		/// <summary>
		/// Inserts a token name from tree to expressions window.
		/// </summary>
		/// <param name="node">Reference to treenode that contains the item.</param>
		/// <param name="tree">Tree name (functions | variables | constants).</param>
		public void InsertToken(TreeNode node, Subtree tree)
		{
			string parameters = "";
			string item = node.Text;

			if (tree == Subtree.Function)
				parameters = ConstructParametersSufix(item);
			// Going through the clipboard and Paste inserts at the caret, replacing the selection,
			// and overwrites whatever the clipboard held.
			Clipboard.SetDataObject(item + parameters);
			expressions.Paste();
		}
		#endregion

		#endregion

		#region Calculations
		/// <summary>
		/// Interacts with form to exectue the evaluation of the expression parse 
		/// tree, validates expression before evaluation.
		/// </summary>
		/// <param name="details">true to show every step of the evaluation</param>
		public void Calculate(bool details)
		{
			// A blank editor returns before the tabs are cleared, so earlier output stays.
			if (expressions.Text.Trim() == String.Empty)
				return;

			ClearTabs();

			bool valid = ValidateExpression();

			if (valid)
			{
				statusBarSuccess = StatusBarSemaphoreEnum.Green;
				// Tokens are listed in both branches, even when the expression has errors.
				Tokenize();
				Evaluate(details);
				tabControl.SelectedTab = tabResults;
				expressions.Focus();
			} 
			else 
			{
				statusBarSuccess = StatusBarSemaphoreEnum.Red;
				Tokenize();
				tabControl.SelectedTab = tabErrors;
				// There is at least one error row here, because ValidateExpression returns false
				// only when it added rows.
				this.errors.Items[0].Selected = true;
				errors.Focus();
			}

			parent.UpdateStatusSuccess(statusBarSuccess);

			DialogResult choice = DialogResult.No;

			if (parent.Options.LicenseKey != "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX")
			{
				choice = MessageBox.Show(Strings.Get("about.label3") + "\n\n" + Strings.Get("about.buy"), 
					Strings.Get("about.info"),
					MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			}

			if (choice == DialogResult.Yes)
			{
				Process.Start("https://www.regnow.com/softsell/nph-softsell.cgi?item=00000-0");
			}
		}

		private void expressions_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Ctrl+Enter runs the calculation with every step shown.
			if (e.Control && e.KeyCode == Keys.Enter) 
			{
				Calculate(true);
				e.Handled = true;
			}
		}

		private void expressions_InsertModeChanged(object sender, System.EventArgs e)
		{
			// Keeps the status text in step with the editor's insert or overwrite mode and pushes
			// it straight to the parent.
			if (expressions.InsertMode)
				statusBarInsert = Strings.Get("statusbar.ins");
			else 
				statusBarInsert = Strings.Get("statusbar.ovr");
			parent.UpdateStatusBarInsert(statusBarInsert);
		}
		#endregion

		#region Colors & fonts
		public void ExpressionsBackColor(Color c)
		{
			expressions.BackColor = c;
		}

		public void ResultsBackColor(Color c)
		{
			results.BackColor = c;
		}

		public void ExpressionsFont(Font f)
		{
			expressions.Font = f;
		}

		public void ResultsFont(Font f)
		{
			results.Font = f;
		}

		public void SetWindowSize(Size s)
		{
			this.Size = s;
		}

		public int ExpressionsHeight
		{
			get { return expressions.Height; }
			// Setting the height fires expressions_Resize once the constructor has hooked it,
			// which copies the value into Options.
			set { expressions.Height = value; } 
		}
		#endregion

		#region Tokens & errors

		#region Selection & Results colorization
		private void tokens_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Columns 1 and 2 of the token list hold the absolute index and length.
			RectangleExpression(tokens, 1, 2);
		}

		private void tokens_GotFocus(object sender, EventArgs e)
		{
			RectangleExpression(tokens, 1, 2);
		}

		private void tokens_LostFocus(object sender, EventArgs e)
		{
			// Refreshing the editor erases the outline once the list loses focus.
			expressions.Refresh();
		}

		/// <summary>
		/// indexColumn and lengthColumn are the list columns that hold the character index and
		/// length. The outline is drawn straight onto the control and is cleared by the next
		/// Refresh.
		/// </summary>
		private void RectangleExpression(ListView lv, int indexColumn, int lengthColumn)
		{
			ListView.SelectedIndexCollection sic = lv.SelectedIndices;
			if (sic.Count == 0)
				return;
			// The refresh wipes the previous outline before the new one is drawn.
			expressions.Refresh();

			ListViewItem lvi = lv.Items[sic[0]];
			ListViewItem.ListViewSubItemCollection svc = lvi.SubItems;
			int start = int.Parse(svc[indexColumn].Text);
			int length = int.Parse(svc[lengthColumn].Text);

			Point start1 = this.expressions.GetPositionFromCharIndex(start);
			Point end1 = this.expressions.GetPositionFromCharIndex(start + length);
			// This is the index after the next newline, or 0 when there is none, because IndexOf
			// gives -1.
			int eol = expressions.Text.IndexOf("\n", start) + 1;
			Point start2 = this.expressions.GetPositionFromCharIndex(eol);
			// The box height is the vertical gap to the next line's start; if the line is 16
			// pixels tall, delta is 16.
			int delta = start2.Y - start1.Y;
			// With no following newline, or a gap that is not positive, the font height is used
			// instead.
			if (eol == 0 || delta <= 0)
				delta = this.expressions.Font.Height;
			Graphics g = this.expressions.CreateGraphics();

			SolidBrush myBrush = new SolidBrush(Color.Red);
			Pen myPen = new Pen(myBrush);
			myPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;

			g.DrawRectangle(myPen, start1.X, start1.Y, end1.X-start1.X, delta);
			// The pen, brush and graphics are disposed at once, since each is created anew on
			// every call.
			myPen.Dispose();
			myBrush.Dispose();
			g.Dispose();
		}
		#endregion

		#region Select Error
		private void errors_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter jumps to the error in the text, and Escape returns focus to the editor.
			if (e.KeyCode == Keys.Enter) 
			{
				SelectError();
			}
			else if (e.KeyCode == Keys.Escape) 
			{
				expressions.Focus();
			}
		}

		private void SelectError()
		{
			ListView.SelectedIndexCollection sic = this.errors.SelectedIndices;
			if (sic.Count == 0)
				return;

			ListViewItem lvi = this.errors.Items[sic[0]];
			ListViewItem.ListViewSubItemCollection svc = lvi.SubItems;
			// Error columns 3 and 4 hold the absolute index and length that ValidateExpression
			// wrote.
			int index = int.Parse(svc[3].Text);
			int length = int.Parse(svc[4].Text);

			expressions.Select(index, length);
			expressions.Focus();
		}
		#endregion

		#region Select token
		private void tokens_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter jumps to the token in the text, and Escape returns focus to the editor, as in
			// the error list.
			if (e.KeyCode == Keys.Enter) 
			{
				SelectToken();
			}
			else if (e.KeyCode == Keys.Escape) 
			{
				expressions.Focus();
			}
		}

		private void SelectToken()
		{
			ListView.SelectedIndexCollection sic = this.tokens.SelectedIndices;
			if (sic.Count == 0)
				return;

			ListViewItem lvi = this.tokens.Items[sic[0]];
			ListViewItem.ListViewSubItemCollection svc = lvi.SubItems;
			// Token columns 1 and 2 hold the absolute index and length that Tokenize wrote.
			int index = int.Parse(svc[1].Text);
			int length = int.Parse(svc[2].Text);

			expressions.Select(index, length);
			expressions.Focus();
		}
		#endregion
		#endregion

		#region Set selection styles
		public void SetSelectionBoldOn()
		{
			expressions.SetSelectionBoldOn();
		}

		public void SetSelectionBoldOff()
		{
			expressions.SetSelectionBoldOff();
		}

		public void SetSelectionItalicOn()
		{
			expressions.SetSelectionItalicOn();
		}

		public void SetSelectionItalicOff()
		{
			expressions.SetSelectionItalicOff();
		}

		public void SetSelectionUnderlineOn()
		{
			expressions.SetSelectionUnderlineOn();
		}

		public void SetSelectionUnderlineOff()
		{
			expressions.SetSelectionUnderlineOff();
		}
		#endregion

		private void Child_Resize(object sender, System.EventArgs e)
		{
			// Only a normal-state size is stored, so maximizing or minimizing does not change the
			// size later children open with.
			if (this.WindowState == FormWindowState.Normal)
			{
				parent.Options.ChildSize = this.Size;
			}
		}

		private void expressions_Resize(object sender, System.EventArgs e)
		{
			// Each change of the editor height is stored for later children.
			parent.Options.ExpressionsHeight = this.expressions.Height;
		}
	}
}
