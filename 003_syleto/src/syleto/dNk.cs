using System;
using System.Collections.Generic;

namespace syleto
{
	/// <summary>
	/// A dictionary whose lookup of a missing key gives the default value.
	/// </summary>
	internal class dNk<K, V> : Dictionary<K, V>
	{
		// set, replacing an existing value
		public void d(K key, V value)
		{
			this[key] = value;
		}

		public V W(K key)
		{
			V value;
			return key != null && TryGetValue(key, out value) ? value : default(V);
		}

		public bool Contains(K key)
		{
			return ContainsKey(key);
		}

		// an enumerator over a copy of the keys
		public dmf C()
		{
			return new dmf(new List<K>(Keys).GetEnumerator());
		}

		public void i(K key)
		{
			Remove(key);
		}

		// the number of entries
		public int u()
		{
			return Count;
		}
	}
}
