using System;

namespace ODataClient {
	/// <summary>
	/// Substring helpers. A / Substring(3) / Slice / substring take the text from start to end,
	/// F / Substring(2) / SliceFrom / right the text from start on; Q / Matches compare ignoring case.
	/// </summary>
	internal class StringSlicer {
		public static string A(string text, int start, int end) {
			return text.Substring(start, end - start);
		}

		public static string Substring(string text, int start, int end) {
			return A(text, start, end);
		}

		public static string Slice(string text, int start, int end) {
			return A(text, start, end);
		}

		public static string substring(string text, int start, int end) {
			return A(text, start, end);
		}

		public static string F(string text, int start) {
			return text.Substring(start);
		}

		public static string Substring(string text, int start) {
			return text.Substring(start);
		}

		public static string SliceFrom(string text, int start) {
			return text.Substring(start);
		}

		public static string right(string text, int start) {
			return text.Substring(start);
		}

		public static bool Q(string text, string other) {
			return string.Equals(text, other, StringComparison.OrdinalIgnoreCase);
		}

		public static bool Matches(string text, string other) {
			return Q(text, other);
		}

		public static bool ContainsIgnoreCase(string text, string part) {
			return text != null && part != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
		}
	}
}
