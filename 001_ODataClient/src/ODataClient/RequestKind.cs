namespace ODataClient {
	/// <summary>
	/// Whether a response comes encoded (OperationRegistry.BuildPipeline adds a decoding stage).
	/// </summary>
	internal enum RequestKind {
		Plain,
		Encoded
	}
}
