using System;

namespace syleto
{
	/// <summary>
	///     Represents an error raised while a query result is read or answered.
	/// </summary>
	internal sealed class LmA : Exception {
		private int code;
		public LmA(int errorCode, string message) : base(message) {
			code = errorCode;
		}
	}
}
