using System.Drawing;

namespace Calc
{
	/// <summary>
	/// Defines font with properties which can be serialized
	/// </summary>
	public struct MyFont
	{
		/// <summary>
		/// Public fields so XmlSerializer writes each one; Name must be set or building the Font
		/// fails.
		/// </summary>
		public string Name;
		public float Size;
		public GraphicsUnit Unit;
		public bool Bold;
		public byte GdiCharSet;
		public bool GdiVerticalFont;
		public bool Italic;
		public bool Strikeout;
		public bool Underline;
	}
}
