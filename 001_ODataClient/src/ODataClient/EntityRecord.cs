namespace ODataClient {
	/// <summary>
	/// A table as the table listing (LISTTABLES) wrote it: D / GetName its TableName, i /
	/// GetProperty / GetAttribute / GetValue any other value of its row.
	/// </summary>
	internal class EntityRecord {
		private ParameterSet row;

		public EntityRecord(ParameterSet row) {
			this.row = row;
		}

		public string D() {
			return row.Get("TableName");
		}

		public string GetName() {
			return D();
		}

		public string i(string name) {
			return row.Get(name);
		}

		public string GetProperty(string name) {
			return i(name);
		}

		public string GetAttribute(string name) {
			return i(name);
		}

		public string GetValue(string name) {
			return i(name);
		}
	}
}
