using Calc;

namespace Calc
{
    #region Functions
    /// <summary>
    /// Wraps the parser's value and definition tables without copying them, so edits made here are
    /// seen through the ToolBox too.
    /// </summary>
    public class Functions
    {
        #region Member Variables
        protected System.Collections.IDictionary values;
        protected System.Collections.IDictionary definitions;
        #endregion

        #region Constructors
        public Functions( System.Collections.IDictionary values, System.Collections.IDictionary definitions )
        {
            this.values  = values;
            this.definitions = definitions;
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Sets the value for a function
        /// </summary>
        public void SetValue( string fn, string value )
        {
            // The indexer adds the key or overwrites it, so unlike Hashtable.Add this never throws
            // on a duplicate.
            values[fn] = value;
        }

        public void SetDefinition( string fn, string definition )
        {
            definitions[fn] = definition;
        }
        /// <summary>
        /// Returns the value for a given function
        /// </summary>
        public string GetValue( string fn )
        {
            // Returns null for an unknown function.
            return (string)values[fn];
        }

        /// <summary>
        /// Adds a function with its value and definition to the collections
        /// </summary>
        public void Add( string key, string value, string definition )
        {
            values[key] = value;
            // A null definition is stored as a null entry, which GetDefinition returns just as it
            // would for a missing key.
            definitions[key] = definition;
        }

        /// <summary>
        /// Removes the function from the collections
        /// </summary>
        public void Remove( string key )
        {
            // Hashtable.Remove does nothing when the key is absent.
            values.Remove(key);
            definitions.Remove(key);
        }

        /// <summary>
        /// Whether or not the given function has a value
        /// </summary>
        public bool Exists( string fn ) 
        {
            // A key whose value was stored as null counts as missing.
            if (values[fn] == null )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the definition for a given function
        /// </summary>
        public string GetDefinition( string fn )
        {
            return (string)definitions[fn];
        }
        #endregion
    }
    #endregion
}
