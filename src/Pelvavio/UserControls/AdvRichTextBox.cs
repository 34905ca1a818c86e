/*
 * Extends the WinForms rich text box with getters and setters for font size, background colour,
 * font face and bold, italic and underline, each for either the selection or the control's default
 * character format. Every public method forwards to a private worker taking a selection flag. The
 * worker fills a CHARFORMAT struct whose mask names the one attribute involved and sends it
 * through SendMessage as EM_SETCHARFORMAT or EM_GETCHARFORMAT. The wParam is SCF_SELECTION or
 * SCF_DEFAULT. Queries read the struct back after the call, and the mask tells whether the
 * selection was uniform.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Pelvavio.UserControls
{
    /// <summary>
    /// A RichTextBox that exposes character formatting of the selection and the default text.
    /// </summary>
    public class AdvRichTextBox : System.Windows.Forms.RichTextBox
    {
        
        #region Members
        
        // constants from richedit.h
        private const int EM_SETCHARFORMAT = 1092;
        /// <summary>
        /// These are WM_USER + 68 and WM_USER + 58, the rich edit messages that write and read
        /// character formatting.
        /// </summary>
        private const int EM_GETCHARFORMAT = 1082;
        
        #region Masks
        
        /// <summary>
        /// Mask bits go in dwMask to say which CHARFORMAT fields are meaningful; style bits use the
        /// same values in dwEffects for their on or off state.
        /// </summary>
        private const UInt32 CFM_FACE = 0x20000000;
        private const UInt32 CFM_BACKCOLOR = 0x04000000;
        private const UInt32 CFM_SIZE = 0x80000000;
        
        // style masks:
        private const int CFM_BOLD = 0x00000001;
        private const int CFM_ITALIC = 0x00000002;
        private const int CFM_UNDERLINE = 0x00000004;

        #endregion
        
        // wParam flags:
        private const int SCF_DEFAULT = 0x0000;
        /// <summary>
        /// SCF_DEFAULT addresses the control's default format; SCF_SELECTION addresses the current
        /// selection, or the insertion point when nothing is selected.
        /// </summary>
        private const int SCF_SELECTION = 0x0001;
        
        /// <summary>
        /// Holds child components so Dispose can release them along with the control.
        /// </summary>
        private System.ComponentModel.Container components = null;
        
        #endregion

        #region Construction and disposal

        public AdvRichTextBox()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion

        #region CHARFORMAT Struct

        // This is an interop struct that will be used to access the native
        // CHARFORMAT struct of the rich edit control
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct CHARFORMAT
        {
            /// <summary>
            /// Must be set to Marshal.SizeOf before each send, so the control knows the struct's
            /// size and which trailing fields it may use.
            /// </summary>
            public int cbSize;
            public UInt32 dwMask;
            public UInt32 dwEffects;
            public int yHeight;
            public int yOffset;
            public int crTextColor;
            public byte bCharSet;
            public byte bPitchAndFamily;
            /// <summary>
            /// Fixed at 32 characters to match the native inline face name buffer; the array must
            /// have exactly this length when marshalled.
            /// </summary>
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
        
        #region SendMessage Interop
        
        // The native function to send the message
        [DllImport("user32", CharSet=CharSet.Auto)]
        private static extern int SendMessage(
            HandleRef hWnd, 
            int msg, 
            int wParam, 
            ref CHARFORMAT lp);
        
        #endregion
        
        #region Message marshalling
        
        /// <summary>
        /// Sends a format message to the native control
        /// </summary>
        private void SetCharFormatMessage(
                                ref CHARFORMAT fmt, 
                                int what)
        {
            // Reading Handle creates the native window if needed, and HandleRef keeps this control
            // alive for the duration of the native call; the return value is not used.
            SendMessage(new HandleRef(this, Handle), 
                EM_SETCHARFORMAT, 
                what, 
                ref fmt);
        }
        
        /// <summary>
        /// Sends a query message to the native control
        /// </summary>
        private void GetCharFormatMessage(
            ref CHARFORMAT fmt, 
            int what)
        {
            SendMessage(new HandleRef(this, Handle), 
                EM_GETCHARFORMAT, 
                what, 
                ref fmt);
        }
        
        private void SetCharFormatMessageDefault(ref CHARFORMAT fmt)
        {
            SetCharFormatMessage(ref fmt, SCF_DEFAULT);
        }

        private void SetCharFormatMessageSelection(ref CHARFORMAT fmt)
        {
            SetCharFormatMessage(ref fmt, SCF_SELECTION);
        }

        private void GetCharFormatMessageDefault(ref CHARFORMAT fmt)
        {
            GetCharFormatMessage(ref fmt, SCF_DEFAULT);
        }

        private void GetCharFormatMessageSelection(ref CHARFORMAT fmt)
        {
            GetCharFormatMessage(ref fmt, SCF_SELECTION);
        }
        #endregion
        
        #region Height Properties

        private int GetHeight(bool selection)
        {
            CHARFORMAT fmt = new CHARFORMAT();
            // Only the size bit is requested, so the control fills yHeight and reports in dwMask
            // whether the size was uniform.
            fmt.cbSize = Marshal.SizeOf(fmt);
            fmt.dwMask = CFM_SIZE;

            if (selection) 
                this.GetCharFormatMessageSelection(ref fmt);
            else
                this.GetCharFormatMessageDefault(ref fmt);

            // yHeight is in twips, 20 per point, so 240 returns 12; integer division truncates, so
            // 230 returns 11.
            return fmt.yHeight / 20;
        }
        
        public int GetSelectionHeight()
        {
            return this.GetHeight(true);
        }
        
        public int GetDefaultHeight()
        {
            return this.GetHeight(false);
        }

        private void SetHeight(int height, bool selection)
        {
            CHARFORMAT fmt = new CHARFORMAT();
            fmt.cbSize = Marshal.SizeOf(fmt);
            fmt.dwMask = CFM_SIZE;
            // Points to twips: a height of 12 is sent as 240.
            fmt.yHeight = height * 20;

            if (selection)
                this.SetCharFormatMessageSelection(ref fmt);
            else
                this.SetCharFormatMessageDefault(ref fmt);    
        }

        public void SetSelectionHeight(int height)
        {
            this.SetHeight(height, true);
        }

        public void SetDefaultHeight(int height)
        {
            this.SetHeight(height, false);
        }
        #endregion
        #region BackColor Properties
        public void SetDefaultBackColor(Color c)
        {
            this.SetBackColor(c, false);
        }

        public void SetSelectionBackColor(Color c)
        {
            this.SetBackColor(c, true);
        }
        private void SetBackColor(Color c, bool selection)
        {
            CHARFORMAT fmt = new CHARFORMAT();
            fmt.cbSize = Marshal.SizeOf(fmt);
            fmt.dwMask = CFM_BACKCOLOR;
            // An empty colour sets the effect bit that shares CFM_BACKCOLOR's value, asking for
            // the automatic background instead of a fixed colour.
            if (c.IsEmpty)
                fmt.dwEffects = CFM_BACKCOLOR; 
            else
                fmt.crBackColor = ColorTranslator.ToWin32(c);
            if (selection)
                this.SetCharFormatMessageSelection(ref fmt);
            else
                this.SetCharFormatMessageDefault(ref fmt);  
        }

        public Color GetDefaultBackColor()
        {
            return this.GetBackColor(false);
        }
        public Color GetSelectionBackColor()
        {
            return this.GetBackColor(true);
        }
        private Color GetBackColor(bool selection)
        {
            CHARFORMAT fmt = new CHARFORMAT();
            fmt.cbSize = Marshal.SizeOf(fmt);
            
            if (selection) 
                this.GetCharFormatMessageSelection(ref fmt);
            else
                this.GetCharFormatMessageDefault(ref fmt);

            // A cleared mask bit means the background is not uniform over the range, reported as
            // Color.Empty.
            if ((fmt.dwMask & CFM_BACKCOLOR) == 0)
                return Color.Empty;

            // Automatic background has no stored colour, so the control's own BackColor stands in
            // for it.
            if ((fmt.dwEffects & CFM_BACKCOLOR) == CFM_BACKCOLOR)
                return this.BackColor; 
            
            // Converts the COLORREF back; SetBackColor writes it with ColorTranslator.ToWin32, so
            // the pair round-trips.
            return ColorTranslator.FromWin32(fmt.crBackColor); 
        }
        #endregion
        #region Fonts
        
        public void SetSelectionFont(string font)
        {
            this.SetFont(font, true);
        }

        public void SetDefaultFont(string font)
        {
            this.SetFont(font, false);
        }

        private void SetFont(string font, bool selection)
        {
            CHARFORMAT fmt = new CHARFORMAT();
            fmt.cbSize = Marshal.SizeOf(fmt);
            fmt.dwMask = CFM_FACE;
            // we must convert the string into a char array:
            char[] charray = new char[32];
            for (int i=0; i<font.Length; i++)
                charray[i] = font[i];
            fmt.szFaceName = charray;

            if (selection)
                this.SetCharFormatMessageSelection(ref fmt);
            else
                this.SetCharFormatMessageDefault(ref fmt);
        }
        #endregion
        #region Styles
        private int GetState(UInt32 mask)
        {
            CHARFORMAT fmt = new CHARFORMAT();
            fmt.cbSize = Marshal.SizeOf(fmt);
            // dwMask is left zero. After the query, the code reads its bits as the attributes that
            // are uniform across the selection.
            this.GetCharFormatMessageSelection(ref fmt);

            // Returns -1 when the attribute differs within the selection, 1 when it is set
            // throughout and 0 when it is uniformly clear.
            if ((fmt.dwMask & mask) != mask) 
                return -1;

            if ((fmt.dwEffects & mask) == mask)
                return 1;

            return 0;
        }
        public bool HeightConsistent()
        {
            // Only the mask test matters here; a uniform size yields 0 or 1 depending on an
            // unrelated effect bit, and either counts as consistent.
            if(this.GetState(CFM_SIZE)!=-1)
                return true;
            else
                return false;
        }
        public bool FontConsistent()
        {
            if(this.GetState(CFM_FACE)!=-1)
                return true;
            else
                return false;
        }
        public int GetBoldState()
        {
            return this.GetState(CFM_BOLD);
        }
    
        public int GetItalicState()
        {
            return this.GetState(CFM_ITALIC);
        }

        public int GetUnderlineState()
        {
            return this.GetState(CFM_UNDERLINE);
        }

        public void SetSelectionBoldOn()
        {
            this.ApplyStyle(CFM_BOLD, true, true);
        }

        public void SetSelectionBoldOff()
        {
            this.ApplyStyle(CFM_BOLD, false, true);
        }

    
        public void SetSelectionItalicOn()
        {
            this.ApplyStyle(CFM_ITALIC, true, true);
        }

        public void SetSelectionItalicOff()
        {
            this.ApplyStyle(CFM_ITALIC, false, true);
        }

        public void SetSelectionUnderlineOn()
        {
            this.ApplyStyle(CFM_UNDERLINE, true, true);
        }

        public void SetSelectionUnderlineOff()
        {
            this.ApplyStyle(CFM_UNDERLINE, false, true);
        }
        public void SetDefaultBoldOn()
        {
            this.ApplyStyle(CFM_BOLD, true, false);
        }

        public void SetDefaultBoldOff()
        {
            this.ApplyStyle(CFM_BOLD, false, false);
        }

    
        public void SetDefaultItalicOn()
        {
            this.ApplyStyle(CFM_ITALIC, true, false);
        }

        public void SetDefaultItalicOff()
        {
            this.ApplyStyle(CFM_ITALIC, false, false);
        }

        public void SetDefaultUnderlineOn()
        {
            this.ApplyStyle(CFM_UNDERLINE, true, false);
        }

        public void SetDefaultUnderlineOff()
        {
            this.ApplyStyle(CFM_UNDERLINE, false, false);
        }
        private void ApplyStyle(UInt32 style, bool on, bool selection)
        {
            CHARFORMAT fmt = new CHARFORMAT();
            
            fmt.cbSize = Marshal.SizeOf(fmt);
            // Naming only this style in dwMask leaves every other attribute untouched.
            fmt.dwMask = style;
            // fmt is freshly zeroed, so turning on sets the bit; turning off ANDs zero with the
            // style and leaves it clear. Bold on sends mask 1 with effects 1; bold off sends mask
            // 1 with effects 0.
            if (on)
                fmt.dwEffects |= style;
            else
                fmt.dwEffects &= style;
            
            if (selection)
                this.SetCharFormatMessageSelection(ref fmt);
            else
                this.SetCharFormatMessageDefault(ref fmt);
        }
        #endregion

    }
}
