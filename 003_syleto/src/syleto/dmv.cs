using System;
using System.Collections.Generic;

namespace syleto
{
	/// <summary>
	/// A typed enumerator; disposing it disposes the one it wraps.
	/// </summary>
	internal class dmv<T> : IDisposable
	{
		private IEnumerator<T> inner;

		public dmv(IEnumerator<T> inner)
		{
			this.inner = inner;
		}

		public bool MoveNext()
		{
			return inner.MoveNext();
		}

		public T Current
		{
			get { return inner.Current; }
		}

		// lets foreach walk it
		public dmv<T> GetEnumerator()
		{
			return this;
		}

		public void Dispose()
		{
			inner.Dispose();
		}
	}
}
