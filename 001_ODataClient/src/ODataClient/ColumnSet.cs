namespace ODataClient {
	/// <summary>
	/// The columns of a table, by index or by name (names compared ignoring case).
	/// </summary>
	internal class ColumnSet {
		private ColumnInfo[] columns;

		public ColumnSet(ColumnInfo[] columns) {
			this.columns = columns ?? new ColumnInfo[0];
		}

		public int GetCount() {
			return columns.Length;
		}

		public int L() {
			return GetCount();
		}

		public string M(int index) {
			return GetName(index);
		}

		public ColumnInfo c(int index) {
			return GetColumn(index);
		}

		public ColumnInfo GetColumn(int index) {
			return columns[index];
		}

		public string GetName(int index) {
			return columns[index].GetName();
		}

		public bool IsKey(int index) {
			return columns[index].IsKey();
		}

		public string GetProperty(int index, string name) {
			return columns[index].GetProperty(name);
		}

		public ColumnInfo Find(string name) {
			foreach (ColumnInfo column in columns) {
				if (StringUtil.UK(column.GetName(), name)) {
					return column;
				}
			}
			return null;
		}

		public ColumnInfo F(string name) {
			return Find(name);
		}

		public bool Contains(string name) {
			return Find(name) != null;
		}
	}
}
