/*
 * Parses the functions, variables and operators XML files once, each through its own XmlParser,
 * and keeps each parser's value dictionary and tree subtree. Function definitions are kept with
 * their values in a Functions wrapper. The shared Instance is built when the type is initialized.
 * The properties hand out the held objects themselves, so edits made through Functions or the
 * dictionaries are seen by every caller.
 */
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
        /// Runs the constructor during type initialization, so a missing or malformed XML file
        /// surfaces as a TypeInitializationException on first use.
        /// </summary>
        public static readonly ToolBox Instance = new ToolBox();
        #endregion

        #region Member Variables
        private Functions functions;
        private System.Collections.IDictionary variables; 
        private System.Collections.IDictionary operators; 
        private System.Windows.Forms.TreeNode functionsSubtree;
        private System.Windows.Forms.TreeNode variablesSubtree;
        private System.Windows.Forms.TreeNode operatorsSubtree;
        #endregion

        #region Constructors
        public ToolBox( )
        {
            // functions
            XmlParser pf = new XmlParser(Paths.Functions);
            // Functions holds the parser's own hashtables, not copies, so its Add and Remove
            // change these same dictionaries.
            functions = new Functions(pf.Values, pf.Definitions);
            functionsSubtree = pf.Subtree;

            // variables
            XmlParser pv = new XmlParser(Paths.Variables);
            // Only values are kept for variables and operators; any definitions parsed from these
            // files are dropped.
            variables = pv.Values;
            variablesSubtree = pv.Subtree;

            // operator
            XmlParser po = new XmlParser(Paths.Operators);
            operators = po.Values;
            operatorsSubtree = po.Subtree;
        }
        #endregion

        #region Properties
        public Functions Functions 
        {
            get
            {
                return functions;
            }
        }

        public System.Collections.IDictionary Variables 
        {
            get
            {
                return variables;
            }
        }

        public System.Collections.IDictionary Operators 
        {
            get
            {
                return operators;
            }
        }

        public System.Windows.Forms.TreeNode FunctionsSubtree 
        {
            get
            {
                return functionsSubtree;
            }
        }

        public System.Windows.Forms.TreeNode VariablesSubtree 
        {
            get
            {
                return variablesSubtree;
            }
        }

        public System.Windows.Forms.TreeNode OperatorsSubtree 
        {
            get
            {
                return operatorsSubtree;
            }
        }
        #endregion
    }
    #endregion

}
