/*
 * Answers message lookups through a shared Instance and falls back to the original text. The
 * constructor fills messages with format strings that hold {0}-style placeholders, passing each
 * text as both arguments of d. P consults that table only when the requested language equals ik.t.
 * Format and CreateError hand the shared Instance to ik helpers together with the message and its
 * arguments.
 */
using System;

namespace syleto
{
	internal class LocalizedMessages : di
	{
		private dNk<string, string> messages = null;

		/// <summary>
		/// Created once when the type initializes; because the constructor is protected, a subclass
		/// is the only other way to build one.
		/// </summary>
		public static LocalizedMessages Instance = new LocalizedMessages();

		protected LocalizedMessages()
		{
			this.messages = new dNk<string, string>();
			this.messages.d("The TDS Remoting feature is only available with the Enterprise server license of the {0}.", "The TDS Remoting feature is only available with the Enterprise server license of the {0}.");
			this.messages.d("The token type {0} is not supported.", "The token type {0} is not supported.");
			this.messages.d("The ENVCHANGE type '{0}' is not supported.", "The ENVCHANGE type '{0}' is not supported.");
			this.messages.d("The token '{0}' unexpected.", "The token '{0}' unexpected.");
			this.messages.d("Failed to parse token {0}, {1}.", "Failed to parse token {0}, {1}.");
			this.messages.d("Failed to login '{0}', {1}", "Failed to login '{0}', {1}");
			this.messages.d("The data type '{0}' is not supportted.", "The data type '{0}' is not supportted.");
			this.messages.d("The connection fails.", "The connection fails.");
			this.messages.d("The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.", "The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.");
			this.messages.d("Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}", "Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}");
			this.messages.d("The server is not capable of encryption.", "The server is not capable of encryption.");
		}

		public string P(string language, string message)
		{
			string result;
			// language must be non-null, because Equals is called on it and a null language throws
			// NullReferenceException.
			if (language.Equals(ik.t))
			{
				string text = this.messages.W(message);
				if (text != null)
				{
					result = text;
					return result;
				}
			}
			// Reached when the language differs or W returns null, in which case the message comes
			// back unchanged.
			result = message;
			return result;
		}

		public static string Format(string message, params object[] args)
		{
			return ik.k(LocalizedMessages.Instance, message, args);
		}

		public static LC CreateError(string code, string message, params object[] args)
		{
			return ik.b(LocalizedMessages.Instance, code, message, args);
		}
	}
}
