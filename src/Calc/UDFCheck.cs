using System.Collections;
using Pelvavio.Mathematics;

namespace Calc {
	/// <summary>
	/// Defines a class to check User Defined Function
	/// </summary>
	class UDFCheck : ExpressionCheck {
		private NumberSize size;
		
		/// <summary>
		/// Initializes a new instance of UDFCheck
		/// </summary>
		/// <param name="size">The byte size of numbers</param>
		public UDFCheck(NumberSize size) {
			this.size = size;
		}
		
		/// <summary>
		/// Determines if the token is a User Defined Function
		/// </summary>
		/// <param name="t">Token data</param>
		/// <returns>true if the token is User Defined Function; false otherwise</returns>
		private bool IsUDF(TokenData t) {
			Functions f = ToolBox.Instance.Functions;
			string s = t.Value;
			// Only functions with a definition count as user defined; built-in functions return
			// null here.
			if (f.GetDefinition(s) == null) return false;
			return true;
		}

		/// <see cref="ExpressionCheck.Check"/>
		override public IList Check(TokensFacade tf) {			
			for (int i = 0; i < tf.Count; i++) {
				TokenData t = tf[i];
				if (t.Token is Function && this.IsUDF(t)) {
					Functions f = ToolBox.Instance.Functions;
					string v = t.Value;
					
					// Control of recursion in UDF
					try {
						// The table is static and shared across the nested Checker runs, and holds
						// the functions being checked from the outermost run down, so adding a
						// name already present throws and marks a definition that refers back to
						// itself.
						cycle.Add(v, null);
					} catch {
						errors.Add(new CheckResult(Strings.Get("error.udf"), t.Index, t.Length));
						// After a recursion or empty-definition error the loop stops, so later
						// functions in the expression are not checked.
						break;
					}
					
					// Control of NULL definition
					string d = f.GetDefinition(v);
					// A definition must be non-blank and contain at least one '@' placeholder.
					if (d.Trim() == "" || d.IndexOf('@') < 0) {
						errors.Add(new CheckResult(Strings.Get("error.udf"), t.Index, t.Length));
						cycle.Remove(v);
						break;
					}
					
					// Controls the number of arguments; a variable count has no numbered
					// placeholders to check
					int n = f.GetValue(v) == "variable" ? 0 : int.Parse(f.GetValue(v));
					// Placeholders are replaced from the highest number down so that "@1" does not
					// also rewrite the start of "@10"; a number missing from the definition is an
					// error.
					for (int j = n; j >= 1; j--) {
						string old = d;
						d = d.Replace("@" + j, j.ToString());
						if (old == d) {
							errors.Add(new CheckResult(Strings.Get("error.udf"), t.Index, t.Length));
							break;
						}
					}
					
					// Checking the definition by recursion
					Parser dp = new Parser(d);
					Checker check = new Checker(dp, size);
					IList eudf = check.Execute();
					// The nested result is only reported when no error has yet been recorded for
					// this expression.
					if (errors.Count == 0) {
						if (eudf.Count != 0 || (f.GetValue(v) == "variable" && !AllFunctionsVariable(dp)))
							errors.Add(new CheckResult(Strings.Get("error.udf"), t.Index, t.Length));
					}
					
					// This function is checked: only the ones that called it stay in the table
					cycle.Remove(v);
				}
			}
			return errors;
		}

		/// <summary>
		/// Determines if for each function its argument is a variable (only for variable UDF)
		/// </summary>
		/// <param name="p">ParserResult collection</param>
		/// <returns>true if each function has a variable as its argument; false otherwise</returns>
		private bool AllFunctionsVariable(Parser p) {
			bool r = true;
			Functions f = ToolBox.Instance.Functions;
			// Any function in the definition that does not take a variable number of arguments
			// makes the variable UDF invalid.
			foreach (ParserResult o in p)
				if (o.Category == TokenCategories.Function && f.GetValue(o.Value) != "variable") {
					r = false;
					break;
				}
			return r;
		}
		
		/// <summary>
		/// Used to control recursion
		/// </summary>
		private static Hashtable cycle = new Hashtable();
	}
}
