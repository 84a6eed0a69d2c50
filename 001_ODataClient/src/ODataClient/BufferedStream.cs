namespace ODataClient {
	/// <summary>
	/// The read pipeline stage that buffers what the stage before it reads.
	/// </summary>
	internal class BufferedStream : DataStream {
		public BufferedStream(DataStream source) : base(source) {
		}
	}
}
