using System;

namespace syleto
{
	/// <summary>
	/// A connection that an engine accepted.
	/// </summary>
	internal interface LiC
	{
	}
}
