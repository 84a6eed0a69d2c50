using System.Collections;
using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// An indexed list. getRow / Get read by index, A gives the last item, t / GetCount the size.
	/// </summary>
	internal class ItemList<T> : IEnumerable<T> {
		private List<T> items = new List<T>();

		public ItemList() {
		}

		public ItemList(int capacity) {
			items = new List<T>(capacity);
		}

		public void Add(T item) {
			items.Add(item);
		}

		public T getRow(int index) {
			return items[index];
		}

		public T Get(int index) {
			return items[index];
		}

		public T A() {
			return items[items.Count - 1];
		}

		public T D(int index) {
			return items[index];
		}

		public int Count {
			get { return items.Count; }
		}

		public int GetCount() {
			return items.Count;
		}

		public int t() {
			return items.Count;
		}

		public void Insert(T item, int index) {
			items.Insert(index, item);
		}

		public void Insert(int index, T item) {
			items.Insert(index, item);
		}

		public void Sort(IComparer comparer) {
			items.Sort((x, y) => comparer.Compare(x, y));
		}

		public int IndexOf(T item) {
			return items.IndexOf(item);
		}

		public bool Contains(T item) {
			return items.Contains(item);
		}

		public void Clear() {
			items.Clear();
		}

		public IEnumerator<T> GetEnumerator() {
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return items.GetEnumerator();
		}
	}
}
