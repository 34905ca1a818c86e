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

		// Mono's FormatSpecified.BackColor
		private const int FormatSpecifiedBackColor = 2;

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
			// Mono gives no font for a selection that mixes fonts: the font bits stay cleared.
			Font font = selection ? box.SelectionFont : box.Font;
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
			Color back = Color.Empty;
			if (!selection || SelectionBackColor(box, out back))
			{
				fmt.dwMask |= CFM_BACKCOLOR;
				if (back.IsEmpty)
				{
					fmt.dwEffects |= CFM_BACKCOLOR;
				}
				else
				{
					fmt.crBackColor = ColorTranslator.ToWin32(back);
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
				// Each run of one font keeps what the message does not set. The runs go from the
				// end, as Mono can lose the format of the text after a run that it formats.
				for (int end = start + length, run; end > start; end = run)
				{
					box.Select(end - 1, 1);
					Font font = box.SelectionFont;
					for (run = end - 1; run > start; run--)
					{
						box.Select(run - 1, 1);
						if (!font.Equals(box.SelectionFont))
						{
							break;
						}
					}
					box.Select(run, end - run);
					box.SelectionFont = Changed(font, fmt);
					Streamline(box);
				}
				box.Select(start, length);
			}
			if ((fmt.dwMask & CFM_BACKCOLOR) != 0)
			{
				bool automatic = (fmt.dwEffects & CFM_BACKCOLOR) != 0;
				SetSelectionBackColor(box, automatic ? Color.Empty : ColorTranslator.FromWin32(fmt.crBackColor));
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

		#region Back colour

		// Mono's SelectionBackColor only keeps the value last set. The colour drawn is each text
		// run's (LineTag's) BackColor, which only Mono's internal Document reads and formats, as
		// its own SelectionColor does for the fore colour; Color.Empty is the automatic background.

		/// <summary>
		/// False when the selection mixes back colours.
		/// </summary>
		private static bool SelectionBackColor(RichTextBox box, out Color color)
		{
			object document = Member(box, "document");
			object start = Member(document, "selection_start");
			object end = Member(document, "selection_end");
			int first = (int) Member(start, "pos") + (box.SelectionLength > 0 ? 1 : 0);
			object tag = Call(Member(start, "line"), "FindTag", first);
			object last = box.SelectionLength > 0 ? Call(Member(end, "line"), "FindTag", Member(end, "pos")) : tag;
			bool found = false;
			color = Color.Empty;
			for (; tag != null; tag = Call(document, "NextTag", tag))
			{
				// Formatting leaves empty runs behind; they colour nothing.
				if ((int) Member(tag, "Length") > 0)
				{
					Color back = (Color) Member(tag, "BackColor");
					if (found && !back.Equals(color))
					{
						return false;
					}
					color = back;
					found = true;
				}
				if (tag == last)
				{
					break;
				}
			}
			return true;
		}

		private static void SetSelectionBackColor(RichTextBox box, Color color)
		{
			object document = Member(box, "document");
			object start = Member(document, "selection_start");
			object end = Member(document, "selection_end");
			MethodInfo format = document.GetType().GetMethod("FormatText", Any);
			object specified = Enum.ToObject(format.GetParameters()[7].ParameterType, FormatSpecifiedBackColor);
			format.Invoke(document, new object[] { Member(start, "line"), (int) Member(start, "pos") + 1,
				Member(end, "line"), (int) Member(end, "pos") + 1, null, Color.Empty, color, specified });
			box.Invalidate();
		}

		/// <summary>
		/// Drops the empty runs that formatting leaves in the selection's lines, and joins runs of
		/// one format, as Mono's own editing does; its next formatting and selection trip on them.
		/// The caller selects again, so that the selection holds the runs that stay.
		/// </summary>
		private static void Streamline(RichTextBox box)
		{
			object document = Member(box, "document");
			int first = (int) Member(Member(Member(document, "selection_start"), "line"), "line_no");
			int last = (int) Member(Member(Member(document, "selection_end"), "line"), "line_no");
			for (int i = first; i <= last; i++)
			{
				Call(Call(document, "GetLine", i), "Streamline", Member(document, "Lines"));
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
