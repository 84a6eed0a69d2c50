namespace dnZ
{
	/// <summary>
	///     Describes an error answered to a MySQL client: error code, SQL state and message.
	/// </summary>
	/// <remarks>
	///     The static descriptors are templates; i(message) gives a copy with another message.
	/// </remarks>
	internal sealed class Lvp {
		// ER_UNKNOWN_COM_ERROR
		public static readonly Lvp p = new Lvp(1047, "08S01", "Unknown command.");
		// ER_UNKNOWN_ERROR
		public static readonly Lvp T = new Lvp(1105, "HY000", "Unknown error.");
		// ER_ACCESS_DENIED_ERROR
		public static readonly Lvp r = new Lvp(1045, "28000", "Access denied.");
		// ER_HANDSHAKE_ERROR
		public static readonly Lvp cwx = new Lvp(1043, "08S01", "Bad handshake.");
		// ER_PARSE_ERROR
		public static readonly Lvp H = new Lvp(1064, "42000", "There is an error in the SQL syntax.");
		// ER_NET_ERROR_ON_WRITE
		public static readonly Lvp C = new Lvp(1160, "08S01", "Got an error writing communication packets.");
		// attributes
		private readonly int code;
		private readonly string state;
		private readonly string message;
		// constructors
		private Lvp(int errorCode, string sqlState, string text) {
			code = errorCode;
			state = sqlState;
			message = text;
		}
		// public: the same error with the specified message
		public Lvp i(string text) {
			return new Lvp(code, state, text);
		}
		// properties
		public string b() {
			return message;
		}
		public int W() {
			return code;
		}
		public string X() {
			return state;
		}
	}
}
