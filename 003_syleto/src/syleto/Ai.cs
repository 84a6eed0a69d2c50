using System;
using System.Globalization;

namespace syleto
{
	/// <summary>
	///     Formats date and time values for the text protocol.
	/// </summary>
	internal sealed class Ai {
		// the shared formatter
		public static Ai q = new Ai();
		/// <summary>
		///     Formats a date value (LZ or DateTime) with the specified pattern; other values as text.
		/// </summary>
		public string d(object value, string format) {
			if (value == null || value == (object)DBNull.Value) {
				return null;
			}
			if (value is LZ) {
				value = ((LZ)value).XJ();
			}
			if (value is DateTime) {
				return ((DateTime)value).ToString(format, CultureInfo.InvariantCulture);
			}
			return value.ToString();
		}
	}
}
