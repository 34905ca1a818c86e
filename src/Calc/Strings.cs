/*
 * Loads key/value string pairs from an XML file once, when the type is first used, and returns a
 * key's value, or null when the key is unknown.
 */
using System.Collections;
using System.Xml;

namespace Calc
{
	public abstract class Strings
	{
		private static Hashtable table;

		public static string Get(string key)
		{
			return (string) table[key];
		}

		static Strings()
		{
			table = new Hashtable();

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(Paths.Strings);

			XmlNodeList entries = doc.DocumentElement.ChildNodes;


			for (int i = 0; i < entries.Count; i++)
			{
				if (entries[i].NodeType != XmlNodeType.Comment)
				{
					// Each non-comment child needs both attributes; a duplicate key makes Add
					// throw, which fails the type initializer.
					table.Add(entries[i].Attributes["key"].Value, entries[i].Attributes["value"].Value);
				}
			}
		}
	}
}
