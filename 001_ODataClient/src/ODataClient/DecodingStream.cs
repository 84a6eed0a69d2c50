namespace ODataClient {
	/// <summary>
	/// The read pipeline stage that decodes an encoded response (RequestKind.Encoded).
	/// </summary>
	internal class DecodingStream : DataStream {
		public DecodingStream(DataStream source) : base(source) {
		}
	}
}
