namespace dnZ
{
	/// <summary>
	///     Product constants answered to MySQL clients.
	/// </summary>
	internal sealed class LvC {
		// the server named in syntax error texts
		public static readonly string L = "MySQL server version";
		// the protocol version of the greeting
		public static readonly int a = 10;
		// the server version of the greeting and of the variable "version"
		public static readonly string C = "5.7.0";
		// the variable "version_comment"
		public static readonly string T = EvdeFen.SQLBroker.ServerConst.SERVER_NAME;
	}
}
