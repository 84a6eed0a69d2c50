using System;

namespace syleto
{
	/// <summary>
	/// A code and a message.
	/// </summary>
	internal class dGv
	{
		public int code;
		public string message;

		public dGv(int code)
		{
			this.code = code;
		}

		public dGv(int code, string message)
		{
			this.code = code;
			this.message = message;
		}

		public dGv(string message)
		{
			this.message = message;
		}
	}
}
