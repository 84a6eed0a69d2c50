namespace ODataClient {
	/// <summary>
	/// The table a qualifier in a SELECT stands for (RequestContext2.Yo): y its name.
	/// </summary>
	internal class Context {
		private string table;

		public Context(string table) {
			this.table = table;
		}

		public string y() {
			return table;
		}
	}
}
