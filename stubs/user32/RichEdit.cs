// Stand-in for the Windows rich-edit control's answers to EM_GETCHARFORMAT and EM_SETCHARFORMAT,
// which AdvRichTextBox sends through user32's SendMessage. Under Mono, sendmessage.c hands each
// such call on to SendMessage below, which reads and writes the character format of Mono's own
// RichTextBox. Built into Calc.exe only where the OS is not Windows.
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Stubs.User32
{
	public class RichEdit
	{
		#region Members

		private const int EM_SETCHARFORMAT = 1092;
		private const int EM_GETCHARFORMAT = 1082;
		private const int SCF_SELECTION = 0x0001;

		private const UInt32 CFM_BOLD = 0x00000001;
		private const UInt32 CFM_ITALIC = 0x00000002;
		private const UInt32 CFM_UNDERLINE = 0x00000004;
		private const UInt32 CFM_BACKCOLOR = 0x04000000;
		private const UInt32 CFM_FACE = 0x20000000;
		private const UInt32 CFM_SIZE = 0x80000000;
		private const UInt32 CFM_FONT = CFM_BOLD | CFM_ITALIC | CFM_UNDERLINE | CFM_FACE | CFM_SIZE;

		// Mono's FormatSpecified.BackColor and .Font
		private const int FormatSpecifiedBackColor = 2;
		private const int FormatSpecifiedFont = 4;

		private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		#endregion

		#region CHARFORMAT Struct

		// The same declaration as AdvRichTextBox's, so both marshal the same layout.
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct CHARFORMAT
		{
			public int cbSize;
			public UInt32 dwMask;
			public UInt32 dwEffects;
			public int yHeight;
			public int yOffset;
			public int crTextColor;
			public byte bCharSet;
			public byte bPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValArray,
			SizeConst=32)]
			public char[] szFaceName;
			public Int16 wWeight;
			public Int16 sSpacing;
			public int crBackColor;
			public int LCID;
			public UInt32 dwReserved;
			public Int16 sStyle;
			public Int16 wKerning;
			public byte bUnderlineType;
			public byte bAnimation;
			public byte bRevAuthor;
		}

		#endregion

		#region Messages

		/// <summary>
		/// Called by sendmessage.c. Answers the two character format messages on the RichTextBox
		/// of hWnd, on the selection for SCF_SELECTION and on the control's default otherwise.
		/// </summary>
		public static int SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam)
		{
			RichTextBox box = Control.FromHandle(hWnd) as RichTextBox;
			if (box == null || (msg != EM_GETCHARFORMAT && msg != EM_SETCHARFORMAT))
			{
				return 0;
			}
			CHARFORMAT fmt = (CHARFORMAT) Marshal.PtrToStructure(lParam, typeof(CHARFORMAT));
			bool selection = (wParam & SCF_SELECTION) != 0;
			if (msg == EM_SETCHARFORMAT)
			{
				SetCharFormat(box, selection, fmt);
				return 1;
			}
			GetCharFormat(box, selection, ref fmt);
			Marshal.StructureToPtr(fmt, lParam, false);
			return (int) fmt.dwMask;
		}

		private static void GetCharFormat(RichTextBox box, bool selection, ref CHARFORMAT fmt)
		{
			// A selection that mixes fonts has none: the font bits stay cleared.
			Font font = selection ? (Font) Selected(box, "Font") : box.Font;
			fmt.dwMask = 0;
			fmt.dwEffects = 0;
			if (font != null)
			{
				fmt.dwMask = CFM_FONT;
				fmt.dwEffects = (font.Bold ? CFM_BOLD : 0) | (font.Italic ? CFM_ITALIC : 0) | (font.Underline ? CFM_UNDERLINE : 0);
				fmt.yHeight = (int) Math.Round(font.SizeInPoints * 20);
				fmt.szFaceName = new char[32];
				font.Name.CopyTo(0, fmt.szFaceName, 0, Math.Min(font.Name.Length, 31));
			}
			object back = selection ? Selected(box, "BackColor") : Color.Empty;
			if (back != null)
			{
				fmt.dwMask |= CFM_BACKCOLOR;
				if (((Color) back).IsEmpty)
				{
					fmt.dwEffects |= CFM_BACKCOLOR;
				}
				else
				{
					fmt.crBackColor = ColorTranslator.ToWin32((Color) back);
				}
			}
		}

		private static void SetCharFormat(RichTextBox box, bool selection, CHARFORMAT fmt)
		{
			if (!selection)
			{
				if ((fmt.dwMask & CFM_FONT) != 0)
				{
					box.Font = Changed(box.Font, fmt);
				}
				return;
			}
			int start = box.SelectionStart;
			// Mono's SelectionLength can count more than is selected, as across a line break.
			int length = box.SelectedText.Length;
			if ((fmt.dwMask & CFM_FONT) != 0)
			{
				// Each run of one font keeps what the message does not set.
				for (int end = start + length, run; end > start; end = run)
				{
					box.Select(end - 1, 1);
					Font font = (Font) Selected(box, "Font");
					for (run = end - 1; run > start; run--)
					{
						box.Select(run - 1, 1);
						if (!font.Equals(Selected(box, "Font")))
						{
							break;
						}
					}
					box.Select(run, end - run);
					Format(box, Changed(font, fmt), Color.Empty, FormatSpecifiedFont);
					Streamline(box);
				}
				box.Select(start, length);
			}
			if ((fmt.dwMask & CFM_BACKCOLOR) != 0)
			{
				bool automatic = (fmt.dwEffects & CFM_BACKCOLOR) != 0;
				Format(box, null, automatic ? Color.Empty : ColorTranslator.FromWin32(fmt.crBackColor), FormatSpecifiedBackColor);
				Streamline(box);
				box.Select(start, length);
			}
		}

		/// <summary>
		/// The font with the attributes of fmt's mask taken from fmt.
		/// </summary>
		private static Font Changed(Font font, CHARFORMAT fmt)
		{
			FontStyle style = font.Style;
			style = Changed(style, FontStyle.Bold, CFM_BOLD, fmt);
			style = Changed(style, FontStyle.Italic, CFM_ITALIC, fmt);
			style = Changed(style, FontStyle.Underline, CFM_UNDERLINE, fmt);
			string face = font.Name;
			if ((fmt.dwMask & CFM_FACE) != 0)
			{
				face = new string(fmt.szFaceName);
				face = face.Substring(0, (face + "\0").IndexOf('\0'));
			}
			float size = (fmt.dwMask & CFM_SIZE) != 0 ? fmt.yHeight / 20f : font.SizeInPoints;
			return new Font(face, size, style);
		}

		private static FontStyle Changed(FontStyle style, FontStyle bit, UInt32 mask, CHARFORMAT fmt)
		{
			if ((fmt.dwMask & mask) == 0)
			{
				return style;
			}
			return (fmt.dwEffects & mask) != 0 ? style | bit : style & ~bit;
		}

		#endregion

		#region Text runs

		// Mono's SelectionBackColor only keeps the value last set. The colour drawn is each text
		// run's (LineTag's) BackColor, which only Mono's internal Document reads and formats, as
		// its own SelectionColor does for the fore colour; Color.Empty is the automatic background.
		// The font is read and set on the runs too.

		/// <summary>
		/// The Font or BackColor of the runs that hold the selection, or of the run before the
		/// caret; null where they differ. Mono's own SelectionFont reads the wrong run at the end
		/// of the text.
		/// </summary>
		private static object Selected(RichTextBox box, string name)
		{
			object document = Member(box, "document");
			object start = Member(document, "selection_start");
			object end = Member(document, "selection_end");
			object startLine = Member(start, "line");
			bool selected = box.SelectedText.Length > 0;
			// Counted from 1 on their lines: the first character selected and the one after the
			// last, or for a caret the one before it (the first one at a line's start).
			int line = (int) Member(startLine, "line_no");
			int first = Math.Max((int) Member(start, "pos") + (selected ? 1 : 0), 1);
			int last = selected ? (int) Member(Member(end, "line"), "line_no") : line;
			int after = selected ? (int) Member(end, "pos") + 1 : first + 1;
			object value = null;
			for (object tag = Member(startLine, "tags"); tag != null; tag = Call(document, "NextTag", tag))
			{
				int on = (int) Member(Member(tag, "Line"), "line_no");
				if (on > last || (on == last && (int) Member(tag, "Start") >= after))
				{
					break;
				}
				// Formatting leaves empty runs behind; they hold nothing.
				if ((on > line || (int) Member(tag, "End") > first) && (int) Member(tag, "Length") > 0)
				{
					object run = Member(tag, name);
					if (value != null && !value.Equals(run))
					{
						return null;
					}
					value = run;
				}
			}
			// An empty line holds only an empty run.
			return value ?? Member(Member(startLine, "tags"), name);
		}

		/// <summary>
		/// Sets the font or the back colour of the selection, as Mono's own SelectionFont does. Where
		/// the selection ends on a later line, Mono's Document.FormatText formats one character
		/// more there than it is given, so it is given one less.
		/// </summary>
		private static void Format(RichTextBox box, Font font, Color back, int formatSpecified)
		{
			object document = Member(box, "document");
			object start = Member(document, "selection_start");
			object end = Member(document, "selection_end");
			object startLine = Member(start, "line");
			int endPos = (int) Member(end, "pos") + (startLine == Member(end, "line") ? 1 : 0);
			MethodInfo format = document.GetType().GetMethod("FormatText", Any);
			object specified = Enum.ToObject(format.GetParameters()[7].ParameterType, formatSpecified);
			format.Invoke(document, new object[] { startLine, (int) Member(start, "pos") + 1,
				Member(end, "line"), endPos, font, Color.Empty, back, specified });
			// Lays the lines out again for the new font and repaints them.
			document.GetType().GetMethod("UpdateView", Any, null, new Type[] { startLine.GetType(), typeof(int) }, null)
				.Invoke(document, new object[] { startLine, 0 });
		}

		/// <summary>
		/// Drops the empty runs that formatting leaves in the selection's lines, and joins runs
		/// whose font, colour and back colour agree; Mono's next formatting and selection trip on
		/// them. Mono's own Line.Streamline joins runs whatever their back colours. The caller
		/// selects again, so that the selection holds the runs that stay.
		/// </summary>
		private static void Streamline(RichTextBox box)
		{
			object document = Member(box, "document");
			int first = (int) Member(Member(Member(document, "selection_start"), "line"), "line_no");
			int last = (int) Member(Member(Member(document, "selection_end"), "line"), "line_no");
			for (int i = first; i <= last; i++)
			{
				object tag = Member(Call(document, "GetLine", i), "tags");
				for (object next = Member(tag, "Next"); next != null; next = Member(tag, "Next"))
				{
					// An empty run takes its neighbour's format, so that the two join; as in
					// Mono's own, the text's last run stays, even when empty.
					if ((int) Member(tag, "Length") == 0)
					{
						Call(tag, "CopyFormattingFrom", next);
					}
					else if ((int) Member(next, "Length") == 0 && (Member(next, "Next") != null || i < (int) Member(document, "Lines")))
					{
						Call(next, "CopyFormattingFrom", tag);
					}
					if (!tag.Equals(next) || !Member(tag, "BackColor").Equals(Member(next, "BackColor")))
					{
						tag = next;
					}
					else
					{
						Call(tag, "Combine", next);
					}
				}
			}
		}

		private static object Member(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, Any | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return field.GetValue(o);
				}
				PropertyInfo property = t.GetProperty(name, Any | BindingFlags.DeclaredOnly);
				if (property != null)
				{
					return property.GetValue(o, null);
				}
			}
			throw new MissingMemberException(o.GetType().Name, name);
		}

		private static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, Any).Invoke(o, args);
		}

		#endregion
	}
}
