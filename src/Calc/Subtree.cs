/*
 * Lists three subtree kinds: Function, Variable and Operator.
 */
#region ConfigOptions
namespace Calc
{
	public enum Subtree { Function, Variable, Operator }
}
#endregion
