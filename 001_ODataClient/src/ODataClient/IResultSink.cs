namespace ODataClient {
	/// <summary>
	/// Ends each row a payload reader has filled: adds what the row needs besides the mapped values
	/// and ends it.
	/// </summary>
	internal interface IResultSink {
		void WriteHeaders(OperationContext context);
	}
}
