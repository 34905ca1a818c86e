using System.Xml;

namespace Calc
{
    public abstract class XmlItem
    {
        #region Constructors
        protected XmlItem( )
        {
        }
        #endregion

        #region Implementation

        /// <summary>
        /// The item is found by key anywhere in the file; folder is not used, so keys are expected
        /// to be unique per file.
        /// </summary>
        public static void Change( string file, string folder, string key, string value, string hint, string definition )
        {
            // load the document
            XmlDocument document = XmlUtil.GetXmlDocument(file);

            // find the item to change
            XmlNode item = XmlUtil.FindItem(document.DocumentElement, key);

            // FindItem returns null for an unknown key, which makes the SetAttribute below throw.
            XmlElement element = ((XmlElement)item);

            // change the item
            element.SetAttribute("key", key);
            element.SetAttribute("value", value);
            element.SetAttribute("hint", hint);
            // A null definition leaves any existing definition in place, so an item cannot lose
            // its definition here.
            if (definition != null)
            {
                element.SetAttribute("definition", definition);
            }
            // save the document
            document.Save(file);
        }

        /// <summary>
        /// The element gets the Subtree.xsd namespace so that it matches the other elements in the
        /// file.
        /// </summary>
        public static void Create( string file, string folder, string key, string value, string hint, string definition )
        {
            // load the document
            XmlDocument document = XmlUtil.GetXmlDocument(file);

            // find the folder to add the item to
            XmlNode node = XmlUtil.FindFolder(document.DocumentElement, folder);

            // create the new item
            XmlElement item = document.CreateElement("item", "http://tempuri.org/Subtree.xsd");

            // add the attributes to the new item
            item.SetAttribute("key", key);
            item.SetAttribute("value", value);
            item.SetAttribute("hint", hint);
            // Only items with a definition attribute are loaded as user-defined formulas by
            // XmlParser.
            if (definition != null)
            {
                item.SetAttribute("definition", definition);
            }

            // add the new item
            node.AppendChild(item);

            // save the document
            document.Save(file);
        }

        /// <summary>
        /// Only the key attribute changes; the item keeps its place, value and hint.
        /// </summary>
        public static void Rename( string file, string oldKey, string newKey )
        {
            // load the document
            XmlDocument document = XmlUtil.GetXmlDocument(file);

            // find the item to rename
            XmlNode item = XmlUtil.FindItem(document.DocumentElement, oldKey);

            XmlElement element = ((XmlElement)item);

            // rename the item
            element.SetAttribute("key", newKey);

             // save the document
            document.Save(file);
        }

        /// <summary>
        /// The item is removed from whatever folder holds it, so no folder path is needed.
        /// </summary>
        public static void Delete( string file, string key )
        {
            // load the document
            XmlDocument document = XmlUtil.GetXmlDocument(file);

            // find the item to remove
            XmlNode item = XmlUtil.FindItem(document.DocumentElement, key);

            //delete the item
            item.ParentNode.RemoveChild(item);

            // save the document
            document.Save(file);
        }

        /// <summary>
        /// The clone is appended first and the original removed afterwards; removing the original
        /// first would leave nothing to copy.
        /// </summary>
        public static void Move( string file, string key, string fromFolder, string toFolder )
        {
            // load the document
            XmlDocument document = XmlUtil.GetXmlDocument(file);

            // find the item to move
            XmlNode item = XmlUtil.FindItem(document.DocumentElement, key);

            // find the folder to move the item to
            XmlNode node = XmlUtil.FindFolder(document.DocumentElement, toFolder);

            // add the item to the new folder
            node.AppendChild(item.Clone());

            // find the folder to remvoe the item from
            node = XmlUtil.FindFolder(document.DocumentElement, fromFolder);

            //delete the item from the original folder
            node.RemoveChild(item);

            // save the document
            document.Save(file);
        }
        #endregion
    }
}
