using System;

namespace syleto
{
	/// <summary>
	/// Told when a variable changes.
	/// </summary>
	internal interface Lmm
	{
		void Is(string name, string value);
	}
}
