using System;

namespace syleto
{
	/// <summary>
	/// A broker error raised by a named operation, with an optional context.
	/// </summary>
	internal class LC : dHQ
	{
		private string operation;
		private string context;

		public LC(string operation, string message) : base(message)
		{
			this.operation = operation;
		}

		public LC(string operation, string message, string context) : base(message)
		{
			this.operation = operation;
			this.context = context;
		}
	}
}
