namespace ODataClient {
	/// <summary>
	/// Receives an HTTP response from BatchReader: each header, the body in blocks (index 1 is the
	/// response), and the end of the body.
	/// </summary>
	internal interface IParserCallbacks {
		void ProcessHeader(string name, string value);
		void ProcessBody(int index, long offset, int length, byte[] data);
		void CompleteBatchPart(int index);
	}
}
