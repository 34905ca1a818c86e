using System;
using System.Collections;

namespace Calc {
	/// <summary>
	/// Defines a class implementing IComparer (see .NET Framework) to sort checking errors
	/// </summary>
	class SortCheckingErrors : IComparer {		
		/// <see cref="IComparer.Compare"/>
		int IComparer.Compare(Object x, Object y) {
			// Both arguments must be CheckResult, so the list being sorted may hold only checking
			// errors; errors are ordered by their start position in the text.
			int a = ((CheckResult)x).Index;
			int b = ((CheckResult)y).Index;
			return a.CompareTo(b);
		}
	}
}
