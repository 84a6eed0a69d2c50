using System;
using System.Globalization;

namespace syleto
{
	/// <summary>
	///     Represents a date and time value of the MySQL protocol.
	/// </summary>
	/// <remarks>
	///     The parts are read when the value is written in binary form, and the text forms are used for
	///     text results.
	/// </remarks>
	internal sealed class LvJ {
		// attributes
		private DateTime value;
		// constructors
		public LvJ(int year, int month, int day) : this(year, month, day, 0, 0, 0) {
		}
		public LvJ(int year, int month, int day, int hour, int minute, int second) {
			value = new DateTime(year, month, day, hour, minute, second);
		}
		private LvJ(DateTime dateTime) {
			value = dateTime;
		}
		// public: the current time
		public static LvJ g() {
			return new LvJ(DateTime.Now);
		}
		// public: parse with the specified format
		public static LvJ W(string text, string format) {
			return new LvJ(DateTime.ParseExact(text, format, CultureInfo.InvariantCulture));
		}
		// public: parse a date or date and time text
		public static LvJ m(string text) {
			return new LvJ(DateTime.Parse(text, CultureInfo.InvariantCulture));
		}
		// properties
		public int u() {
			return value.Year;
		}
		public int O() {
			return value.Month;
		}
		public int V() {
			return value.Day;
		}
		public int x() {
			return value.Hour;
		}
		public int d() {
			return value.Minute;
		}
		public int p() {
			return value.Second;
		}
		// microseconds
		public int J() {
			return (int)(value.Ticks % TimeSpan.TicksPerSecond / 10);
		}
		// date text
		public string a() {
			return value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		}
		// date and time text
		public string C() {
			return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}
	}
}
