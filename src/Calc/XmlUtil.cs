/*
 * Loads an XML file and finds item elements by key and folder elements by path. A path joins the
 * name attributes of an element and its ancestors, each preceded by a backslash.
 */
using System.Xml;

namespace Calc
{
    public abstract class XmlUtil
    {
        #region Constructors
        protected XmlUtil( )
        {
        }
        #endregion

        #region Implementation
        public static XmlDocument GetXmlDocument( string file )
        {
            //load the document
            XmlDocument document = new XmlDocument();
            XmlTextReader xr = new XmlTextReader(file);
            // With no resolver, external DTDs and entities are not fetched; the finally closes the
            // file even when Load throws.
            xr.XmlResolver = null;
            try
            {
                document.Load(xr);
            }
            finally
            {
                xr.Close();
            }

            return document;
        }

        private static string GetFullPath( XmlNode n )
        {
            string path = "";

            //walk backwards up the tree getting the names of the parent folders
            while( n.NodeType == XmlNodeType.Element )  {
                // Example: a folder named Trig under a root named Functions gives \Functions\Trig.
                // The loop ends at the Document node, and an ancestor without a name attribute
                // throws.
                path = @"\" + n.Attributes["name"].Value + path;
                n = n.ParentNode;
            }

            return path;
        }

        public static XmlNode FindItem( XmlNode node, string key )
        {
            XmlNode child = null;
            foreach( XmlNode n in node )  {
                // Searches depth-first in document order and returns the first match, or null if
                // none is found; an item element without a key attribute throws.
                if( n.Name == "item" && n.Attributes["key"].Value == key )  {
                    return n;
                }
                else if( n.HasChildNodes )  {
                    child = FindItem(n, key);
                }

                if( child != null )  {
                    break;
                }
            }
            return child;
        }

        public static XmlNode FindFolder( XmlNode node, string folder ) 
        {
            XmlNode child = null;

            // Checking the start node first lets a path that names the start node itself be found.
            if ( node.Name == "folder" && GetFullPath(node) == folder )
            {
                return node;
            }

            foreach( XmlNode n in node )  {
                if( n.Name == "folder" && GetFullPath(n) == folder )  {
                    return n;
                }
                else if( n.HasChildNodes )  {
                    child = FindFolder(n, folder);
                }

                if( child != null )  {
                    break;
                }
            }
            return child;
        }
        #endregion
    }
}
