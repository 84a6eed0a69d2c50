using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// The nodes of a select list, an ORDER BY or a call's arguments, in the order written: F the
	/// count, s the node at an index, H an enumerator.
	/// </summary>
	internal class NodeList<T> {
		private List<T> nodes = new List<T>();

		public void Add(T node) {
			nodes.Add(node);
		}

		public int F() {
			return nodes.Count;
		}

		public T s(int index) {
			return nodes[index];
		}

		public NodeEnumerator<T> H() {
			return new NodeEnumerator<T>(nodes.GetEnumerator());
		}
	}
}
