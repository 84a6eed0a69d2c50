using System;

namespace ODataClient {
	/// <summary>
	/// Formats the provider's messages through its message table (ProviderErrors), and makes the
	/// exception a message is thrown with, named by its kind.
	/// </summary>
	internal class MessageFormatter {
		public static string Format(string message, object[] args) {
			return ProviderErrors.FormatMessage(message, args);
		}

		public static Exception CreateException(string name, string message, object[] args) {
			if (name.Equals("LicenseException")) {
				return new System.ComponentModel.LicenseException(null, null, Format(message, args));
			}
			return ProviderErrors.CreateApiException(500, Format(message, args));
		}
	}
}
