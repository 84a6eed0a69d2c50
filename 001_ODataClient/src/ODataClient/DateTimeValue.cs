using System;
using System.Globalization;

namespace ODataClient {
	/// <summary>
	/// Reformats date and time text: setText reads it, toXmlDateTimeString drops its offset (a
	/// plain date or date-time), formatDateTime writes it in a .NET format; an empty format gives
	/// the text as it was read.
	/// </summary>
	internal class DateTimeValue {
		private string text = "";
		private DateTimeOffset value;
		private bool parsed = false;
		private bool withoutOffset = false;

		public DateTimeValue() {
		}

		/// <summary>
		/// A date-time parameter value, read as its ISO text without an offset.
		/// </summary>
		public DateTimeValue(DateTime input) {
			setText(input.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture));
			withoutOffset = true;
		}

		/// <summary>
		/// A time parameter value, given in ticks (100 ns), read as its text "[d.]hh:mm:ss[.fffffff]".
		/// </summary>
		public DateTimeValue(long ticks) {
			setText(new TimeSpan(ticks).ToString("c", CultureInfo.InvariantCulture));
		}

		public override string ToString() {
			return text;
		}

		public DateTimeValue setText(string input) {
			return setText(input, false);
		}

		public DateTimeValue setText(string input, bool dateAsDateTime) {
			text = input ?? "";
			withoutOffset = false;
			parsed = DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out value);
			return this;
		}

		public DateTimeValue toXmlDateTimeString() {
			withoutOffset = true;
			return this;
		}

		public string formatDateTime(string format) {
			return formatDateTime(format, false);
		}

		public string formatDateTime(string format, bool useFormat) {
			if (!parsed || StringUtil.UV(format)) {
				return text;
			}
			return withoutOffset ? value.DateTime.ToString(format, CultureInfo.InvariantCulture) : value.ToString(format, CultureInfo.InvariantCulture);
		}
	}
}
