using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// A list of objects: Add appends, E / y / Get read by index, u / GetCount give the size.
	/// </summary>
	internal class ObjectList {
		private List<object> items = new List<object>();

		public void Add(object item) {
			items.Add(item);
		}

		public object E(int index) {
			return items[index];
		}

		public object y(int index) {
			return items[index];
		}

		public object Get(int index) {
			return items[index];
		}

		public int u() {
			return items.Count;
		}

		public int GetCount() {
			return items.Count;
		}
	}
}
