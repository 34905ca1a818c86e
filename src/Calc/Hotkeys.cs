namespace Calc
{
	/// <summary>
	/// Keys which can be used as hotkey.
	/// </summary>
	public enum Hotkeys
	{
		/// <summary>
		/// Serialized by member name, so renaming a member breaks loading of saved files.
		/// </summary>
		A,
		B,
		C,
		D,
		E,
		F,
		G,
		H,
		I,
		J,
		K,
		L,
		M,
		N,
		O,
		P,
		Q,
		R,
		S,
		T,
		U,
		V,
		W,
		X,
		Y,
		Z,
		F1,
		F2,
		F3,
		F4,
		F5,
		F6,
		F7,
		F8,
		F9,
		F10,
		F11,
		F12
	}
}
