namespace ODataClient {
	/// <summary>
	/// The first stage of the read pipeline: the response as it is read.
	/// </summary>
	internal class BufferReader : DataStream {
		public BufferReader(DataStream source) : base(source) {
		}
	}
}
