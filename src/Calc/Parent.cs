/*
 * Main window of a calculator editor that hosts expression documents as MDI children and sends
 * toolbar, menu and font-box commands to whichever child is active. Beside the documents sits a
 * tree of functions, variables and operators built from ToolBox.Instance. Renaming, moving,
 * adding, changing or deleting tree items updates that tree, the in-memory ToolBox collections and
 * the XML stores through XmlItem and XmlFolder; GetSubtree picks the store from the item's
 * top-level folder. Options is null until Parent_Load loads it, and several handlers then write
 * the current window, builder and child geometry back into it. Main allows one instance per
 * session, sets up daily trace logging and runs the form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Drawing.Text;

namespace Calc
{
	public class Parent : System.Windows.Forms.Form
	{
		/// <summary>
		/// Besides the title and tray text, this name forms the mutex name in Main, so changing it
		/// changes which running copy counts as the same instance.
		/// </summary>
		public const string ProgramName = "GarriZo 1.0";
		public const string ProgramHomepage = "http://www.example-calculator.example";
		public const string BuyProgram = "https://www.regnow.com/softsell/nph-softsell.cgi?item=ITEM_ID";
		public const string ProgramMail = "info@example-calculator.example";
		public const string BugReportMail = "bug@example-calculator.example";
		public const string LicenseKey = "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";

		/// <summary>
		/// Set up in InitializeComponent: FilterIndex is one-based, so 3 preselects the all-files
		/// filter, and InitialDirectory is relative to the working directory.
		/// </summary>
		private System.Windows.Forms.OpenFileDialog openFileDialog;

		/// <summary>
		/// Holds null until Parent_Load loads it; LocationChanged, Resize, builder Resize and
		/// MdiChildActivate keep overwriting parts of it, and it reaches disk only through
		/// menuSaveOptions_Click.
		/// </summary>
		public  UserOptions    Options;
		/// <summary>
		/// Post-incremented by CreateNewChild, so the first new document gets suffix 1 and the next
		/// 2; it is never reset, even after documents close.
		/// </summary>
		private int            untitledNumber = 1; // Helps to name new documents 

		// External controls: status bar, icon tray, menus, tray menu
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.ContextMenu trayMenu;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private System.Windows.Forms.StatusBarPanel statusBarPanel3;
		/// <summary>
		/// Its single root holds three subtrees whose indexes 0, 1 and 2 GetSubtree maps to
		/// functions, variables and operators, so their order must not change.
		/// </summary>
		private CoolTreeView builder;
		private System.Windows.Forms.ToolBarButton newToolBarButton;
		private System.Windows.Forms.ToolBarButton openToolBarButton;
		private System.Windows.Forms.ToolBarButton saveToolBarButton;
		private CoolBar toolBar;
		private System.Windows.Forms.ToolBarButton saveAllToolBarButton;
		private System.Windows.Forms.ToolBarButton cutToolBarButton;
		private System.Windows.Forms.ToolBarButton copyToolBarButton;
		private System.Windows.Forms.ToolBarButton pasteToolBarButton;
		private System.Windows.Forms.ToolBarButton undoToolBarButton;
		private System.Windows.Forms.ToolBarButton redoToolBarButton;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ToolBarButton explainToolBarButton;
		private System.Windows.Forms.ToolBarButton separator1;
		private System.Windows.Forms.ToolBarButton separator2;
		private System.Windows.Forms.ToolBarButton evaluateToolBarButton;
		private System.Windows.Forms.ToolTip BuilderToolTip;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.ToolBarButton separator3;
		private System.Windows.Forms.ToolBarButton boldToolBarButton;
		private System.Windows.Forms.ToolBarButton italicToolBarButton;
		private System.Windows.Forms.ToolBarButton underlineToolBarButton;
		private System.Windows.Forms.ToolBarButton separator4;
		private System.Windows.Forms.ToolBarButton foregroundToolBarButton;
		private System.Windows.Forms.ToolBarButton backgroundToolBarButton;
		private System.Windows.Forms.ToolBarButton separator5;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ComboBox fontName;
		private System.Windows.Forms.ComboBox fontSize;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Order matters: InitializeComponent creates every control and sets IsMdiContainer, which
		/// adds the MdiClient that InitializeChildEvents looks for, and the status bar must exist
		/// before its first panel is sized.
		/// </summary>
		public Parent()
		{
			// Initialize environment
			InitializeComponent();
			InitializeToolbar();
			FillFontNameComboBox();
			InitializeBuilderTree();
			InitializeTrayMenu();
			InitializeChildEvents();
			ResizeStatusBarSemaphore();
			Menu = Menus.GetPrimaryMenu(this);
			Text = ProgramName;
			toolBar.Paint += new PaintEventHandler(toolBar_Paint);
			notifyIcon.Icon = new Icon(Paths.Calc);
			notifyIcon.Text = ProgramName;
			Icon = new Icon(Paths.Calc);
		}

		/// <summary>
		/// Runs after Options is loaded; the size is cast to int before display, so a 10.5-point
		/// font shows as "10".
		/// </summary>
		private void SetDefaultFont()
		{
			fontName.Text = Options.ExpressionsFont.Name;
			fontSize.Text = ((int)Options.ExpressionsFont.Size).ToString();
		}

		/// <summary>
		/// Only families that offer all four styles are listed, so the bold, italic and underline
		/// toggles always have a face to use. FontExists checks names against this list, so
		/// ChangeName rejects any family left out here.
		/// </summary>
		private void FillFontNameComboBox()
		{
			// Iterates over all installed families, and add the ones that support regular, italics, bold and underline styles
			InstalledFontCollection collection = new InstalledFontCollection();
			foreach (FontFamily family in collection.Families)
			{
				if (family.IsStyleAvailable(FontStyle.Regular) && 
					family.IsStyleAvailable(FontStyle.Bold) && 
					family.IsStyleAvailable(FontStyle.Italic) && 
					family.IsStyleAvailable(FontStyle.Underline))
				{
					fontName.Items.Add(family.Name);
				}
			}
		}

		/// <summary>
		/// The colour bars are drawn straight onto the toolbar surface and any repaint wipes them,
		/// so they are redrawn after every toolbar paint.
		/// </summary>
		private void toolBar_Paint(object sender, PaintEventArgs e)
		{
			RefreshColorButtons();
		}

		/// <summary>
		/// An empty name or size box means the selection mixes fonts or heights, so the toolbar
		/// shows no single value.
		/// </summary>
		private void RefreshFont()
		{
			Child child = (Child)ActiveMdiChild;
			// A document loading its file before it is shown, with no other open, is not
			// active yet.
			if (child == null)
			{
				return;
			}

			bool heightConsistent = child.HeightConsistent;
			bool fontConsistent = child.FontConsistent;

			if (fontConsistent)
			{
				fontName.Text = child.SelectionFont;
			}
			else
			{
				fontName.Text = "";
			}

			if (heightConsistent)
			{
				fontSize.Text = child.SelectionHeight;
			}
			else
			{
				fontSize.Text = "";
			}
		}

		/// <summary>
		/// Draws a 3-pixel bar under the foreground and background buttons at fixed pixel spots (x
		/// 356 and 380, y 16, 15 wide). Adding, removing or resizing buttons to their left shifts
		/// those buttons, so these numbers must change with them. A colour equal to Color.Empty
		/// draws no bar.
		/// </summary>
		private void RefreshColorButtons()
		{
			Child child = (Child)ActiveMdiChild;
			if (child == null)
			{
				return;
			}
			// Drawing from CreateGraphics persists nothing, which is why toolBar_Paint has to call
			// this again after each repaint.
			Graphics graphics = toolBar.CreateGraphics();
			Pen pen;
			Color foreColor = child.SelectionColor;
			Color backColor = child.SelectionBackColor;

			if (foreColor != Color.Empty)
			{
				pen = new Pen(foreColor, 3);
				graphics.DrawRectangle(pen, 356, 16, 15, 1);			
				pen.Dispose();
			}
			if (backColor != Color.Empty)
			{
				pen = new Pen(backColor, 3);
				graphics.DrawRectangle(pen, 380, 16, 15, 1);
				pen.Dispose();
			}
			graphics.Dispose();
		}

		/// <summary>
		/// Sizes the first panel to the wider of the two localised semaphore labels, rounded to
		/// nearest, plus 4 pixels. Example: widths 27.3 and 31.6 give 31.6 + 0.5 = 32.1, truncated
		/// to 32, so the panel becomes 36 wide.
		/// </summary>
		private void ResizeStatusBarSemaphore()
		{
			Font font = new Font("Microsoft Sans Serif", 8);

			System.Drawing.Graphics graphics = statusBar1.CreateGraphics();
			float greenWidth = graphics.MeasureString(Strings.Get("statusbar.semaphore.green"), font).Width;
			float redWidth = graphics.MeasureString(Strings.Get("statusbar.semaphore.red"), font).Width;
			font.Dispose();
			graphics.Dispose();

			int greenRedWidth = (int)(Math.Max(greenWidth, redWidth) + 0.5);

			statusBarPanel1.MinWidth = greenRedWidth + 4;
			statusBarPanel1.Width = greenRedWidth + 4;
		}

		/// <summary>
		/// Adding functions, variables and operators in this order gives them indexes 0, 1 and 2,
		/// which GetSubtree and its callers rely on.
		/// </summary>
		private void InitializeBuilderTree()
		{
			// Get node subtrees
			TreeNode functions = ToolBox.Instance.FunctionsSubtree; 
			TreeNode variables = ToolBox.Instance.VariablesSubtree; 			    
			TreeNode operators = ToolBox.Instance.OperatorsSubtree;       
			
			// Fill tree with information from the global tool box
			builder.Nodes.Add( Strings.Get("builder.root") );            
			builder.Nodes[0].Expand();
			builder.Nodes[0].Nodes.Add( functions );				
			builder.Nodes[0].Nodes[0].Expand();
			builder.Nodes[0].Nodes.Add( variables );						
			builder.Nodes[0].Nodes[1].Expand();
			builder.Nodes[0].Nodes.Add( operators );				
			builder.Nodes[0].Nodes[2].Expand();
			
			builder.ImageList = BuilderImages.List;
			// InsertToken treats a node showing the Root image as having nothing to insert, so
			// this index marks the top node.
			builder.Nodes[0].ImageIndex = (int)ImageListIcons.Root;
			builder.Nodes[0].SelectedImageIndex = (int)ImageListIcons.Root;
		}

		private void InitializeTrayMenu()
		{
			// Explicit positions keep the show, hide and exit items in that order in the tray
			// menu.
			trayMenu.MenuItems.Add( 0, new MenuItem( Strings.Get("tray.show"), new System.EventHandler(Show_Click) ) );
			trayMenu.MenuItems.Add( 1, new MenuItem( Strings.Get("tray.hide"), new System.EventHandler(Hide_Click) ) );
			trayMenu.MenuItems.Add( 2, new MenuItem( Strings.Get("tray.exit"), new System.EventHandler(Exit_Click) ) );
		}


		/// <summary>
		/// The MdiClient raises ControlAdded and ControlRemoved as child forms join or leave it, so
		/// UpdateMenu can switch between the empty and document layouts. Only the first MdiClient
		/// found is hooked.
		/// </summary>
		private void InitializeChildEvents()
		{
			foreach(Control c in this.Controls)
			{
				if( c.GetType() == typeof(MdiClient))
				{
					c.ControlAdded += new ControlEventHandler(Parent_ControlAdded);
					c.ControlRemoved += new ControlEventHandler(Parent_ControlRemoved);
					break;
				}
			}
		}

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

		/// <summary>
		/// WM_HOTKEY arrives for the hotkey SetHotkey registers on this window's handle; it brings
		/// the window back from the tray and un-minimizes it. Every message, this one included,
		/// still reaches the base handler.
		/// </summary>
		protected override void WndProc( ref System.Windows.Forms.Message m ) 
		{
			const int WM_HOTKEY = 0x0312;
			switch( m.Msg ) 
			{
				case WM_HOTKEY:
					Show();
					if( this.WindowState == FormWindowState.Minimized )
					{
						WindowState = FormWindowState.Normal;
					}
					break;
			}
			base.WndProc( ref m );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.trayMenu = new System.Windows.Forms.ContextMenu();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
			this.toolBar = new Calc.CoolBar();
			this.newToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.openToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.saveToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.saveAllToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.separator1 = new System.Windows.Forms.ToolBarButton();
			this.cutToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.copyToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.pasteToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.undoToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.redoToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.separator2 = new System.Windows.Forms.ToolBarButton();
			this.evaluateToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.explainToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.separator3 = new System.Windows.Forms.ToolBarButton();
			this.boldToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.italicToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.underlineToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.separator4 = new System.Windows.Forms.ToolBarButton();
			this.foregroundToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.backgroundToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.separator5 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.builder = new Calc.CoolTreeView();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.BuilderToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.fontName = new System.Windows.Forms.ComboBox();
			this.fontSize = new System.Windows.Forms.ComboBox();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
			this.SuspendLayout();
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "Rich Text Format (*.rtf)|*.rtf|Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
			this.openFileDialog.FilterIndex = 3;
			this.openFileDialog.InitialDirectory = "../expressions";
			this.openFileDialog.RestoreDirectory = true;
			this.openFileDialog.Title = "Open";
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenu = this.trayMenu;
			this.notifyIcon.Text = "";
			this.notifyIcon.Visible = true;
			this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 470);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						   this.statusBarPanel1,
																						   this.statusBarPanel2,
																						   this.statusBarPanel3});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(672, 22);
			this.statusBar1.TabIndex = 4;
			this.statusBar1.Text = "statusBar1";
			this.statusBar1.DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.statusBar1_DrawItem);
			// 
			// statusBarPanel1
			// 
			this.statusBarPanel1.MinWidth = 30;
			this.statusBarPanel1.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.statusBarPanel1.Width = 30;
			// 
			// statusBarPanel2
			// 
			this.statusBarPanel2.MinWidth = 250;
			this.statusBarPanel2.Width = 250;
			// 
			// statusBarPanel3
			// 
			this.statusBarPanel3.MinWidth = 35;
			this.statusBarPanel3.Width = 35;
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.newToolBarButton,
																					   this.openToolBarButton,
																					   this.saveToolBarButton,
																					   this.saveAllToolBarButton,
																					   this.separator1,
																					   this.cutToolBarButton,
																					   this.copyToolBarButton,
																					   this.pasteToolBarButton,
																					   this.undoToolBarButton,
																					   this.redoToolBarButton,
																					   this.separator2,
																					   this.evaluateToolBarButton,
																					   this.explainToolBarButton,
																					   this.separator3,
																					   this.boldToolBarButton,
																					   this.italicToolBarButton,
																					   this.underlineToolBarButton,
																					   this.separator4,
																					   this.foregroundToolBarButton,
																					   this.backgroundToolBarButton,
																					   this.separator5,
																					   this.toolBarButton2});
			this.toolBar.DropDownArrows = true;
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(672, 28);
			this.toolBar.TabIndex = 8;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// separator1
			// 
			this.separator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// separator2
			// 
			this.separator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// separator3
			// 
			this.separator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// boldToolBarButton
			// 
			this.boldToolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			// 
			// italicToolBarButton
			// 
			this.italicToolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			// 
			// underlineToolBarButton
			// 
			this.underlineToolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			// 
			// separator4
			// 
			this.separator4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// separator5
			// 
			this.separator5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Enabled = false;
			// 
			// builder
			// 
			this.builder.AllowDrop = true;
			this.builder.Dock = System.Windows.Forms.DockStyle.Left;
			this.builder.ImageIndex = -1;
			this.builder.Location = new System.Drawing.Point(0, 28);
			this.builder.Name = "builder";
			this.builder.SelectedImageIndex = -1;
			this.builder.Size = new System.Drawing.Size(197, 442);
			this.builder.TabIndex = 15;
			this.builder.KeyDown += new System.Windows.Forms.KeyEventHandler(this.builder_KeyDown);
			this.builder.MouseDown += new System.Windows.Forms.MouseEventHandler(this.builder_MouseDown);
			this.builder.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.builder_AfterExpand);
			this.builder.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.builder_AfterCollapse);
			this.builder.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.builder_KeyPress);
			this.builder.DragOver += new System.Windows.Forms.DragEventHandler(this.builder_DragOver);
			this.builder.DragDrop += new System.Windows.Forms.DragEventHandler(this.builder_DragDrop);
			this.builder.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.builder_AfterLabelEdit);
			this.builder.DoubleClick += new System.EventHandler(this.builder_DoubleClick);
			this.builder.MouseUp += new System.Windows.Forms.MouseEventHandler(this.builder_MouseUp);
			this.builder.MouseMove += new System.Windows.Forms.MouseEventHandler(this.builder_MouseMove);
			this.builder.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.builder_ItemDrag);
			this.builder.KeyUp += new System.Windows.Forms.KeyEventHandler(this.builder_KeyUp);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(197, 28);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 442);
			this.splitter1.TabIndex = 11;
			this.splitter1.TabStop = false;
			// 
			// fontName
			// 
			this.fontName.Location = new System.Drawing.Point(408, 4);
			this.fontName.Name = "fontName";
			this.fontName.Size = new System.Drawing.Size(184, 21);
			this.fontName.TabIndex = 13;
			this.fontName.TabStop = false;
			this.fontName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.fontName_KeyPress);
			this.fontName.SelectedValueChanged += new System.EventHandler(this.fontName_SelectedValueChanged);
			// 
			// fontSize
			// 
			this.fontSize.Items.AddRange(new object[] {
														  "8",
														  "9",
														  "10",
														  "11",
														  "12",
														  "14",
														  "16",
														  "18",
														  "20",
														  "22",
														  "24",
														  "26",
														  "28",
														  "36",
														  "48",
														  "72"});
			this.fontSize.Location = new System.Drawing.Point(598, 4);
			this.fontSize.Name = "fontSize";
			this.fontSize.Size = new System.Drawing.Size(56, 21);
			this.fontSize.TabIndex = 14;
			this.fontSize.TabStop = false;
			this.fontSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.fontSize_KeyPress);
			this.fontSize.SelectedValueChanged += new System.EventHandler(this.fontSize_SelectedValueChanged);
			// 
			// Parent
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(672, 492);
			this.Controls.Add(this.fontSize);
			this.Controls.Add(this.fontName);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.builder);
			this.Controls.Add(this.toolBar);
			this.Controls.Add(this.statusBar1);
			this.IsMdiContainer = true;
			this.Name = "Parent";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.MdiChildActivate += new System.EventHandler(this.Parent_MdiChildActivate);
			this.Load += new System.EventHandler(this.Parent_Load);
			this.LocationChanged += new System.EventHandler(this.Parent_LocationChanged);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Windows Forms controls need a single-threaded apartment, which this attribute gives the
		/// UI thread.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// The mutex is created already owned. If another process in the same session holds the
			// name, createdNew comes back false and this copy quits with no message.
			bool createdNew = false;
			string mutexName = "Local\\" + ProgramName;
			Mutex m = new Mutex(true, mutexName, out createdNew);
			if (!createdNew)
			{
				return;
			}

			// A single argument sets the interface language; any other argument count leaves the
			// default.
			if(args.Length == 1)
			{
				Language.DefaultLanguage = args[0];
			}
			Application.EnableVisualStyles();
			Application.DoEvents();

			// Initialize log handling
			String currentDate = DateTime.Now.ToString("yyyy-MM-dd");
			String fileName = "../history/log " + currentDate + ".txt";
			Trace.Listeners.Add(new TextWriterTraceListener(fileName));
			Trace.AutoFlush = true;

			// Handle unexcpected exceptions
			CustomExceptionHandler customExceptionHandler = new CustomExceptionHandler();
			// ThreadException catches exceptions left unhandled on the UI thread while Run is
			// active.
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(customExceptionHandler.OnThreadException);
			
			// Start application
			Application.Run(new Parent());
			// Keeps the mutex reachable until Run returns, so the instance name stays held for the
			// whole session and is not lost to garbage collection.
			GC.KeepAlive(m);
		}

		/// <summary>
		/// Compares full paths as exact, case-sensitive strings, so one file reached through
		/// differently written paths counts as two.
		/// </summary>
		private bool ChildAlreadyOpen(String fileName)
		{
			Child child;
			foreach( Form  c in this.MdiChildren )
			{
				child = (Child) c;
				if( child.FileName == fileName )
				{
					return true;
				}
			}
			return false;
		}

		private void ChildActivate(String fileName)
		{
			Child child;
			foreach( Form  c in this.MdiChildren )
			{
				child = (Child) c;
				if( child.FileName == fileName )
				{
					child.Activate();
					return;
				}
			}
		}

		/// <summary>
		/// Requires an active child; with none, Close is called on null.
		/// </summary>
		private void CloseActiveChild()
		{
			Form  mdiChild = this.ActiveMdiChild;
			mdiChild.Close();
		}

		/// <summary>
		/// Finds a public parameterless RichTextBox method by name and calls it on the focused box;
		/// for example "Cut" calls RichTextBox.Cut(). Nothing happens when no child is active or
		/// focus is not on a rich text box. The name must match such a method, since GetMethod
		/// returns null otherwise.
		/// </summary>
		private  void ExecuteEditCommand(String s)
		{	
			Child mdiChild = (Child)this.ActiveMdiChild;
			if( mdiChild != null && mdiChild.ActiveControl is RichTextBox )
			{
				RichTextBox tb = (RichTextBox)mdiChild.ActiveControl;
				Type t = typeof(System.Windows.Forms.RichTextBox);
				System.Reflection.MethodInfo mi = t.GetMethod( s, new Type[]{} );
				mi.Invoke(tb, null);
			}
		}

		/// <summary>
		/// Also re-registers the hotkey and pushes colours, results font, window size and
		/// expressions height into every open child, not only the active one.
		/// </summary>
		private void ApplyUserOptions()
		{
			// Read first: resizing writes the current builder width and expressions height.
			int builderWidth = Options.BuilderWidth;
			int expressionsHeight = Options.ExpressionsHeight;
			StartPosition = FormStartPosition.Manual;
			Location = Options.Location;
			Size = Options.Size;
			builder.Width = builderWidth;
			SetHotkey();

			Child child;
			foreach( Form  c in this.MdiChildren )
			{
				child = (Child) c;
				child.ExpressionsBackColor( Options.ExpressionsBackColor );
				child.ResultsBackColor( Options.ResultsBackColor );
				child.ResultsFont( Options.ResultsFont );
				child.SetWindowSize( Options.ChildSize );
				child.ExpressionsHeight = expressionsHeight;
			}
		}

		/// <summary>
		/// With no documents left, the secondary menu replaces the primary one and all editing
		/// controls and status texts are hidden or cleared; any open document brings them back.
		/// </summary>
		private void UpdateMenu()
		{
			const string NO_STATUS = "";
			if(MdiChildren.Length == 0)
			{
				Menu = Menus.GetSecondaryMenu(this);
				toolBar.Visible = false;
				builder.Visible = false;
				splitter1.Visible = false;
				fontName.Visible = false;
				fontSize.Visible = false;
				statusBar1.Refresh();
				statusBarPanel2.Text = NO_STATUS;
				statusBarPanel3.Text = NO_STATUS;
			}
			else
			{
				Menu = Menus.GetPrimaryMenu(this);
				toolBar.Visible = true;
				builder.Visible = true;
				splitter1.Visible = true;
				fontName.Visible = true;
				fontSize.Visible = true;
			}
		}

		private void Parent_ControlAdded(object sender, ControlEventArgs e)
		{
			UpdateMenu();
		}

		private void Parent_ControlRemoved(object sender, ControlEventArgs e)
		{
			UpdateMenu();
		}

		/// <summary>
		/// Restores the window hidden by Parent_Resize on minimize; setting Normal also clears a
		/// maximized state.
		/// </summary>
		private void notifyIcon_DoubleClick(object sender, System.EventArgs e)
		{	
			Show();
			WindowState = FormWindowState.Normal;
		}

		// Note. Resize event is raised before Activated event
		// Given that we need access to the main window position during the activation of a child window
		// We need to wait for the main window to be activated rather than capturing the resize event.
		private void Parent_Resize(object sender, System.EventArgs e)
		{
			if( FormWindowState.Minimized == this.WindowState) 
			{
				Hide();
			} 
			else 
			{
				Options.Size = Size;
			}
		}

		// Event handlers for tray menu
		protected void Exit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		protected void Hide_Click(object sender, System.EventArgs e)
		{
			Hide();
		}

		protected void Show_Click(object sender, System.EventArgs e)
		{
			Show();
			WindowState = FormWindowState.Normal;
		}

		/// <summary>
		/// On activation the status bar copies the child's state, Options records that child's size
		/// and expressions height for ApplyUserOptions, and the toolbar toggles and font boxes are
		/// synced. When the last child closes, ActiveMdiChild is null and nothing happens.
		/// </summary>
		private void Parent_MdiChildActivate(object sender, System.EventArgs e)
		{
			Child c = (Child) this.ActiveMdiChild;
			if(c != null)
			{
				UpdateStatusSuccess(c.StatusBarSuccess);
				UpdateStatusBarPosition(c.StatusBarPosition);
				UpdateStatusBarInsert(c.StatusBarInsert);
				Options.ChildSize = c.Size;
				Options.ExpressionsHeight = c.ExpressionsHeight;
				RefreshToolbar(c);
			}
		}

		/// <summary>
		/// Any value other than Green draws the error semaphore, using the first panel's current
		/// width.
		/// </summary>
		public void UpdateStatusSuccess(StatusBarSemaphoreEnum status)
		{
			if( status == StatusBarSemaphoreEnum.Green ) 
			{
				StatusBarSemaphore.StatusBarOk( this.statusBar1, statusBarPanel1.Width );
			}
			else 
			{
				StatusBarSemaphore.StatusBarError( this.statusBar1, statusBarPanel1.Width );
			}
		}

		public void UpdateStatusBarPosition(string text)
		{
			this.statusBarPanel2.Text = text;
		}

		public void UpdateStatusBarInsert(string text)
		{
			this.statusBarPanel3.Text = text;
		}



		/// <summary>
		/// The first panel is owner-drawn, so each redraw request repaints the semaphore from the
		/// active child's state; with no child it stays blank.
		/// </summary>
		private void statusBar1_DrawItem(object sender, System.Windows.Forms.StatusBarDrawItemEventArgs sbdevent)
		{
			Child c = (Child) this.ActiveMdiChild;
			if(c != null)
			{
				UpdateStatusSuccess(c.StatusBarSuccess);
			}
		}

		/// <summary>
		/// Options.Key goes through its string name to Keys, so its ToString must be a valid Keys
		/// member name. Reading Handle creates the window handle if needed, and the hotkey is tied
		/// to that handle.
		/// </summary>
		private void SetHotkey()
		{
			System.Windows.Forms.Keys hotkey = (System.Windows.Forms.Keys) Enum.Parse( typeof(System.Windows.Forms.Keys), Options.Key.ToString() );
			HotkeyWin32API.SetHotKey( this.Handle, hotkey, Options.Ctrl, Options.Shift, Options.Alt, Options.Windows );
		}

		/// <summary>
		/// Options loads first because CreateNewChild reads Options.Maximized and ApplyUserOptions
		/// reads the rest. The tree is fully collapsed, then only the root and its three subtrees
		/// are reopened.
		/// </summary>
		private void Parent_Load(object sender, System.EventArgs e)
		{
			Options = (UserOptions) OptionsUtil.Load( Paths.Options, typeof( UserOptions ) );
			CreateNewChild();
			SetHotkey();
			builder.ExpandAll();
			builder.CollapseAll();
			builder.Nodes[0].Expand();
			builder.Nodes[0].Nodes[0].Expand();
			builder.Nodes[0].Nodes[1].Expand();
			builder.Nodes[0].Nodes[2].Expand();
			ApplyUserOptions();
			SetDefaultFont();
			// Resize handlers are attached only after the saved size and builder width are
			// applied, so that restore does not write straight back into Options.
			Resize += new System.EventHandler(Parent_Resize);
			builder.Resize += new System.EventHandler(this.builder_Resize);
		}

		/// <summary>
		/// Images are added in the same order as the ImageIndex values below (0 to 15); separators
		/// and the disabled last button take no image, so inserting an image shifts every later
		/// index.
		/// </summary>
		private void InitializeToolbar()
		{
			ImageList imageList = new ImageList();

			imageList.Images.Add(Image.FromFile(Paths.New));
			imageList.Images.Add(Image.FromFile(Paths.Open));
			imageList.Images.Add(Image.FromFile(Paths.Save));
			imageList.Images.Add(Image.FromFile(Paths.SaveAll));
			imageList.Images.Add(Image.FromFile(Paths.Cut));
			imageList.Images.Add(Image.FromFile(Paths.Copy));
			imageList.Images.Add(Image.FromFile(Paths.Paste));
			imageList.Images.Add(Image.FromFile(Paths.Undo));
			imageList.Images.Add(Image.FromFile(Paths.Redo));
			imageList.Images.Add(Image.FromFile(Paths.Evaluate));
			imageList.Images.Add(Image.FromFile(Paths.Explain));
			imageList.Images.Add(Image.FromFile(Paths.Bold));
			imageList.Images.Add(Image.FromFile(Paths.Italic));
			imageList.Images.Add(Image.FromFile(Paths.Underline));
			imageList.Images.Add(Image.FromFile(Paths.Foreground));
			imageList.Images.Add(Image.FromFile(Paths.Background));

			toolBar.ImageList = imageList;

			newToolBarButton.ImageIndex      = 0;
			newToolBarButton.ToolTipText     = Strings.Get("menu.file.new");
			openToolBarButton.ImageIndex     = 1;
			openToolBarButton.ToolTipText    = Strings.Get("menu.file.open");
			saveToolBarButton.ImageIndex     = 2;
			saveToolBarButton.ToolTipText    = Strings.Get("menu.file.save");
			saveAllToolBarButton.ImageIndex  = 3;
			saveAllToolBarButton.ToolTipText = Strings.Get("menu.file.saveall");
			cutToolBarButton.ImageIndex      = 4;
			cutToolBarButton.ToolTipText     = Strings.Get("menu.edit.cut");
			copyToolBarButton.ImageIndex     = 5;
			copyToolBarButton.ToolTipText    = Strings.Get("menu.edit.copy");
			pasteToolBarButton.ImageIndex    = 6;
			pasteToolBarButton.ToolTipText   = Strings.Get("menu.edit.paste");
			undoToolBarButton.ImageIndex     = 7;
			undoToolBarButton.ToolTipText    = Strings.Get("menu.edit.undo");
			redoToolBarButton.ImageIndex     = 8;
			redoToolBarButton.ToolTipText    = Strings.Get("menu.edit.redo");
			evaluateToolBarButton.ImageIndex = 9;
			evaluateToolBarButton.ToolTipText= Strings.Get("menu.command.evaluate");
			explainToolBarButton.ImageIndex  = 10;
			explainToolBarButton.ToolTipText = Strings.Get("menu.command.explain");
			boldToolBarButton.ImageIndex     = 11;
			boldToolBarButton.ToolTipText    = Strings.Get("toolbar.bold");
			italicToolBarButton.ImageIndex   = 12;
			italicToolBarButton.ToolTipText  = Strings.Get("toolbar.italic");
			underlineToolBarButton.ImageIndex = 13;
			underlineToolBarButton.ToolTipText= Strings.Get("toolbar.underline");
			foregroundToolBarButton.ImageIndex = 14;
			foregroundToolBarButton.ToolTipText= Strings.Get("toolbar.foreground");
			backgroundToolBarButton.ImageIndex = 15;
			backgroundToolBarButton.ToolTipText= Strings.Get("toolbar.background");
		}

		/// <summary>
		/// Matches the clicked button by reference; separators and the disabled last button fall
		/// through every branch and do nothing.
		/// </summary>
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{	
			if(e.Button == newToolBarButton)
			{
				CreateNewChild();
			}
			else if(e.Button == openToolBarButton)
			{
				OpenFile();
			}
			else if(e.Button == saveToolBarButton)
			{
				SaveFile();
			}
			else if(e.Button == saveAllToolBarButton)
			{
				SaveAllFiles();
			}
			else if(e.Button == cutToolBarButton)
			{
				Cut();
			}
			else if(e.Button == copyToolBarButton)
			{	
				Copy();
			}
			else if(e.Button == pasteToolBarButton)
			{
				Paste();
			}
			else if(e.Button == undoToolBarButton)
			{
				Undo();
			}
			else if(e.Button == redoToolBarButton)
			{
				Redo();
			}
			else if(e.Button == evaluateToolBarButton)
			{
				Evaluate();
			}
			else if(e.Button == explainToolBarButton)
			{
				Explain();
			}
			else if(e.Button == boldToolBarButton)
			{
				Bold();
			}
			else if(e.Button == italicToolBarButton)
			{
				Italic();
			}
			else if(e.Button == underlineToolBarButton)
			{
				Underline();
			}
			else if(e.Button == foregroundToolBarButton)
			{
				Foreground();
			}
			else if(e.Button == backgroundToolBarButton)
			{
				Background();
			}
		}

		/// <summary>
		/// The saved maximized preference applies only when this is the sole document, so opening
		/// more documents does not re-maximize them.
		/// </summary>
		private void CreateNewChild()
		{
			Child c           = new Child( this );
			c.Text            = Strings.Get("filename.untitled") + untitledNumber++;
			c.Show();
			if( Options.Maximized && MdiChildren.Length == 1) 
			{
				c.WindowState = FormWindowState.Maximized;
			}
		}

		/// <summary>
		/// Clearing FileName stops the dialog from suggesting the previous choice. An open file is
		/// just activated. Otherwise the file loads before Show, so a failed load shows the error
		/// and disposes the child without it ever appearing.
		/// </summary>
		private void OpenFile()
		{
			openFileDialog.FileName = null;
			DialogResult diagResult = openFileDialog.ShowDialog();
			if( diagResult == DialogResult.OK)
			{
				String fileName = openFileDialog.FileName;
				if( ChildAlreadyOpen(fileName ) )
				{
					ChildActivate( fileName );
				}
				else 
				{
					Child c = new Child( this );
					try 
					{
						c.OpenFile( fileName );
						c.Show();
						if( Options.Maximized && MdiChildren.Length == 1) 
						{
							c.WindowState = FormWindowState.Maximized;
						}
					} 
					catch (Exception e) 
					{
						MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						c.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Requires an active child; SaveAllFiles is the form that works across every document.
		/// </summary>
		private void SaveFile()
		{
			Child mdiChild = (Child)this.ActiveMdiChild;
			mdiChild.SaveFile();
		}

		private void SaveAllFiles()
		{
			Child child;
			foreach (Form c in this.MdiChildren )
			{
				child = (Child) c;
				child.SaveFile();
			}
		}

		private void Cut()
		{
			ExecuteEditCommand("Cut");
		}

		private void Copy()
		{	
			ExecuteEditCommand("Copy");
		}

		private void Paste()
		{
			ExecuteEditCommand("Paste");
		}

		private void Undo()
		{
			ExecuteEditCommand("Undo");
		}

		private void Redo()
		{
			ExecuteEditCommand("Redo");
		}
		
		public void 
		menuNew_Click
		(	
			object		sender, 
			System.EventArgs	e
		)
		{
			CreateNewChild();
		}

		public void 
		menuSave_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			SaveFile();
		}

		public void
		menuSaveAs_Click
		(
			object	sender,
			System.EventArgs e
		)
		{
			Child mdiChild = (Child) this.ActiveMdiChild;
			mdiChild.SaveAs();
		}

		public void 
		menuSaveAll_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			SaveAllFiles();
		}

		public void 
		menuCloseAll_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			Child child;
			foreach( Form c in this.MdiChildren )
			{
				child = (Child) c;
				child.Close();
			}
		}

		public void 
		menuOpen_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{	
			OpenFile();
		}

		public void 
		menuClose_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			CloseActiveChild();
		}

		public void 
		menuExit_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{	
			Close();
		}

		public void menuHide_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			Hide();
		}

		public void 
		menuCopy_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			Copy();
		}

		public void 
		menuPaste_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			Paste();
		}

		public void 
		menuUndo_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			ExecuteEditCommand("Undo");
		}

		public void 
		menuRedo_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			ExecuteEditCommand("Redo");
		}

		public void 
		menuCut_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{	
			Cut();
		}

		public void 
		menuSelectAll_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			ExecuteEditCommand("SelectAll");
		}

		public void 
		menuArrangeIcons_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			this.LayoutMdi(MdiLayout.ArrangeIcons);
		}

		public void 
		menuCascade_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			this.LayoutMdi(MdiLayout.Cascade);
		}

		public void 
		menuTileHorizontal_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			this.LayoutMdi(MdiLayout.TileHorizontal);
		}

		public void 
		menuTileVertical_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			this.LayoutMdi(MdiLayout.TileVertical);
		}

		/// <summary>
		/// The live Options object goes to the dialog and a clone is kept. On cancel the clone
		/// replaces it, dropping any edits. On OK, a Transparent background colour is not kept: the
		/// earlier colour comes back before the options are applied.
		/// </summary>
		public void 
		menuOptions_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			// Backup options
			UserOptions formerOptions = (UserOptions) Options.Clone(); 

			Options form = new Options(Options);
			DialogResult result = form.ShowDialog( this );
			if (result == DialogResult.OK) 
			{
				if( Options.ResultsBackColor == Color.Transparent ) 
				{
					Options.ResultsBackColor = formerOptions.ResultsBackColor;
				}
				if( Options.ExpressionsBackColor == Color.Transparent ) 
				{
					Options.ExpressionsBackColor = formerOptions.ExpressionsBackColor;
				}
				ApplyUserOptions();
			} 
			else 
			{
				Options = formerOptions;
			}
			form.Dispose();
		}

		public void 
		menuSaveOptions_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			OptionsUtil.Save( Paths.Options, Options );
		}

		/// <summary>
		/// Fires for every move, so Options always holds the latest position for ApplyUserOptions
		/// and for saving.
		/// </summary>
		private void Parent_LocationChanged(object sender, System.EventArgs e)
		{
			Options.Location = this.Location;
		}

		/// <summary>
		/// Attached in Parent_Load after the saved width is applied; from then on, dragging the
		/// splitter updates Options.BuilderWidth.
		/// </summary>
		private void builder_Resize(object sender, System.EventArgs e)
		{
			Options.BuilderWidth = builder.Width;
		}

		public void 
		menuAbout_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			About formAbout = new About( ProgramName, this );
			formAbout.ShowDialog();
		}

		public void 
		menuEvaluate_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			Evaluate();
		}

		/// <summary>
		/// Evaluate and Explain differ only in the flag passed to Calculate: false here, true in
		/// Explain. Both require an active child.
		/// </summary>
		private void
		Evaluate()
		{
			Child mdiChild = (Child)this.ActiveMdiChild;
			mdiChild.Calculate(false);
		}
		
		public void 
		menuExplain_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			Explain();
		}

		private void Explain()
		{
			Child mdiChild = (Child)this.ActiveMdiChild;
			mdiChild.Calculate(true);
		}

		/// <summary>
		/// A toggle button flips Pushed before ButtonClick fires, so Pushed already holds the state
		/// the user just chose. Italic and Underline work the same way.
		/// </summary>
		private void Bold()
		{
			Child mdiChild = (Child)ActiveMdiChild;
			if (boldToolBarButton.Pushed) 
			{
				mdiChild.SetSelectionBoldOn();
			}
			else
			{
				mdiChild.SetSelectionBoldOff();
			}		
		}

		private void Italic()
		{
			Child mdiChild = (Child)ActiveMdiChild;
			if (italicToolBarButton.Pushed) 
			{
				mdiChild.SetSelectionItalicOn();
			}
			else
			{
				mdiChild.SetSelectionItalicOff();
			}		
		}

		private void Underline()
		{
			Child mdiChild = (Child)ActiveMdiChild;
			if (underlineToolBarButton.Pushed) 
			{
				mdiChild.SetSelectionUnderlineOn();
			}	
			else
			{
				mdiChild.SetSelectionUnderlineOff();
			}
		}

		/// <summary>
		/// The dialog opens on the selection's current colour and changes it only on OK; Background
		/// mirrors this for the back colour.
		/// </summary>
		private void Foreground()
		{
			Child mdiChild = (Child)ActiveMdiChild;
			ColorDialog colorDialog = new ColorDialog();	
			colorDialog.AllowFullOpen = true;
			colorDialog.Color     = mdiChild.SelectionColor;
			if (colorDialog.ShowDialog() == DialogResult.OK) 
			{
				mdiChild.SelectionColor = colorDialog.Color;
			}
		}

		private void Background()
		{
			Child mdiChild = (Child)ActiveMdiChild;
			ColorDialog colorDialog = new ColorDialog();	
			colorDialog.AllowFullOpen = true;
			colorDialog.Color     = mdiChild.SelectionBackColor;
			if (colorDialog.ShowDialog() == DialogResult.OK) 
			{
				mdiChild.SelectionBackColor = colorDialog.Color;
			}
		}

		/// <summary>
		/// State 1 presses the button, while 0 and -1 release it; any other value leaves Pushed as
		/// it was.
		/// </summary>
		private void 
		RefreshToolbarButton
		(
			System.Windows.Forms.ToolBarButton button,
			int state
		)
		{
			switch (state) 
			{
				case -1:
				case 0:
					button.Pushed = false;
					break;
				
				case 1:
					button.Pushed = true;
					break;
			}
		}

		/// <summary>
		/// The Refresh triggers toolBar_Paint and so a colour redraw, and RefreshColorButtons is
		/// also called directly afterwards; the three style toggles and both font boxes follow the
		/// child's selection.
		/// </summary>
		public void RefreshToolbar(Child c)
		{
			toolBar.Refresh(); // Need to force repainting, that's all
			RefreshToolbarButton(boldToolBarButton, c.GetBoldState());
			RefreshToolbarButton(italicToolBarButton, c.GetItalicState());
			RefreshToolbarButton(underlineToolBarButton, c.GetUnderlineState());
			RefreshColorButtons();
			RefreshFont();
		}

		public void
		menuSelect_Click
		(
			object		sender, 
			System.EventArgs	e
		)
		{
			Child mdiChild = (Child)this.ActiveMdiChild;
			mdiChild.SelectCurrentExpression();
		}

		/// <summary>
		/// A node's Tag holds its hint text. The tooltip is replaced only when that text changes,
		/// and is cleared over empty space or nodes without a hint.
		/// </summary>
		private void builder_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			TreeNode nodeOver = builder.GetNodeAt( e.X, e.Y );
			if( nodeOver != null && nodeOver.Tag != null ) 
			{ 
				if( nodeOver.Tag.ToString() != BuilderToolTip.GetToolTip(builder) )
				{
					BuilderToolTip.SetToolTip(builder, nodeOver.Tag.ToString());
				}
			} 
			else 
			{
				BuilderToolTip.SetToolTip(builder, string.Empty);
			}
		}

		private void builder_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			if( e.Item is TreeNode ) 
			{ 
				TreeNode itemDrag = (TreeNode) e.Item;
				if( e.Button == MouseButtons.Left ) 
				{ 
					// Only variables (Leaf) and functions (UDF) can be dragged; folders and the
					// root stay put. The subtree travels with the node so DragOver can compare it
					// against the target.
					if( (itemDrag.ImageIndex == (int)ImageListIcons.Leaf || itemDrag.ImageIndex == (int)ImageListIcons.UDF) ) 
					{ 
						Subtree subtree = GetSubtree(itemDrag);
						object[]  dragParams = { e.Item, subtree };
						DoDragDrop( dragParams, DragDropEffects.Copy ); 
					}
				}
			}
		}

		/// <summary>
		/// Climbs until the node's parent is the tree root, then uses that top-level folder's
		/// index. Example: root &gt; Variables (index 1) &gt; folder &gt; x climbs x to folder to
		/// Variables and returns Variable. The node must not be the root itself, whose Parent is
		/// null, and an index above 2 throws.
		/// </summary>
		private Subtree GetSubtree(TreeNode node)
		{
			while( node.Parent.Parent != null ) 
			{
				node = node.Parent; // Get root folder
			}
			switch( node.Index )
			{
				case 0:
					return Subtree.Function;
				
				case 1:
					return Subtree.Variable;

				case 2:
					return Subtree.Operator;
			}
			throw new Exception();
		}

		private void builder_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{ 
			TreeView tree = (TreeView)sender;
			// Drag coordinates are in screen space and must become client coordinates before the
			// node lookup.
			Point p = tree.PointToClient( new Point( e.X, e.Y ) );
			TreeNode nodeOver = tree.GetNodeAt(p.X, p.Y);

			// Check if we are dragging this to anywhere below the root, and an item of this tree.
			// The effect of the last node passed over stays unless it is cleared here.
			if( nodeOver == null || nodeOver.Parent == null || !e.Data.GetDataPresent( typeof(object[]) ) ) 
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			object[] dragParams = (object[]) e.Data.GetData( typeof(object[]) );

			// Check source and destination subtrees			
			TreeNode toDrag = (TreeNode) dragParams[0];
			Subtree originalSubtree = (Subtree) dragParams[1];
			Subtree nodeOverSubtree = GetSubtree(nodeOver);

			// A drop is accepted only inside the subtree the item came from. The target must not
			// be a variable node (Leaf) or a function node (UDF), and must not be the item's
			// current parent, since dropping there would change nothing.
			if(originalSubtree == nodeOverSubtree && nodeOver.ImageIndex != (int)ImageListIcons.Leaf && nodeOver.ImageIndex != (int)ImageListIcons.UDF && toDrag.Parent != nodeOver )
			{
				e.Effect = DragDropEffects.Copy; 
			}
			else
			{
				e.Effect = DragDropEffects.None; 
			}
		}

		/// <summary>
		/// Runs only where DragOver allowed the drop, so both nodes share a subtree and one XML
		/// store. The XML store changes first, then a clone goes under the target, since a TreeNode
		/// cannot sit in two parents; the original is removed last.
		/// </summary>
		private void builder_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) 
		{ 
			// First store source node (object to be dragged) and destination node
			object[] dragParams = (object[]) e.Data.GetData( typeof(object[]) );
			TreeNode toDrag = (TreeNode) dragParams[0];
			TreeView tree = (TreeView)sender;
			Point p = tree.PointToClient( new Point( e.X, e.Y ) );
			TreeNode nodeOver = tree.GetNodeAt(p.X, p.Y);

			// Move file 
			XmlItem.Move( GetXmlPath(nodeOver), toDrag.Text,
				GetXmlFolder(toDrag.Parent), GetXmlFolder(nodeOver) );

			//Add the dragged node as a child of the target node
			nodeOver.Nodes.Add( (TreeNode)toDrag.Clone() );     

			// A count of one means the dragged node is the only child, so its folder is collapsed
			// before it becomes empty.
			if( toDrag.Parent.Nodes.Count == 1 ) 
			{
				toDrag.Parent.Collapse();
			}

			//Remove the node from its original parent
			toDrag.Remove();
		}

		/// <summary>
		/// Cuts the root label from FullPath but keeps the leading separator:
		/// "Builder\Variables\Physics" becomes "\Variables\Physics". The root has no separator, so
		/// IndexOf gives -1 and Substring throws; callers pass folders below the root.
		/// </summary>
		private string GetXmlFolder(TreeNode folder)
		{
			int prefixSize = folder.FullPath.IndexOf("\\", 0);
			return folder.FullPath.Substring(prefixSize);
		}

		/// <summary>
		/// Picks the XML store for the node's top-level subtree; GetSubtree's preconditions apply,
		/// so the root cannot be passed.
		/// </summary>
		private string GetXmlPath(TreeNode folder) 
		{
			string path = null;
			Subtree originSubtree = GetSubtree(folder);
			switch( originSubtree )
			{
				case Subtree.Function:
					path = Paths.Functions;
					break;

				case Subtree.Variable:
					path = Paths.Variables;
					break;

				case Subtree.Operator:
					path = Paths.Operators;
					break;

				default:
					throw new Exception(); 
			}
			return path;
		}

		/// <summary>
		/// The menu is rebuilt on every call, so earlier items and their handlers go away. Folders
		/// can always add subfolders, but the three top-level folders cannot be deleted or renamed,
		/// and operator folders get no add item. Only user variables and user functions get the
		/// item menu; all other nodes get none.
		/// </summary>
		private void ShowContextMenu(TreeNode node, int eX, int eY)
		{
			Subtree subtree = GetSubtree(node);
			// Folder icon or Open Folder icon
			if( node.ImageIndex == (int)ImageListIcons.OpenFolder || node.ImageIndex == (int)ImageListIcons.ClosedFolder ) 
			{
				// Context menu for folders
				contextMenu1.MenuItems.Clear();
				contextMenu1.MenuItems.Add( Strings.Get("builder.new"), new System.EventHandler(New_Folder_Click) );

				// Cannot delete folder if root is selected
				if( node.Parent.Parent != null ) 
				{
					contextMenu1.MenuItems.Add( Strings.Get("builder.delete"), new System.EventHandler(Delete_Folder_Click) );
					contextMenu1.MenuItems.Add( Strings.Get("builder.rename"), new System.EventHandler(Rename_Folder_Click) );
				}

				if( subtree != Subtree.Operator )
				{
					contextMenu1.MenuItems.Add( "-" );
					string addCaption;
					if( subtree== Subtree.Function ) 
					{
						addCaption = Strings.Get("builder.add.function");
					} 
					else 
					{
						addCaption = Strings.Get("builder.add.variable");
					}
					// One handler serves both captions; Add_Function_Click reads the clicked
					// caption and the folder's subtree to know what to create.
					contextMenu1.MenuItems.Add( addCaption, new System.EventHandler(Add_Function_Click) );
				}

				contextMenu1.Show(builder, new Point( eX, eY ) ); 
			} 
			else 
			{
				// Context menu for functions and variables
				if( (node.ImageIndex == (int)ImageListIcons.Leaf && subtree== Subtree.Variable) ||
					(node.ImageIndex == (int)ImageListIcons.UDF && subtree== Subtree.Function ) ) 
				{ 
					contextMenu1.MenuItems.Clear();
					contextMenu1.MenuItems.Add( Strings.Get("builder.delete") );
					contextMenu1.MenuItems.Add( Strings.Get("builder.rename") );
					contextMenu1.MenuItems.Add( Strings.Get("builder.change") );
					contextMenu1.MenuItems[0].Click += new System.EventHandler(Delete_Click);
					contextMenu1.MenuItems[1].Click += new System.EventHandler(Rename_Click);
					contextMenu1.MenuItems[2].Click += new System.EventHandler(Change_Click);
					contextMenu1.Show(builder, new Point( eX, eY ) ); 
				}            
			}
		}

		private void builder_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{ 
			if (e.Button == MouseButtons.Right ) 
			{ 
				TreeNode nodeOver = builder.GetNodeAt(e.X, e.Y);

				// Handle no or root node selection
				if (nodeOver == null || nodeOver.Parent == null) 
				{
					return;
				}
				ShowContextMenu(nodeOver, e.X, e.Y);
			}
		}

		/// <summary>
		/// The Apps (menu) key opens the same menu as a right click, placed at the bottom-left
		/// corner of the selected node's label.
		/// </summary>
		private void builder_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{           
			if ( e.KeyCode == System.Windows.Forms.Keys.Apps )
			{
				// Handle no or root node selection
				TreeNode selected = builder.SelectedNode;
				if( selected == null || selected.Parent == null) 
				{
					return;
				}

				// Calculate the coordinates of the context menu
				Rectangle bounds = selected.Bounds;
				int	eX = bounds.X;
				int eY = bounds.Y + bounds.Height;
				ShowContextMenu(selected, eX, eY);
			}
		}

		/// <summary>
		/// Picks a name not used by a direct child: the base name, then the base with 1, 2 and so
		/// on appended. The XML folder is created before the label edit opens, and any rename then
		/// goes through AfterLabelEdit as a folder rename.
		/// </summary>
		private void New_Folder_Click(object sender, System.EventArgs e)
		{
			TreeNode selected = builder.SelectedNode;
			String attempt = Strings.Get("builder.new.folder");
			String attemptNoIndex = attempt;
			int index = 1;
			while( FolderContains(selected, attempt) )
			{
				attempt = attemptNoIndex + index.ToString();
				++index;
			}
			TreeNode node = selected.Nodes.Add(attempt);
			XmlFolder.Create( GetXmlPath(node.Parent), GetXmlFolder(node.Parent), attempt );
			node.ImageIndex = (int)ImageListIcons.ClosedFolder;
			builder.SelectedNode = node;
			builder.LabelEdit = true;
			node.BeginEdit();
		}

		/// <summary>
		/// Only folders with no descendants at all are deleted; anything else shows an error and
		/// changes nothing.
		/// </summary>
		private void 
		Delete_Folder_Click
		(	
			object		sender, 
			System.EventArgs	e
		)
		{
			TreeNode node = builder.SelectedNode;
			if( node.GetNodeCount(true) == 0 ) 
			{
				// Collapse it if it has no reamining nodes
				if( node.Parent.Nodes.Count == 1 ) 
				{
					node.Parent.Collapse();
				}
				XmlFolder.Delete( GetXmlPath(node), GetXmlFolder(node) );
				node.Remove();
			} 
			else 
			{ 
				MessageBox.Show(Strings.Get("builder.empty"), Strings.Get("builder.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void 
		Rename_Folder_Click
		(	
			object		sender, 
			System.EventArgs	e
		)
		{ 
			TreeNode node = builder.SelectedNode;
			builder.LabelEdit = true;
			node.BeginEdit();
		}

		/// <summary>
		/// The caption goes to the Item dialog with its '&amp;' mnemonic markers removed. Only the
		/// variable and function subtrees produce new entries.
		/// </summary>
		private void 
		Add_Function_Click
		(	
			object		sender, 
			System.EventArgs	e
		)
		{
			TreeNode node = builder.SelectedNode;
			Subtree originSubtree = GetSubtree(node);
			MenuItem menu = (MenuItem) sender;
			string type = menu.Text.Replace("&", string.Empty);
			Item newItem = new Item(originSubtree, type);
			DialogResult result = newItem.ShowDialog();
			if (result == DialogResult.OK) 
			{
				switch( originSubtree )
				{
					case Subtree.Variable:
						AddNewVariable(node, newItem.Key, newItem.Value, newItem.Hint);
						break;
					
					case Subtree.Function:
						AddNewFunction(node, newItem.Key, newItem.Value, newItem.Hint, newItem.Definition);
						break;
					
					default:
						return;
				}
			}
		}

		/// <summary>
		/// The entry leaves the in-memory ToolBox collection and its XML store before the tree node
		/// goes; nodes outside those two subtrees are only removed from the tree.
		/// </summary>
		private void 
		Delete_Click
		(	
			object		sender, 
			System.EventArgs	e
		)
		{
			TreeNode node = builder.SelectedNode;
			Subtree originSubTree = GetSubtree(node);
			switch( originSubTree )
			{
				case Subtree.Variable:
					ToolBox.Instance.Variables.Remove( node.Text );
					XmlItem.Delete( GetXmlPath(node), node.Text );
					break;

				case Subtree.Function:
					ToolBox.Instance.Functions.Remove( node.Text );
					XmlItem.Delete( GetXmlPath(node), node.Text );
					break;
			}
			// Collapse parent if last child is going to be deleted
			if( node.Parent.Nodes.Count == 1 ) 
			{
				node.Parent.Collapse();
			}
			node.Remove();
		}

		private void 
		Rename_Click
		(	
			object		sender, 
			System.EventArgs	e
		)
		{
			TreeNode node = builder.SelectedNode;
			builder.LabelEdit = true;
			node.BeginEdit();
		}

		/// <summary>
		/// The dialog is filled from the ToolBox entry named by the node text, with the node's Tag
		/// as the hint. Variable values are cast to string, so they must be stored as strings.
		/// </summary>
		private void 
		Change_Click
		(	
			object		sender, 
			System.EventArgs	e
		)
		{
			TreeNode node = builder.SelectedNode;
			Subtree originSubtree = GetSubtree(node);
			Item item;
			switch( originSubtree )
			{
				case Subtree.Variable:
					item = new Item(originSubtree, node.Text, (string) ToolBox.Instance.Variables[node.Text], (string) node.Tag );
					break;
				
				case Subtree.Function:
					item = new Item(originSubtree, node.Text, ToolBox.Instance.Functions.GetDefinition(node.Text), (string) node.Tag );
					break;
				
				default:
					throw new Exception();
			}
			DialogResult result = item.ShowDialog();
			if (result == DialogResult.OK) 
			{
				switch( originSubtree )
				{
					case Subtree.Variable:
						ChangeVariable(node, item.Key, item.Value, item.Hint);
						break;

					case Subtree.Function:
						ChangeFunction(node, item.Key, item.Value, item.Hint, item.Definition);
						break;

					default:
						return;
				}
			}
		}

		/// <summary>
		/// Checks direct children only, by exact, case-sensitive text.
		/// </summary>
		private bool FolderContains(TreeNode folder, string candidate)
		{
			foreach( TreeNode node in folder.Nodes ) 
			{
				if( node.Text == candidate ) 
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The entry goes into the tree, then the XML store, then the variables dictionary;
		/// IDictionary.Add throws if the key is already there.
		/// </summary>
		private void AddNewVariable(TreeNode node, string key, string value, string hint)
		{
			TreeNode newVariable = node.Nodes.Add( key );
			newVariable.Tag = hint;
			XmlParser.SetIcon( newVariable, ImageListIcons.Leaf );
			node.Expand();
			XmlItem.Create( GetXmlPath(node), GetXmlFolder(node), key, value, hint, null );
			IDictionary myVariables = ToolBox.Instance.Variables;
			myVariables.Add(key, value);
		}

		/// <summary>
		/// Same sequence as AddNewVariable, but with the UDF icon and the function definition kept
		/// both in XML and in Functions.
		/// </summary>
		private void AddNewFunction(TreeNode node, string key, string value, string hint, string definition)
		{
			TreeNode newFunction = node.Nodes.Add( key );
			newFunction.Tag = hint;
			XmlParser.SetIcon( newFunction, ImageListIcons.UDF );
			node.Expand();
			XmlItem.Create( GetXmlPath(node), GetXmlFolder(node), key, value, hint, definition );
			Functions functions = ToolBox.Instance.Functions;
			functions.Add( key, value, definition );
		}

		/// <summary>
		/// Writes the new value under key and finds the XML entry through the parent folder's path;
		/// the node's own text is left unchanged.
		/// </summary>
		private void ChangeVariable(TreeNode node, string key, string value, string hint)
		{
			node.Tag = hint;
			ToolBox.Instance.Variables[key] = value;
			XmlItem.Change( GetXmlPath(node), GetXmlFolder(node.Parent), key, value, hint, null );
		}

		private void ChangeFunction(TreeNode node, string key, string value, string hint, string definition)
		{
			node.Tag = hint;
			ToolBox.Instance.Functions.SetValue( key, value );
			ToolBox.Instance.Functions.SetDefinition( key, definition );
			XmlItem.Change( GetXmlPath(node), GetXmlFolder(node.Parent), key, value, hint, definition );
		}
		
		/// <summary>
		/// Selecting the node under the pointer on left or right press makes the context menu and
		/// its commands, which read SelectedNode, act on the clicked node. A press on empty space
		/// clears the selection.
		/// </summary>
		private void builder_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Select node with click or right click
			if ( e.Button == System.Windows.Forms.MouseButtons.Right || e.Button == System.Windows.Forms.MouseButtons.Left )
			{
				TreeView myTreeView = (TreeView) sender;
				TreeNode nodeClicked = myTreeView.GetNodeAt(e.X, e.Y);
				myTreeView.SelectedNode = nodeClicked;
			}
		}

		private void builder_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// Turning label editing off again means labels can only be edited through the rename
			// and new-folder commands.
			builder.LabelEdit = false;

			// Handle escape label edit
			if( e.Label == null ) 
			{
				return;
			}

			if( e.Node.ImageIndex == (int)ImageListIcons.Leaf ) 
			{ 
				// Edit variable 
				IDictionary variables = ToolBox.Instance.Variables;
				// A missing key gives null from the IDictionary indexer, so non-null means the
				// name is taken.
				if( variables[e.Label] != null ) 
				{
					MessageBox.Show(Strings.Get("builder.variable.exists"), Strings.Get("builder.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.CancelEdit = true;
				}
				else if( !Regex.IsMatch( e.Label, "^[A-Za-z]{1}[A-Za-z0-9_]*$" ) ) 
				{
					MessageBox.Show(Strings.Get("builder.variable.illegal"), Strings.Get("builder.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.CancelEdit = true;
				} 
				else 
				{
					// The value is read under the old name before that key is removed, so this
					// add-then-remove order must stay.
					variables.Add(e.Label, variables[e.Node.Text]);
					variables.Remove(e.Node.Text);
					XmlItem.Rename( GetXmlPath(e.Node.Parent), e.Node.Text, e.Label );
				}
			} 
			else if( e.Node.ImageIndex == (int)ImageListIcons.UDF ) 
			{ 
				// Edit function
				Functions functions = ToolBox.Instance.Functions;
				if( functions.Exists(e.Label) ) 
				{
					MessageBox.Show(Strings.Get("builder.function.exists"), Strings.Get("builder.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.CancelEdit = true;
				}
				else if( !Regex.IsMatch( e.Label, "^[A-Za-z]{1}[A-Za-z0-9_]*$" ) ) 
				{
					MessageBox.Show(Strings.Get("builder.function.illegal"), Strings.Get("builder.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.CancelEdit = true;
				} 
				else 
				{
					// Value and definition are copied under the new name before the old entry is
					// removed, as with variables.
					functions.Add( e.Label, functions.GetValue(e.Node.Text), functions.GetDefinition(e.Node.Text) );
					functions.Remove(e.Node.Text);
					XmlItem.Rename( GetXmlPath(e.Node.Parent), e.Node.Text, e.Label );
				}
			} 
			else 
			{ 
				// Edit folder
				if( !Regex.IsMatch( e.Label, @"^[A-Za-z0-9]{1}[A-Za-z0-9\s]*$" ) ) 
				{
					MessageBox.Show(Strings.Get("builder.folder.illegal"), Strings.Get("builder.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.CancelEdit = true;
				}
				else if ( FolderContains(e.Node.Parent, e.Label ) ) 
				{
					MessageBox.Show(Strings.Get("builder.folder.exists"), Strings.Get("builder.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.CancelEdit = true;
				} 
				else 
				{
					XmlFolder.Rename( GetXmlPath(e.Node), GetXmlFolder(e.Node), e.Label );
				}
			}
		}

		/// <summary>
		/// Every node except the top root switches to the open-folder icon here and to the closed
		/// one on collapse; the top node keeps the Root image that InsertToken checks.
		/// </summary>
		private void builder_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Expand of open folders and do not modify subtree root icons
			if( e.Node.Parent != null ) 
			{
				e.Node.ImageIndex = (int)ImageListIcons.OpenFolder;
				e.Node.SelectedImageIndex = (int)ImageListIcons.OpenFolder;
			}
		}

		private void builder_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{  
			// Collapse of close folders and do not modify subtree root icons
			if( e.Node.Parent != null ) 
			{
				e.Node.ImageIndex = (int)ImageListIcons.ClosedFolder;
				e.Node.SelectedImageIndex = (int)ImageListIcons.ClosedFolder;
			} 
		}

		private void builder_DoubleClick(object sender, System.EventArgs e)
		{
			InsertToken();
		}

		private void builder_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if( e.KeyChar == '\r' )
			{
				InsertToken();
			}
		}

		private void builder_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if( e.KeyCode == Keys.Escape || e.KeyCode == Keys.Tab )
			{ 
				Child child = (Child) this.ActiveMdiChild;
				child.SetExpressionsFocus();
			}
		}

		/// <summary>
		/// No selection is handled like the root, which returns before GetSubtree, since the root
		/// has no parent. Folders fall through without inserting, and an active child is required
		/// for the insert.
		/// </summary>
		private void InsertToken()
		{
			TreeNode node = builder.SelectedNode;
			int index = node == null ? (int)ImageListIcons.Root : node.ImageIndex;

			// Nothing to insert for the root node, or with no node selected
			if( index == (int)ImageListIcons.Root ) 
			{
				return;
			}

			Subtree originSubTree = GetSubtree(node);
			
			// Only variables and functions are inserted
			if( index == (int)ImageListIcons.Leaf || index == (int)ImageListIcons.UDF ) 
			{
				Child child = (Child) this.ActiveMdiChild;
				child.InsertToken( builder.SelectedNode, originSubTree );
			}
		}

		public void 
		menuBuilder_Click
		(	
			object		sender, 
			System.EventArgs	e
		)
		{
			builder.Focus();
		}

		/// <summary>
		/// Choosing from the list and pressing Enter both go through ChangeSize.
		/// </summary>
		private void fontSize_SelectedValueChanged(object sender, System.EventArgs e)
		{
			ChangeSize();
		}

		private void fontSize_KeyPress(object sender, KeyPressEventArgs e)
		{
			if( e.KeyChar == '\r' )
			{
				ChangeSize();
			}
		}

		/// <summary>
		/// Parses the box as a whole number: "12" sets height 12, while "12.5", an empty box or a
		/// missing active child all land in the catch, which puts focus back on the box.
		/// </summary>
		private void ChangeSize()
		{
			try
			{
				Child c = (Child)ActiveMdiChild;
				int size = Int32.Parse(this.fontSize.Text);
				c.SetSelectionHeight(size);
			}
				
			catch
			{
				this.fontSize.Focus();
			}
		}

		private void fontName_SelectedValueChanged(object sender, EventArgs e)
		{
			ChangeName();
		}

		private void fontName_KeyPress(object sender, KeyPressEventArgs e)
		{
			if( e.KeyChar == '\r' )
			{
				ChangeName();
			}
		}

		/// <summary>
		/// Only names present in the font list are applied, compared exactly and case-sensitively;
		/// any other text puts focus back on the box. Requires an active child.
		/// </summary>
		private void ChangeName()
		{
			Child c = (Child)ActiveMdiChild;
			string name = fontName.Text;
			if(FontExists(name))
			{
				c.SetSelectionFont(name);
			}
			else
			{
				fontName.Focus();
			}
		}
		/// <summary>
		/// A linear scan of the combo items, each cast to string, as FillFontNameComboBox adds
		/// them.
		/// </summary>
		private bool FontExists(string font)
		{
			foreach(object o in fontName.Items)
		    {
				if(font == (string)o)
				{
					return(true);
				}
			}
			return(false);
		}
	}
}
