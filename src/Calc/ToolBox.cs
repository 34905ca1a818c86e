using Calc;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Calc
{
    #region ToolBox
    #region
    /// <summary>
    /// ToolBox encapsulates all the Operators and Functions
    /// the original XML documents.  Instantiate at startup and
    /// use the static property to access throughout the application.
    /// </summary>
    #endregion
    public class ToolBox
    {
        #region Static Member
        /// <summary>
        /// Created the first time the class is used, so all three XML files are parsed then and any
        /// load error happens at that point.
        /// </summary>
        public static readonly ToolBox Instance = new ToolBox();
        #endregion

        #region Member Variables
        private Functions f;
        private System.Collections.IDictionary v; 
        private System.Collections.IDictionary o; 
        private System.Windows.Forms.TreeNode tf;
        private System.Windows.Forms.TreeNode tv;
        private System.Windows.Forms.TreeNode to;
        #endregion

        #region Constructors
        /// <summary>
        /// Each file is parsed once; the tables and trees stay in memory and are not re-read when
        /// the XML changes.
        /// </summary>
        public ToolBox( )
        {
            // functions
            XmlParser pf = new XmlParser(Paths.Functions);
            // Only the functions file keeps its definitions; those from the variables and
            // operators files are dropped.
            f = new Functions(pf.Values, pf.Definitions);
            tf = pf.Subtree;

            // variables
            XmlParser pv = new XmlParser(Paths.Variables);
            v = pv.Values;
            tv = pv.Subtree;

            // operator
            XmlParser po = new XmlParser(Paths.Operators);
            // Operators are exposed only as a raw key-to-value table with no wrapper class.
            o = po.Values;
            to = po.Subtree;
        }
        #endregion

        #region Properties
        public Functions Functions 
        {
            get
            {
                return f;
            }
        }

        /// <summary>
        /// This is the parser's own Hashtable, so changes made through it show up everywhere it is
        /// used.
        /// </summary>
        public System.Collections.IDictionary Variables 
        {
            get
            {
                return v;
            }
        }

        public System.Collections.IDictionary Operators 
        {
            get
            {
                return o;
            }
        }

        public System.Windows.Forms.TreeNode FunctionsSubtree 
        {
            get
            {
                return tf;
            }
        }

        public System.Windows.Forms.TreeNode VariablesSubtree 
        {
            get
            {
                return tv;
            }
        }

        public System.Windows.Forms.TreeNode OperatorsSubtree 
        {
            get
            {
                return to;
            }
        }
        #endregion
    }
    #endregion

}
