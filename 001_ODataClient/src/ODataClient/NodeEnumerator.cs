using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// An enumerator over the nodes of a NodeList.
	/// </summary>
	internal class NodeEnumerator<T> : ColumnEnumerator<T> {
		public NodeEnumerator(IEnumerator<T> nodes) : base(nodes) {
		}
	}
}
