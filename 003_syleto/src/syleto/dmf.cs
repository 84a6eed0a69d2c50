using System;
using System.Collections;

namespace syleto
{
	/// <summary>
	/// An untyped enumerator.
	/// </summary>
	internal class dmf
	{
		private IEnumerator inner;

		public dmf(IEnumerator inner)
		{
			this.inner = inner;
		}

		public bool Uo()
		{
			return inner.MoveNext();
		}

		public object UU()
		{
			return inner.Current;
		}
	}
}
