using System;
using System.Collections;

namespace syleto
{
	/// <summary>
	/// An untyped list.
	/// </summary>
	internal class dmL : ArrayList
	{
		// the number of items
		public int V()
		{
			return Count;
		}

		public object W(int index)
		{
			return this[index];
		}

		public void O(ICollection items)
		{
			AddRange(items);
		}
	}
}
