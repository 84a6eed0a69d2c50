using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// A map that keeps its keys in the order they were first put. Get of a missing key gives the
	/// default value. The key enumerators are FieldEnumerators over the keys.
	/// </summary>
	internal class KeyedTypeMap<K, V> {
		private Dictionary<K, V> values = new Dictionary<K, V>();
		private List<K> keys = new List<K>();

		public void u(K key, V value) {
			if (!values.ContainsKey(key)) {
				keys.Add(key);
			}
			values[key] = value;
		}

		public void Put(K key, V value) {
			u(key, value);
		}

		public void Set(K key, V value) {
			u(key, value);
		}

		public void Add(K key, V value) {
			u(key, value);
		}

		public V c(K key) {
			V value;
			values.TryGetValue(key, out value);
			return value;
		}

		public V Get(K key) {
			return c(key);
		}

		public bool ContainsKey(K key) {
			return values.ContainsKey(key);
		}

		public bool Contains(K key) {
			return values.ContainsKey(key);
		}

		public void F(K key) {
			if (values.Remove(key)) {
				keys.Remove(key);
			}
		}

		public void Remove(K key) {
			F(key);
		}

		public int Count {
			get { return keys.Count; }
		}

		public int y() {
			return keys.Count;
		}

		public FieldEnumerator s() {
			return new FieldEnumerator(new List<K>(keys).GetEnumerator());
		}

		public FieldEnumerator GetKeys() {
			return s();
		}

		public FieldEnumerator GetKeyEnumerator() {
			return s();
		}

		public FieldEnumerator GetFieldEnumerator() {
			return s();
		}

		public FieldEnumerator GetEnumerator() {
			return s();
		}
	}
}
