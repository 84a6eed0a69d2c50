namespace ODataClient {
	/// <summary>
	/// A stage of the read pipeline OperationRegistry.BuildPipeline puts together; each stage reads
	/// from the one before it (Source), the first from none.
	/// </summary>
	internal class DataStream {
		protected internal DataStream Source;

		public DataStream(DataStream source) {
			Source = source;
		}
	}
}
