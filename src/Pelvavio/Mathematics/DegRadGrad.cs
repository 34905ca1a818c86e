namespace Pelvavio.Mathematics
{
	/// <summary>
	/// The unit of angles given to and returned by the trigonometric functions.
	/// </summary>
	public enum DegRadGrad
	{
		/// <summary>
		/// Serialized by member name, so renaming a member breaks loading of saved files.
		/// </summary>
		Deg,
		Rad,
		Grad
	}
}
