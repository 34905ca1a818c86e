using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;


namespace Calc
{
	/// <summary>
	/// Utility methods for serialization/deserialization of options
	/// </summary>
    public class OptionsUtil
    {
		/// <summary>
		/// Loads options from xml.
		/// </summary>
		public static object Load(string path, Type t)
		{
			object obj;
			XmlSerializer xs = new XmlSerializer(t);
			using (FileStream sr = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// Prohibiting DTDs and clearing the resolver stops the file from pulling in
				// external entities or documents.
				XmlReader reader = new XmlTextReader( sr ) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
				// A file with missing elements still loads, leaving those members at their
				// defaults; malformed XML throws InvalidOperationException.
				obj = xs.Deserialize( reader );
			}

			return obj;
		}

		/// <summary>
		/// Saves options to xml.
		/// </summary>
		public static void Save(string path, object o)
		{
			XmlSerializer xs = new XmlSerializer(o.GetType());
			// StreamWriter creates or overwrites the file.
			using (StreamWriter sw = new StreamWriter(path) )
			{
				xs.Serialize(sw, o );
			}
		}
	}
}
