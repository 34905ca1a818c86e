using System.Xml;

namespace Calc
{
    /// <summary>
    /// Folders are matched by their full path of names, which starts with a backslash and includes
    /// the root.
    /// </summary>
    public abstract class XmlFolder
    {
        #region Constructors
        protected XmlFolder( )
        {
        }
        #endregion

        #region Implementation

        public static void Create( string file, string folder, string subfolder )
        {
            // load the document
            XmlDocument document = XmlUtil.GetXmlDocument(file);

            // add the new folder
            XmlElement newFolder = document.CreateElement("folder", "http://tempuri.org/Subtree.xsd");
            // The name must not contain a backslash, or GetFullPath would give a path that
            // FindFolder can never match.
            newFolder.SetAttribute("name", subfolder);

            // add the new folder
            XmlNode node = XmlUtil.FindFolder(document.DocumentElement, folder);
            // An unknown parent path gives null here, and the append throws before the file is
            // saved.
            node.AppendChild(newFolder);

            // save the document
            document.Save(file);
        }

        public static void Rename( string file, string oldFolder, string newFolder )
        {
            // load the document
            XmlDocument document = XmlUtil.GetXmlDocument(file);

            // find the item to rename
            XmlNode item = XmlUtil.FindFolder(document.DocumentElement, oldFolder);

            // Renaming a folder changes the path of every folder below it as well.
            XmlElement element = ((XmlElement)item);

            // rename the item
            element.SetAttribute("name", newFolder);

             // save the document
            document.Save(file);
        }

        /// <summary>
        /// Removes the folder together with all of its items and subfolders.
        /// </summary>
        public static void Delete( string file, string folder )
        {
            // load the document
            XmlDocument document = XmlUtil.GetXmlDocument(file);

            // find the item to remove
            XmlNode node = XmlUtil.FindFolder(document.DocumentElement, folder);

            //delete the item
            node.ParentNode.RemoveChild(node);

            // save the document
            document.Save(file);
        }
        #endregion
    }
}
