using System;
using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// Names mapped to values, names compared ignoring case and kept in the order first set.
	/// E(2) / Set / Put store, rp / Get read (null when absent), E() gives the count.
	/// </summary>
	internal class NameValueList {
		private Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private List<string> names = new List<string>();

		public void E(string name, object value) {
			if (!values.ContainsKey(name)) {
				names.Add(name);
			}
			values[name] = value;
		}

		public void Set(string name, object value) {
			E(name, value);
		}

		public void Put(string name, object value) {
			E(name, value);
		}

		public object rp(string name) {
			object value;
			values.TryGetValue(name, out value);
			return value;
		}

		public object Get(string name) {
			return rp(name);
		}

		public bool ContainsKey(string name) {
			return values.ContainsKey(name);
		}

		public bool Contains(string name) {
			return values.ContainsKey(name);
		}

		public void rf(string name) {
			if (values.Remove(name)) {
				names.RemoveAll(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
			}
		}

		public int E() {
			return names.Count;
		}

		public FieldEnumerator W() {
			return new FieldEnumerator(new List<string>(names).GetEnumerator());
		}
	}
}
