using System;

namespace ODataClient {
	/// <summary>
	/// A failure reported by the service layer, carrying the text of the cause.
	/// </summary>
	internal class ProviderException : Exception {
		public ProviderException(string message) : base(message) {
		}

		public ProviderException(Exception cause) : base(cause.Message, cause) {
		}
	}
}
