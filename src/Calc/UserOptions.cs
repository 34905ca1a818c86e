/*
 * Holds the calculator's window layout, colors, fonts, numeric modes, hotkey and license settings
 * in a form that XmlSerializer can read and write and a property grid can edit. Font and Color
 * members are marked XmlIgnore and reach the XML through the Xml* proxy properties instead: fonts
 * go through the MyFont struct and colors go through strings. Browsable(false) keeps those proxies
 * out of the grid. The filtered GetProperties wraps each property in MyPropertyDescriptor so the
 * grid shows localized names, and Clone gives a shallow copy.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using Pelvavio.Mathematics;


namespace Calc
{
	/// <summary>
	/// Class used for loading/saving user options(settings)
	/// </summary>
	public class UserOptions : ICloneable, ICustomTypeDescriptor
	{
		private Point location;
		//size of main window
		private Size size;
		//size of results/expressions
		private Size childSize;
		//width of expression builder
		private int builderWidth;
		//height of expressions window
		private int expressionsHeight;
		private Color expressionsBackColor;
		private Color resultsBackColor;
		private DegRadGrad angularMode;
		private NumberSize numberSize;
		/// <summary>
		/// Both fonts must be set before saving, because the XmlExpressionsFont and XmlResultsFont
		/// getters dereference them without a null check.
		/// </summary>
		private Font expressionsFont;
		private Font resultsFont;
		private bool history;
		private bool maximized;
		private Hotkeys key;
		private bool ctrl;
		private bool alt;
		private bool shift;
		private bool windows;
		//license information
		private string licenseName;
		private string licenseKey;


		/// <summary>
		/// Category names become part of the localization key in MyPropertyDescriptor, so renaming
		/// a category needs a matching "PropertyGrid.Category." string.
		/// </summary>
		[Category("License")]
		public string LicenseName { get{ return licenseName; } set{ licenseName = value; } }

		[Category("License")]
		public string LicenseKey { get{ return licenseKey; } set{ licenseKey = value; } }

		//hotkey
		[Category("Hotkey")]
		public Hotkeys Key { get{ return key; } set{ key = value; } }

		[Category("Hotkey")]
		public bool Ctrl { get{ return ctrl; } set{ ctrl = value; } }

		[Category("Hotkey")]
		public bool Alt { get{ return alt; } set{ alt = value; } }

		[Category("Hotkey")]
		public bool Shift { get{ return shift; } set{ shift = value;} }

		[Category("Hotkey")]
		public bool Windows { get{ return windows; } set{ windows = value; } }

		//do not serialize fonts, serialize only as required
		[XmlIgnore]
		[Category("Font")]
		public Font ExpressionsFont { get{ return expressionsFont; } set{ expressionsFont = value; } }

		[XmlIgnore]
		[Category("Font")]
		public Font ResultsFont{ get{ return resultsFont; } set{ resultsFont = value; } }


		[Category("Main")]
		public Point Location { get{ return location; } set{ location = value; } }
	
		[Category("Main")]
		public int BuilderWidth { get{ return builderWidth; } set{ builderWidth = value; } }

		[Category("Child")]
		public int ExpressionsHeight { get{ return expressionsHeight; } set{ expressionsHeight = value; } }

		[Category("Main")]
		public Size Size { get{ return size; } set { size = value; } }

		[Category("Child")]
		public Size ChildSize { get{ return childSize; } set { childSize = value; } }

		[Category("Numeric")]
		public DegRadGrad AngularMode { get{ return angularMode; } set{ angularMode = value; } }

		[Category("Misc")]
		public bool History { get { return history; } set { history = value; } }

		[Category("Child")]
		public bool Maximized { get { return maximized; } set{ maximized = value; } }

		[Category("Numeric")]
		public NumberSize NumberSize { get { return numberSize; } set { numberSize = value; } }

		//do not serialize colors, serialize them as strings
		[XmlIgnore]
		[Category("Color")]
		public Color ExpressionsBackColor { get { return expressionsBackColor; } set { expressionsBackColor = value; } }

		[XmlIgnore]
		[Category("Color")]
		public Color ResultsBackColor { get { return resultsBackColor; } set { resultsBackColor = value; } }


		//serialize/deserialize
		#region Serialize/Deserialize MyFont
		[XmlElement("ExpressionsFont")]
		[Browsable(false)]
		public MyFont XmlExpressionsFont
		{
			// Copies each Font property into the serializable MyFont struct, which XmlSerializer
			// writes as the ExpressionsFont element.
			get { return new MyFont{ Name=expressionsFont.Name, Size=expressionsFont.Size, Unit=expressionsFont.Unit, 
									 Bold=expressionsFont.Bold, GdiCharSet=expressionsFont.GdiCharSet, GdiVerticalFont=expressionsFont.GdiVerticalFont,
									 Italic=expressionsFont.Italic, Strikeout=expressionsFont.Strikeout, Underline=expressionsFont.Underline }; }

			// Rebuilds the FontStyle flags from the four booleans; for example, Bold and Underline
			// set gives Bold | Underline. Then it creates a new Font with the stored name, size,
			// unit, charset and vertical flag.
			set { MyFont font = value;
				  FontStyle style = FontStyle.Regular;
				  if( font.Bold ) style = (style | FontStyle.Bold);
				  if( font.Italic ) style = (style | FontStyle.Italic );
				  if( font.Strikeout ) style = (style | FontStyle.Strikeout);
				  if( font.Underline ) style = (style | FontStyle.Underline);
				  expressionsFont = new Font(font.Name, font.Size, style, font.Unit, font.GdiCharSet, font.GdiVerticalFont );
				}
		}

		[XmlElement("ResultsFont")]
		[Browsable(false)]
		public MyFont XmlResultsFont
		{
			get { return new MyFont{ Name=resultsFont.Name, Size=resultsFont.Size, Unit=resultsFont.Unit, 
									 Bold=resultsFont.Bold, GdiCharSet=resultsFont.GdiCharSet, GdiVerticalFont=resultsFont.GdiVerticalFont,
									 Italic=resultsFont.Italic, Strikeout=resultsFont.Strikeout, Underline=resultsFont.Underline }; }
			
			// Same reconstruction as XmlExpressionsFont, applied to the results font.
			set { MyFont font = value;
				  FontStyle style = FontStyle.Regular;
				  if( font.Bold ) style = (style | FontStyle.Bold);
				  if( font.Italic ) style = (style | FontStyle.Italic );
				  if( font.Strikeout ) style = (style | FontStyle.Strikeout);
				  if( font.Underline ) style = (style | FontStyle.Underline);
				  resultsFont = new Font(font.Name, font.Size, style, font.Unit, font.GdiCharSet, font.GdiVerticalFont );
				}
		}
		#endregion

		#region Serialize/Deserialize Colors
		/// <summary>
		/// Written as the ExpressionsBackColor element in place of the ignored Color property.
		/// </summary>
		[XmlElement("ExpressionsBackColor")]
		[Browsable(false)]
		public string XmlExpressionsBackColor
		{
			get{ return expressionsBackColor.Name; }
			set 
			{ 
				// A string that is not a known color name gives a Color whose IsKnownColor is
				// false, so it falls through to the hex parsing below.
				Color named = Color.FromName( value );
				if( named.IsKnownColor )
				{
					expressionsBackColor = named;
					return;
				}

				// The string is read as four hex pairs in alpha, red, green, blue order. For
				// example, "ff102030" gives A=255, R=16, G=32 and B=48. A string shorter than
				// eight characters makes Substring throw, and characters that are not hex make
				// Convert throw.
				int A = Convert.ToInt32( value.Substring(0, 2), 16 );
				int R = Convert.ToInt32( value.Substring(2, 2), 16 );
				int G = Convert.ToInt32( value.Substring(4, 2), 16 );
				int B = Convert.ToInt32( value.Substring(6, 2), 16 );

				expressionsBackColor = Color.FromArgb( A, R, G, B );
			}
		}

		[Browsable(false)]
		[XmlElement("ResultsBackColor")]
		public string XmlResultsBackColor
		{
			get{ return resultsBackColor.Name; }
			set 
			{ 
				// Same name-then-hex parsing as XmlExpressionsBackColor, applied to the results
				// color.
				Color named = Color.FromName( value );
				if( named.IsKnownColor )
				{
					resultsBackColor = named;
					return;
				}

				int A = Convert.ToInt32( value.Substring(0, 2), 16 );
				int R = Convert.ToInt32( value.Substring(2, 2), 16 );
				int G = Convert.ToInt32( value.Substring(4, 2), 16 );
				int B = Convert.ToInt32( value.Substring(6, 2), 16 );

				resultsBackColor = Color.FromArgb( A, R, G, B );
			}
		}

		#endregion

		/// <summary>
		/// Makes shallow copy of this instance.
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// The copy shares the same Font instances with the original, while Point, Size, Color,
			// enum and bool fields are copied by value.
			return MemberwiseClone();
		}


		#region ICustomTypeDescriptor implementation
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] filter)
		{
			// The lookup is by type rather than by instance, so it reads the class metadata
			// without calling back into this ICustomTypeDescriptor. This returns every public
			// property, including the Browsable(false) ones unless the filter excludes them.
			PropertyDescriptorCollection coll = TypeDescriptor.GetProperties(GetType(), filter );
			PropertyDescriptor[] list = new PropertyDescriptor[coll.Count];
				
			for (int i=0; i < coll.Count; i++)
			{
				// Each descriptor is wrapped so the grid's category, name and description text
				// comes from Strings.
				list[i] = new MyPropertyDescriptor(coll[i], filter);
			}
		
			return new PropertyDescriptorCollection(list);
		}
		/// <summary>
		/// These members pass noCustomTypeDesc as true so TypeDescriptor uses default reflection
		/// and does not recurse into this implementation.
		/// </summary>
		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}
		String ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}
		String ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}
		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}
		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}
		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			// Unlike the filtered overload, this returns unwrapped descriptors, so callers using
			// it get no localized text.
			return TypeDescriptor.GetProperties(this, true);
		}
		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			// Property values are read and written on this instance directly.
			return this;
		}
		#endregion
	}
}
