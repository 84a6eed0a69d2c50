using System.Collections;

namespace ODataClient {
	/// <summary>
	/// Walks the keys or values of a collection: JS (MoveNext) advances, JK (Current) reads.
	/// </summary>
	internal class FieldEnumerator {
		private IEnumerator items;

		public FieldEnumerator(IEnumerator items) {
			this.items = items;
		}

		public bool JS() {
			return items.MoveNext();
		}

		public bool MoveNext() {
			return items.MoveNext();
		}

		public object JK() {
			return items.Current;
		}

		public object GetCurrent() {
			return items.Current;
		}

		public object Current {
			get { return items.Current; }
		}
	}
}
