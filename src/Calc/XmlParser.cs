using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using System.Windows.Forms;

namespace Calc
{
    /// <summary>
    /// Loads one XML file into a tree of TreeNodes and fills the key-to-value and key-to-definition
    /// tables.
    /// </summary>
    public class XmlParser
    {
        #region Properties
        public TreeNode Subtree
        {
            get
            {
                return subtree;
            }
        }

        public IDictionary Values
        {
            get
            {
                return values;
            }
        }

        public System.Collections.IDictionary Definitions
        {
            get
            {
                return definitions;
            }
        }
        #endregion

        #region Member Variables
        /// <summary>
        /// The root node; its text is the name attribute of the document element.
        /// </summary>
        private TreeNode subtree = new TreeNode();

        /// <summary>
        /// Hashtable.Add throws on a duplicate key, so an item whose key is already in the file
        /// is left out.
        /// </summary>
        private IDictionary values = new Hashtable();
        private IDictionary definitions = new Hashtable();
        #endregion

        #region Constructors
        public XmlParser( string file )
        {
            LoadSubtree(file);
        }
        #endregion

        #region ImageList Related Implementation
        public static void SetIcon( TreeNode node, ImageListIcons icon )
        {
            node.ImageIndex = (int)icon;
            node.SelectedImageIndex = (int)icon;
        }
        #endregion
        
        #region Private Implementation
        private void LoadSubtree( string xmlFileName )
        {
            //load the document
            XmlDocument document = new XmlDocument();
            // With no resolver set, external DTDs and entities are not fetched.
            document.XmlResolver = null;
            document.Load(xmlFileName);

            //convert the xml nodes to tree nodes
            this.AddNode(document.DocumentElement, subtree);

            //set the root node title
            subtree.Text = document.DocumentElement.Attributes["name"].Value;
        }

        /// <summary>
        /// The indexer returns null when the attribute is absent, so ToString throws and the catch
        /// reports false.
        /// </summary>
        private bool IsUDF( XmlNode node )
        {
            try
            {
                node.Attributes["definition"].ToString();
                return true;
            }
            catch
            {
                return false;
            }
        }
        private void AddNode( XmlNode nodes, TreeNode tree )
        {
            TreeNode folder;
            TreeNode item;
            TreeNode empty;

            // Whitespace or comment nodes are walked as well; they have no attributes and end up
            // in the catch, which leaves them out.
            foreach( XmlNode node in nodes )  {

                //if the node has children recurse and add it as folder
                if( node.HasChildNodes )  {
                    folder = tree.Nodes.Add(node.Attributes["name"].Value);
                    SetIcon(folder, ImageListIcons.ClosedFolder);
                    this.AddNode(node, folder);
                }
                else  {
                     try
                    {
                        //add the key as a tree node and
                        item = new TreeNode(node.Attributes["key"].Value);
                        item.Tag = node.Attributes["hint"].Value;
                        
                        // Every leaf goes into values, whether or not it is a user-defined
                        // function. The node joins the tree only once its value is in.
                        values.Add( node.Attributes["key"].Value, node.Attributes["value"].Value );
                        tree.Nodes.Add(item);

                        if( IsUDF( node ) )
                        {
                            definitions.Add(node.Attributes["key"].Value, node.Attributes["definition"].Value );
                            SetIcon(item, ImageListIcons.UDF);
                        }
                        else
                        {
                            SetIcon(item, ImageListIcons.Leaf);
                        }
                    }
                    catch
                    {
                        // A comment, or an item that could not be read, adds nothing
                        if( node.Attributes == null || node.Attributes["name"] == null )  {
                            continue;
                        }
                        //add an empty folder to the tree nodes
                        empty = tree.Nodes.Add(node.Attributes["name"].Value);
                        SetIcon(empty, ImageListIcons.ClosedFolder);
                    }
                }
            }
        }
        #endregion
    }
}
