namespace ODataClient {
	/// <summary>
	/// The read pipeline stage that goes from one page of the response to the next.
	/// </summary>
	internal class PagingStream : DataStream {
		public PagingStream(DataStream source) : base(source) {
		}
	}
}
