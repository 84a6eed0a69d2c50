using System;

namespace syleto
{
	/// <summary>
	/// The broker's exception base: a message and an optional numeric code.
	/// </summary>
	internal class dHQ : Exception
	{
		protected int code;

		public dHQ(string message) : base(message)
		{
		}

		public dHQ(string message, Exception inner) : base(message, inner)
		{
		}

		public dHQ(int code, string message) : base(message)
		{
			this.code = code;
		}

		// the message of an exception
		public static string R(Exception e)
		{
			return e == null ? "" : e.Message;
		}

		public string UM()
		{
			return Message;
		}
	}
}
