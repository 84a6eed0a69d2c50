namespace ODataClient {
	/// <summary>
	/// What a reader hands on once a statement's output is fetched: the values of its output
	/// parameters.
	/// </summary>
	internal class OutputFetcher {
		private ParameterSet outputs;

		public OutputFetcher(ParameterSet outputs) {
			this.outputs = outputs;
		}

		/// <summary>
		/// The value of the output parameter; a negative index means its first value
		/// rather than one of several. A name the statement gave no value throws.
		/// </summary>
		public object GetOutputValue(string name, int index) {
			if (outputs.Count(name) == 0) {
				throw ProviderErrors.CreateApiException(500, MessageFormatter.Format("Invalid parameters.", new object[0]));
			}
			return index < 0 ? outputs.GetValue(name) : outputs.GetAt(name, index);
		}
	}
}
