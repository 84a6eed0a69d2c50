using System;

namespace syleto
{
	/// <summary>
	///     Represents a date and time value read from a data source.
	/// </summary>
	internal sealed class LZ {
		private DateTime value;
		public LZ(DateTime dateTime) {
			value = dateTime;
		}
		public DateTime XJ() {
			return value;
		}
		public override string ToString() {
			return value.ToString("yyyy-MM-dd HH:mm:ss");
		}
	}
}
