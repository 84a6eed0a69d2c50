using System;
using System.Collections;

namespace syleto
{
	/// <summary>
	/// A list of items of one type, over ArrayList.
	/// </summary>
	internal class dmi<T> : ArrayList
	{
		public dmi()
		{
		}

		public dmi(ICollection items) : base(items)
		{
		}

		// the number of items
		public int u()
		{
			return Count;
		}

		public T a(int index)
		{
			return (T)this[index];
		}

		public void C(ICollection items)
		{
			AddRange(items);
		}

		// true when empty
		public bool C()
		{
			return Count == 0;
		}

		public override object Clone()
		{
			return new dmi<T>(this);
		}
	}
}
