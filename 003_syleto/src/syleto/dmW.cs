using System;
using System.Collections;

namespace syleto
{
	/// <summary>
	/// A map of string keys to values.
	/// </summary>
	internal class dmW : Hashtable
	{
		public void H(string key, object value)
		{
			this[key] = value;
		}

		public object u(string key)
		{
			return this[key];
		}

		// removes the entry and gives its value
		public object C(string key)
		{
			object value = this[key];
			Remove(key);
			return value;
		}

		// an enumerator over a copy of the keys
		public dmf i()
		{
			return new dmf(new ArrayList(Keys).GetEnumerator());
		}
	}
}
