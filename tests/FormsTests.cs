/*
 * Drives the real main window through its menu handlers and its private members, which it reaches
 * with TestLayout.Field and TestLayout.Call. One Parent is shared by the whole fixture. Before
 * each test NewDocument closes every document, answering No to any save question, and opens a
 * fresh one held in child. After each test NoUnexpectedError pumps messages and fails the test if
 * an event handler threw. Modal dialogs are answered by TestLayout.Answering's timer. Files are
 * written to the layout's expressions folder, found relative to the bin working directory.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using Pelvavio.Mathematics;

namespace Calc
{
	/// <summary>
	/// What the main window does, through Parent and Child as the program joins them, on one
	/// Parent shown under the test display.
	/// </summary>
	[TestFixture]
	public class FormsTests
	{
		/// <summary>
		/// Shown once in Start and disposed in Stop; every test acts on this same window.
		/// </summary>
		private Parent parent;
		/// <summary>
		/// The document that helpers such as Type, Evaluate and Expressions act on. Tests that
		/// replace it must assign the new Child here.
		/// </summary>
		private Child child;
		/// <summary>
		/// Captured in Start, before the first SetUp replaces the documents, so the start-up test
		/// can still check what start-up opened.
		/// </summary>
		private string[] startTitles;

		/// <summary>
		/// Exceptions raised through Application.ThreadException since the last teardown.
		/// </summary>
		private ArrayList unexpected = new ArrayList();

		[OneTimeSetUp]
		public void Start()
		{
			// As Main does, errors in event handlers go to a handler rather than to Mono's dialog.
			Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs t) { unexpected.Add(t.Exception); };
			parent = new Parent();
			parent.Show();
			// Pumping messages lets the shown window finish its start-up work before the titles
			// are read.
			Application.DoEvents();
			startTitles = Titles();
		}

		[OneTimeTearDown]
		public void Stop()
		{
			parent.Dispose();
		}

		[TearDown]
		public void NoUnexpectedError()
		{
			// Pumping first lets handlers the test queued run now, so their exceptions are caught
			// by this check.
			Application.DoEvents();
			Exception[] errors = (Exception[]) unexpected.ToArray(typeof(Exception));
			// The list is cleared before the assertion, so one failure does not carry over into
			// the next test's teardown.
			unexpected.Clear();
			Assert.IsEmpty(errors, errors.Length > 0 ? errors[0].ToString() : "");
		}

		/// <summary>
		/// Every test starts on one new, empty document.
		/// </summary>
		[SetUp]
		public void NewDocument()
		{
			// Answering No to every save question throws away changes left by the previous test.
			TestLayout.Answering(DialogResult.No, delegate { parent.menuCloseAll_Click(null, EventArgs.Empty); });
			parent.menuNew_Click(null, EventArgs.Empty);
			Application.DoEvents();
			// The new document is the active one, so it is read from ActiveMdiChild.
			child = (Child) parent.ActiveMdiChild;
		}

		private string[] Titles()
		{
			string[] titles = new string[parent.MdiChildren.Length];
			for (int i = 0; i < titles.Length; i++)
				titles[i] = parent.MdiChildren[i].Text;
			return titles;
		}

		private MyRichTextBox Expressions(Child c)
		{
			return TestLayout.Field<MyRichTextBox>(c, "expressions");
		}

		private void Type(string text, int caret)
		{
			MyRichTextBox box = Expressions(child);
			// Setting Text replaces all content and formatting. Select with length 0 puts the
			// caret at caret, which Evaluate and Select use to pick an expression.
			box.Text = text;
			box.Select(caret, 0);
		}

		/// <summary>
		/// Evaluates through the menu, answering No to the licence question that follows.
		/// </summary>
		private string Evaluate(bool explain)
		{
			TestLayout.Answering(DialogResult.No, delegate
			{
				if (explain)
					parent.menuExplain_Click(null, EventArgs.Empty);
				else
					parent.menuEvaluate_Click(null, EventArgs.Empty);
			});
			// The results box holds the output of the last run. A run that fails leaves it empty,
			// as the errors test shows.
			return TestLayout.Field<RichTextBox>(child, "results").Text;
		}

		private string WriteFile(string name, string content)
		{
			// The working directory is bin, so ../expressions is the layout's expressions folder.
			// The full path is returned because document titles show it.
			string file = Path.GetFullPath(Path.Combine("../expressions", name));
			File.WriteAllText(file, content);
			return file;
		}

		#region Start, documents and windows
		[Test]
		public void StartShowsMenusBuilderAndOneUntitledDocument()
		{
			// startTitles is used because SetUp has already closed this document by the time the
			// test runs.
			Assert.AreEqual(new string[] { "Untitled1" }, startTitles);
			Assert.AreEqual(Parent.ProgramName, parent.Text);
			// Six top-level menus show while a document is open; with none open there are two.
			Assert.AreEqual(6, parent.Menu.MenuItems.Count);
			TreeView builder = TestLayout.Field<TreeView>(parent, "builder");
			TreeNode root = builder.Nodes[0];
			Assert.AreEqual(new string[] { "Functions", "Variables", "Operators" }, new string[] { root.Nodes[0].Text, root.Nodes[1].Text, root.Nodes[2].Text });
		}

		[Test]
		public void NewDocumentsAreNumbered()
		{
			int count = parent.MdiChildren.Length;
			parent.menuNew_Click(null, EventArgs.Empty);
			Assert.AreEqual(count + 1, parent.MdiChildren.Length);
			// The new document gets a different number in its title and the size of child.
			Assert.AreNotEqual(child.Text, parent.ActiveMdiChild.Text);
			// A new document takes the size of the last one used.
			Assert.AreEqual(child.Size, parent.ActiveMdiChild.Size);
			StringAssert.StartsWith("Untitled", parent.ActiveMdiChild.Text);
		}

		[Test]
		public void OpenReadsTextAndRtfFilesAndRefusesAMissingOne()
		{
			string text = WriteFile("plain.txt", "1 + 2");
			string rtf = WriteFile("rich.rtf", @"{\rtf1\ansi 3 * 4\par}");
			// As File > Open does it, here with no other document open.
			child.Close();
			child = new Child(parent);
			child.OpenFile(text);
			child.Show();
			Assert.AreEqual("1 + 2", Expressions(child).Text);
			Assert.AreEqual(text, child.Text);
			// The private ChildAlreadyOpen finds the document by its file path.
			Assert.IsTrue((bool) TestLayout.Call(parent, "ChildAlreadyOpen", text));

			Child rich = new Child(parent);
			rich.OpenFile(rtf);
			rich.Show();
			// The RTF markup is read as formatted text, so only the plain text 3 * 4 is compared.
			StringAssert.StartsWith("3 * 4", Expressions(rich).Text);
			Assert.AreEqual(rtf, rich.Text);

			Child missing = new Child(parent);
			// A failed open throws and leaves FileName null, so the document is not tied to the
			// missing path.
			Assert.Throws<FileNotFoundException>(delegate { missing.OpenFile(text + ".gone"); });
			Assert.IsNull(missing.FileName);
			missing.Dispose();
		}

		[Test]
		public void SaveWritesBackAndClearsTheDirtyMarker()
		{
			string first = WriteFile("first.txt", "1");
			string second = WriteFile("second.txt", "2");
			child.OpenFile(first);
			Child other = new Child(parent);
			other.OpenFile(second);
			other.Show();
			// Activating child makes it the document that menuSave_Click writes.
			child.Activate();

			Expressions(child).AppendText(" + 1");
			// An edit adds "*" to the title as the dirty marker, and saving removes it.
			Assert.AreEqual(first + "*", child.Text);
			parent.menuSave_Click(null, EventArgs.Empty);
			Assert.AreEqual(first, child.Text);
			Assert.AreEqual("1 + 1", File.ReadAllText(first));

			Expressions(child).AppendText(" + 1");
			Expressions(other).AppendText(" * 2");
			// Save All writes every changed document, not only the active one, and clears each
			// marker.
			parent.menuSaveAll_Click(null, EventArgs.Empty);
			Assert.AreEqual("1 + 1 + 1", File.ReadAllText(first));
			Assert.AreEqual("2 * 2", File.ReadAllText(second));
			Assert.AreEqual(second, other.Text);
		}

		[Test]
		public void ClosingAChangedDocumentAsks()
		{
			Expressions(child).AppendText("1");
			// Cancel on the save question keeps the changed document open.
			TestLayout.Answering(DialogResult.Cancel, delegate { parent.menuClose_Click(null, EventArgs.Empty); });
			Assert.AreEqual(1, parent.MdiChildren.Length);
			// Yes, then Cancel in the save dialog: the document stays, still changed.
			int answers = 0;
			// The counter answers the first modal form, the save question, with Yes and the
			// second, the save dialog, with Cancel. answers ending at 2 shows that exactly two
			// dialogs opened.
			TestLayout.Answering(delegate(Form f) { f.DialogResult = answers++ == 0 ? DialogResult.Yes : DialogResult.Cancel; }, delegate { parent.menuClose_Click(null, EventArgs.Empty); });
			Assert.AreEqual(new int[] { 2, 1 }, new int[] { answers, parent.MdiChildren.Length });
			StringAssert.EndsWith("*", child.Text);
			// No throws the change away and closes the last document.
			TestLayout.Answering(DialogResult.No, delegate { parent.menuClose_Click(null, EventArgs.Empty); });
			Assert.AreEqual(0, parent.MdiChildren.Length);
			// With no document the smaller menu shows.
			Assert.AreEqual(2, parent.Menu.MenuItems.Count);
		}

		[Test]
		public void HideShowAndTheHotkeyBringTheWindowBack()
		{
			parent.menuHide_Click(null, EventArgs.Empty);
			Assert.IsFalse(parent.Visible);
			// Show_Click and Hide_Click are private handlers, called through reflection.
			TestLayout.Call(parent, "Show_Click", null, EventArgs.Empty);
			Assert.IsTrue(parent.Visible);
			TestLayout.Call(parent, "Hide_Click", null, EventArgs.Empty);
			Assert.IsFalse(parent.Visible);
			// A 0x0312 message with zero parameters, passed straight to WndProc, must make the
			// window visible again.
			TestLayout.Call(parent, "WndProc", Message.Create(parent.Handle, 0x0312, IntPtr.Zero, IntPtr.Zero));
			Assert.IsTrue(parent.Visible);
		}

		[Test]
		public void WindowMenuArrangesTheDocuments()
		{
			// A second document gives two windows to arrange.
			parent.menuNew_Click(null, EventArgs.Empty);
			parent.menuTileVertical_Click(null, EventArgs.Empty);
			Form[] c = parent.MdiChildren;
			// Vertical tiling puts the windows side by side, with the same top and different
			// lefts. Horizontal tiling stacks them, with the same left and different tops.
			Assert.AreEqual(c[0].Top, c[1].Top);
			Assert.AreNotEqual(c[0].Left, c[1].Left);
			parent.menuTileHorizontal_Click(null, EventArgs.Empty);
			Assert.AreEqual(c[0].Left, c[1].Left);
			Assert.AreNotEqual(c[0].Top, c[1].Top);
		}
		#endregion

		#region Editing and the status bar
		[Test]
		public void EditCommandsWorkOnTheExpressions()
		{
			Type("12+3", 4);
			// Focus and a message pump come before the menu commands, which act on the expressions
			// box.
			child.SetExpressionsFocus();
			Application.DoEvents();
			parent.menuSelectAll_Click(null, EventArgs.Empty);
			Assert.AreEqual("12+3", Expressions(child).SelectedText);
			parent.menuCut_Click(null, EventArgs.Empty);
			Assert.AreEqual("", Expressions(child).Text);
			parent.menuPaste_Click(null, EventArgs.Empty);
			// Pasting twice shows that Cut put the text on the clipboard and that each paste
			// inserts at the caret.
			parent.menuPaste_Click(null, EventArgs.Empty);
			// Mono's paste adds a line break at the end.
			Assert.AreEqual("12+312+3", Expressions(child).Text.TrimEnd('\n'));
		}

		[Test]
		public void StatusBarShowsTheCaretOrTheSelectionAndInsertMode()
		{
			Type("12\n34", 4);
			Assert.AreEqual("Line 2, Column 2, Index 4", child.StatusBarPosition);
			Expressions(child).Select(0, 2);
			// Windows raises SelectionChanged for a selection made in code; Mono only for one
			// made by the user.
			TestLayout.Call(Expressions(child), "OnSelectionChanged", EventArgs.Empty);
			Assert.AreEqual("Start 0, End 2, Length 2", child.StatusBarPosition);
			// Each Insert key press switches between overwrite and insert mode.
			TestLayout.Call(Expressions(child), "OnKeyDown", new KeyEventArgs(Keys.Insert));
			Assert.AreEqual("OVR", child.StatusBarInsert);
			TestLayout.Call(Expressions(child), "OnKeyDown", new KeyEventArgs(Keys.Insert));
			Assert.AreEqual("INS", child.StatusBarInsert);
		}

		[Test]
		public void FormattingAppliesToTheSelectionAndTheButtonsFollowIt()
		{
			MyRichTextBox box = Expressions(child);
			ToolBarButton bold = TestLayout.Field<ToolBarButton>(parent, "boldToolBarButton");
			ToolBarButton italic = TestLayout.Field<ToolBarButton>(parent, "italicToolBarButton");
			ComboBox fontSize = TestLayout.Field<ComboBox>(parent, "fontSize");
			Type("1 + 2\n3 * 4", 0);
			box.Select(0, 1);
			// A toggle button is pushed before its click arrives.
			bold.Pushed = true;
			// The click handler reads the button's Pushed state to decide whether to make the
			// selection bold.
			TestLayout.Call(parent, "toolBar_ButtonClick", null, new ToolBarButtonClickEventArgs(bold));
			fontSize.Text = "14";
			// A carriage return in the font-size box applies the typed size to the selection.
			TestLayout.Call(parent, "fontSize_KeyPress", null, new KeyPressEventArgs('\r'));
			child.SelectionBackColor = Color.Yellow;
			child.SelectionColor = Color.Red;
			Assert.IsTrue(box.SelectionFont.Bold);
			Assert.AreEqual(14, box.SelectionFont.SizeInPoints);
			Assert.AreEqual(Color.Red.ToArgb(), box.SelectionColor.ToArgb());
			// A background on part of a line, up to its break, stays on that part.
			box.Select(4, 2);
			child.SelectionBackColor = Color.Yellow;

			// In "1 + 2\n3 * 4" offset 2 is the unformatted "+", so the bold button must rise and
			// the background must be the box's own.
			box.Select(2, 1);
			TestLayout.Call(box, "OnSelectionChanged", EventArgs.Empty);
			Assert.IsFalse(bold.Pushed);
			Assert.AreEqual(box.BackColor, child.SelectionBackColor);
			// Offset 6 is the 3 after the line break, so yellow set on offsets 4 and 5 has not
			// spread past the break.
			box.Select(6, 1);
			Assert.AreEqual(box.BackColor, child.SelectionBackColor);
			box.Select(4, 1);
			Assert.AreEqual(Color.Yellow.ToArgb(), child.SelectionBackColor.ToArgb());
			// Back on the first character, the bold, the size 14 and the yellow set earlier must
			// all read back.
			box.Select(0, 1);
			TestLayout.Call(box, "OnSelectionChanged", EventArgs.Empty);
			Assert.IsTrue(bold.Pushed);
			Assert.AreEqual("14", fontSize.Text);
			Assert.AreEqual(Color.Yellow.ToArgb(), child.SelectionBackColor.ToArgb());
			// A selection that mixes fonts leaves the font boxes blank.
			box.Select(0, 3);
			TestLayout.Call(box, "OnSelectionChanged", EventArgs.Empty);
			Assert.AreEqual("", fontSize.Text);

			// A second style on the last character of the text keeps the first, and both read back.
			box.Select(10, 1);
			bold.Pushed = true;
			TestLayout.Call(parent, "toolBar_ButtonClick", null, new ToolBarButtonClickEventArgs(bold));
			italic.Pushed = true;
			TestLayout.Call(parent, "toolBar_ButtonClick", null, new ToolBarButtonClickEventArgs(italic));
			box.Select(10, 1);
			TestLayout.Call(box, "OnSelectionChanged", EventArgs.Empty);
			Assert.IsTrue(bold.Pushed && italic.Pushed);
		}
		#endregion

		#region Evaluate, explain, select
		[Test]
		public void EvaluateShowsResultsTokensAndGreenLight()
		{
			StringWriter log = new StringWriter();
			TextWriterTraceListener listener = new TextWriterTraceListener(log);
			Trace.Listeners.Add(listener);
			try
			{
				// The caret at 12 is the end of the text, so the expression after the blank line
				// is the one evaluated.
				Type("7\n\n1/2 + 1/3", 12);
				string results = Evaluate(false);
				StringAssert.Contains("Fraction : 5/6\nDecimal : 0.833333333333333", results);
				Assert.AreEqual(StatusBarSemaphoreEnum.Green, child.StatusBarSuccess);
				ListView tokens = TestLayout.Field<ListView>(child, "tokens");
				// The tokens are 1/2, + and 1/3.
				Assert.AreEqual(3, tokens.Items.Count);
				// Positions point into the whole text.
				Assert.AreEqual(new string[] { "Fraction", "3", "3", "1/2" }, Row(tokens.Items[0]));
				// The trace output shows the expression with its spaces removed.
				StringAssert.Contains("1/2+1/3", log.ToString());
			}
			finally
			{
				Trace.Listeners.Remove(listener);
			}

			Type("-1", 2);
			// -1 at 32 bits is all ones: FFFFFFFF in hex, 37777777777 in octal, 32 ones in binary.
			StringAssert.Contains("Hexadecimal : FFFFFFFF\nOctal : 37777777777\nBinary : " + new string('1', 32), Evaluate(false));
			// parent.Options is shared by every test, so the size is put back in finally.
			parent.Options.NumberSize = NumberSize.Bits_8;
			try
			{
				// At 8 bits the same -1 shows as FF.
				StringAssert.Contains("Hexadecimal : FF\n", Evaluate(false));
			}
			finally
			{
				parent.Options.NumberSize = NumberSize.Bits_32;
			}
		}

		private static string[] Row(ListViewItem item)
		{
			string[] row = new string[item.SubItems.Count];
			for (int i = 0; i < row.Length; i++)
				row[i] = item.SubItems[i].Text;
			return row;
		}

		[Test]
		public void EvaluateListsErrorsWithLineAndColumnAndEnterSelectsThem()
		{
			// The caret at 5 lies in "2 $ 3", the third line, where "$" is at column 3 and offset
			// 5 of the whole text.
			Type("1\n\n2 $ 3", 5);
			// An invalid token stops evaluation: the results stay empty and the light turns red.
			Assert.AreEqual("", Evaluate(false));
			Assert.AreEqual(StatusBarSemaphoreEnum.Red, child.StatusBarSuccess);
			ListView errors = TestLayout.Field<ListView>(child, "errors");
			Assert.AreEqual(new string[] { Strings.Get("error.invalid.token"), "3", "3", "5", "1" }, Row(errors.Items[0]));
			// Enter on an error row selects that single character in the expressions box.
			TestLayout.Call(child, "errors_KeyDown", errors, new KeyEventArgs(Keys.Enter));
			Assert.AreEqual(5, Expressions(child).SelectionStart);
			Assert.AreEqual("$", Expressions(child).SelectedText);

			TestLayout.Field<TabControl>(child, "tabControl").SelectedIndex = 1;
			ListView tokens = TestLayout.Field<ListView>(child, "tokens");
			tokens.Items[1].Selected = true;
			// Enter on a token row selects the token's text, here 3.
			TestLayout.Call(child, "tokens_KeyDown", tokens, new KeyEventArgs(Keys.Enter));
			Assert.AreEqual("3", Expressions(child).SelectedText);
		}

		[Test]
		public void ExplainShowsEveryStep()
		{
			Type("2 + 3 * 4", 0);
			// Each step is listed, with the product worked out before the sum.
			Assert.AreEqual("2 + 3 * 4\n2 + 12\n14\n", Evaluate(true));
		}

		[Test]
		public void SelectPicksTheExpressionAtTheCaret()
		{
			// Blank lines separate expressions; offset 6 falls inside 2+2.
			Type("1+1\n\n2+2\n\n3+3", 6);
			parent.menuSelect_Click(null, EventArgs.Empty);
			Assert.AreEqual("2+2", Expressions(child).SelectedText);
		}
		#endregion

		#region Builder
		/// <summary>
		/// Each name is looked up among the current node's children. A name that is not found
		/// leaves node where it was, so a wrong path returns the last folder matched.
		/// </summary>
		private TreeNode BuilderNode(params string[] path)
		{
			TreeNode node = TestLayout.Field<TreeView>(parent, "builder").Nodes[0];
			foreach (string name in path)
				foreach (TreeNode n in node.Nodes)
					if (n.Text == name)
					{
						node = n;
						break;
					}
			return node;
		}

		[Test]
		public void BuilderInsertsItemsWithTheirPlaceholders()
		{
			TreeView builder = TestLayout.Field<TreeView>(parent, "builder");
			// pow inserts two ? placeholders, sum inserts (...) for its variable arguments, and pi
			// inserts its bare name.
			foreach (TreeNode node in new TreeNode[] { BuilderNode("Functions", "Exponential", "pow"), BuilderNode("Functions", "Other", "sum"), BuilderNode("Variables", "Constants", "pi") })
			{
				builder.SelectedNode = node;
				TestLayout.Call(parent, "InsertToken");
				Expressions(child).AppendText(" ");
			}
			// Enter or a double-click with no node selected inserts nothing.
			builder.SelectedNode = null;
			TestLayout.Call(parent, "InsertToken");
			Assert.AreEqual("pow( ?, ? ) sum(...) pi ", Expressions(child).Text);
		}

		[Test]
		public void BuilderDragAcceptsOnlyAFolderOfTheItemsOwnTree()
		{
			TreeNode other = BuilderNode("Functions", "Other");
			// The new function becomes the last node of the Other folder.
			TestLayout.Call(parent, "AddNewFunction", other, "twice", "1", "twice(x)", "@1 * 2");
			TreeNode twice = other.Nodes[other.Nodes.Count - 1];
			try
			{
				// This data has the same shape that builder_ItemDrag hands to DoDragDrop: the node
				// and its subtree.
				DataObject sin = new DataObject(new object[] { BuilderNode("Functions", "Trigonometric", "sin"), Subtree.Function });
				TreeNode root = TestLayout.Field<TreeView>(parent, "builder").Nodes[0];
				// Another folder of the same tree; a function; the root; empty space; a drag
				// from outside the program.
				Assert.AreEqual(new DragDropEffects[] { DragDropEffects.Copy, DragDropEffects.None, DragDropEffects.None, DragDropEffects.None, DragDropEffects.None },
					new DragDropEffects[] { DragOver(sin, other), DragOver(sin, twice), DragOver(sin, root), DragOver(sin, null), DragOver(new DataObject("text"), other) });
			}
			finally
			{
				TestLayout.Field<TreeView>(parent, "builder").SelectedNode = twice;
				// Deleting through the handler in finally removes twice even when an assertion
				// fails.
				TestLayout.Call(parent, "Delete_Click", null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The effect that the builder answers for data dragged over node, or below the last
		/// node when node is null; the effect passed in is the one left by the node before.
		/// </summary>
		private DragDropEffects DragOver(IDataObject data, TreeNode node)
		{
			TreeView builder = TestLayout.Field<TreeView>(parent, "builder");
			// With no node, the point is 5 pixels above the bottom of the tree, in the empty space
			// below the last node.
			Point p = new Point(5, builder.ClientSize.Height - 5);
			if (node != null)
			{
				node.EnsureVisible();
				// Just inside the left edge of the node's row, halfway down it.
				p = new Point(node.Bounds.X + 2, node.Bounds.Y + node.Bounds.Height / 2);
			}
			// DragEventArgs carries screen coordinates, so the point is converted to them.
			p = builder.PointToScreen(p);
			// Allowed and current effect are both Copy, so the handler must lower Effect to None
			// to refuse a drop.
			DragEventArgs e = new DragEventArgs(data, 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.Copy);
			TestLayout.Call(parent, "builder_DragOver", builder, e);
			return e.Effect;
		}

		[Test]
		public void DraggingAnItemIntoTheDocumentInsertsIt()
		{
			// The data and the effect that builder_ItemDrag hands to DoDragDrop.
			DataObject data = new DataObject(new object[] { BuilderNode("Variables", "Constants", "pi"), Subtree.Variable });
			DragEventArgs e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
			TestLayout.Call(Expressions(child), "OnDragEnter", e);
			// The drop goes ahead only if Copy survives the mask with AllowedEffect.
			Assert.AreEqual(DragDropEffects.Copy, e.Effect & e.AllowedEffect, "the drop would be refused");
			TestLayout.Call(Expressions(child), "OnDragDrop", e);
			Assert.AreEqual("pi", Expressions(child).Text);
		}

		[Test]
		public void BuilderAddsRenamesAndDeletesAVariable()
		{
			TreeNode constants = BuilderNode("Variables", "Constants");
			TestLayout.Call(parent, "AddNewVariable", constants, "g", "9.81", "gravity");
			// Adding a variable puts it in ToolBox at once.
			Assert.AreEqual("9.81", ToolBox.Instance.Variables["g"]);
			TreeNode node = constants.Nodes[constants.Nodes.Count - 1];
			// Calling the handler does not change the node, so the test sets its text as the tree
			// would after an accepted edit.
			TestLayout.Call(parent, "builder_AfterLabelEdit", null, new NodeLabelEditEventArgs(node, "grav"));
			node.Text = "grav";
			Assert.AreEqual("9.81", ToolBox.Instance.Variables["grav"]);
			// A fresh XmlParser reads the variables file, which shows the rename was written to
			// disk.
			Assert.AreEqual("9.81", new XmlParser(Paths.Variables).Values["grav"]);

			TestLayout.Field<TreeView>(parent, "builder").SelectedNode = node;
			TestLayout.Call(parent, "Delete_Click", null, EventArgs.Empty);
			Assert.IsNull(ToolBox.Instance.Variables["grav"]);
			Assert.IsFalse(new XmlParser(Paths.Variables).Values.Contains("grav"));
		}

		/// <summary>
		/// A name that starts with a digit, a name taken by a constant, and a value that is not a
		/// number are each refused, leaving Value null. Accepted values are normalised, so " 2.50 "
		/// becomes 2.5.
		/// </summary>
		[TestCase("1x", "2", null)]
		[TestCase("pi", "2", null)]
		[TestCase("y", "two", null)]
		[TestCase("y", "1/3", "1/3")]
		[TestCase("y", " 2.50 ", "2.5")]
		public void ItemDialogChecksNameAndValue(string name, string value, string accepted)
		{
			Item item = new Item(Subtree.Variable, "Add variable");
			TestLayout.Field<TextBox>(item, "tb_key").Text = name;
			TestLayout.Field<TextBox>(item, "tb_value").Text = value;
			// The OK handler checks the name and value; a refused entry leaves Value null.
			TestLayout.Call(item, "pb_ok_Click", null, EventArgs.Empty);
			Assert.AreEqual(accepted, item.Value);
			item.Dispose();
		}
		#endregion

		#region Options and About
		[Test]
		public void OptionsOkAppliesAndCancelRestores()
		{
			int builderWidth = parent.Options.BuilderWidth + 50;
			int expressionsHeight = parent.Options.ExpressionsHeight - 20;
			TestLayout.Answering(delegate(Form f)
			{
				// The property grid is the dialog's third control, and its SelectedObject holds
				// the options being edited.
				UserOptions options = (UserOptions) ((PropertyGrid) f.Controls[2]).SelectedObject;
				options.ExpressionsBackColor = Color.Yellow;
				// New sizes of the window and the document, with a new builder width and
				// expressions height.
				options.Size = options.Size + new Size(40, 30);
				options.BuilderWidth = builderWidth;
				options.ChildSize = options.ChildSize + new Size(30, 20);
				options.ExpressionsHeight = expressionsHeight;
				f.DialogResult = DialogResult.OK;
			}, delegate { parent.menuOptions_Click(null, EventArgs.Empty); });
			// OK applies the new values to the open document and to the builder.
			Assert.AreEqual(Color.Yellow, Expressions(child).BackColor);
			TreeView builder = TestLayout.Field<TreeView>(parent, "builder");
			Assert.AreEqual(new int[] { builderWidth, builderWidth }, new int[] { builder.Width, parent.Options.BuilderWidth });
			Assert.AreEqual(new int[] { expressionsHeight, expressionsHeight }, new int[] { Expressions(child).Height, parent.Options.ExpressionsHeight });

			TestLayout.Answering(delegate(Form f)
			{
				PropertyGrid grid = (PropertyGrid) f.Controls[2];
				((UserOptions) grid.SelectedObject).ExpressionsBackColor = Color.Red;
				f.DialogResult = DialogResult.Cancel;
			}, delegate { parent.menuOptions_Click(null, EventArgs.Empty); });
			// After Cancel the red set in the grid is discarded and the options keep yellow.
			Assert.AreEqual(Color.Yellow, parent.Options.ExpressionsBackColor);

			parent.menuSaveOptions_Click(null, EventArgs.Empty);
			// Loading the saved file back shows that the colour and the font name were written.
			UserOptions saved = (UserOptions) OptionsUtil.Load(Paths.Options, typeof(UserOptions));
			Assert.AreEqual(Color.Yellow, saved.ExpressionsBackColor);
			Assert.AreEqual(parent.Options.ExpressionsFont.Name, saved.ExpressionsFont.Name);
		}

		[Test]
		public void AboutShowsTheUnregisteredState()
		{
			string license = null;
			bool buy = false;
			TestLayout.Answering(delegate(Form f)
			{
				// Both controls are read while the dialog is still open, inside the timer's
				// answer.
				license = TestLayout.Field<Label>(f, "lb_license").Text;
				buy = TestLayout.Field<Button>(f, "pb_buy").Visible;
				f.DialogResult = DialogResult.OK;
			}, delegate { parent.menuAbout_Click(null, EventArgs.Empty); });
			Assert.AreEqual(Strings.Get("about.label3"), license);
			Assert.IsTrue(buy);
		}
		#endregion
	}
}
