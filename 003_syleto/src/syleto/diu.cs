using System;
using System.Collections.Generic;

namespace syleto
{
	/// <summary>
	/// A typed list.
	/// </summary>
	internal class diu<T> : List<T>
	{
		// the number of items
		public int m()
		{
			return Count;
		}

		public T Yr(int index)
		{
			return this[index];
		}

		// a typed enumerator over the items
		public dmv<T> x()
		{
			return new dmv<T>(GetEnumerator());
		}

		public void C(Comparison<T> comparison)
		{
			Sort(comparison);
		}

		public void a(IEnumerable<T> items)
		{
			AddRange(items);
		}

		public T[] u()
		{
			return ToArray();
		}

		// the items as an array of the given element type
		public T[] R(Type elementType)
		{
			return ToArray();
		}
	}
}
