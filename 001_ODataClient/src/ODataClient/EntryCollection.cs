using System.Collections;
using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// A collection of entries in the order they were added; N / Count give its size, Q / Enumerate
	/// a typed enumerator.
	/// </summary>
	internal class EntryCollection<T> : IEnumerable<T> {
		private List<T> items = new List<T>();

		public void Add(T item) {
			items.Add(item);
		}

		public bool Contains(T item) {
			return items.Contains(item);
		}

		public bool Remove(T item) {
			return items.Remove(item);
		}

		public void Insert(int index, T item) {
			items.Insert(index, item);
		}

		public void Clear() {
			items.Clear();
		}

		public T getRow(int index) {
			return items[index];
		}

		public int Count() {
			return items.Count;
		}

		public int N() {
			return items.Count;
		}

		public ColumnEnumerator<T> Q() {
			return new ColumnEnumerator<T>(items.GetEnumerator());
		}

		public ColumnEnumerator<T> Enumerate() {
			return Q();
		}

		public IEnumerator<T> GetEnumerator() {
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return items.GetEnumerator();
		}
	}
}
