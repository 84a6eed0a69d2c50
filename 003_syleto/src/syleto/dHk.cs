using System;

namespace syleto
{
	/// <summary>
	/// Holds the lock object that an engine and its sessions share.
	/// </summary>
	internal abstract class dHk
	{
		protected internal object P;
	}
}
