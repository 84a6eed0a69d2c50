using System;
using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// A typed enumerator over the items of an EntryCollection.
	/// </summary>
	internal class ColumnEnumerator<T> : IDisposable {
		private IEnumerator<T> items;

		public ColumnEnumerator(IEnumerator<T> items) {
			this.items = items;
		}

		public bool MoveNext() {
			return items.MoveNext();
		}

		public T Current {
			get { return items.Current; }
		}

		public void Dispose() {
			items.Dispose();
		}
	}
}
