namespace ODataClient {
	/// <summary>
	/// The parsed SQL statement an operation runs (the context item "query"). Only the table it
	/// names is here so far; the parser and its statement tree come with the statement operations.
	/// </summary>
	internal class SqlParser {
		private EntityRecord table;

		public SqlParser(EntityRecord table) {
			this.table = table;
		}

		public EntityRecord GetTable() {
			return table;
		}
	}
}
