namespace ODataClient {
	/// <summary>
	/// A handler of the connection's Log event: the connection and the message.
	/// </summary>
	public delegate void LogHandler(object sender, string message);
}
