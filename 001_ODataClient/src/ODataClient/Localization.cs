using System;

namespace ODataClient {
	/// <summary>
	/// Formats messages from a message table in the current language. B is the language the tables
	/// translate into; SetLanguage chooses the current one.
	/// </summary>
	internal class Localization {
		public static string B = "ja";

		private static string language = "en";

		public static void SetLanguage(string value) {
			language = StringUtil.UV(value) ? "en" : value;
		}

		public static string K(LocalizedResourceBase resources, string message, object[] args) {
			string text = resources.Localize(language, message);
			return args == null || args.Length == 0 ? text : string.Format(text, args);
		}

		public static ODataException p(LocalizedResourceBase resources, string code, string message, object[] args) {
			return new ODataException(code, K(resources, message, args));
		}
	}
}
