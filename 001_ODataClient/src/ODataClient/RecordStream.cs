namespace ODataClient {
	/// <summary>
	/// The last stage of the read pipeline: the records of the response.
	/// </summary>
	internal class RecordStream : DataStream {
		public RecordStream(DataStream source) : base(source) {
		}
	}
}
