using System;

namespace ODataClient {
	/// <summary>
	/// An error with a code (the area it comes from, or the server's error code) and a message.
	/// </summary>
	internal class ODataException : Exception {
		private string code;

		public ODataException(string code, string message) : base(message) {
			this.code = code;
		}

		public string E() {
			return code;
		}
	}
}
