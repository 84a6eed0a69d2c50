namespace ODataClient {
	/// <summary>
	/// A column as the column listing (LISTCOLUMNS) wrote it: D / GetName its ColumnName, R /
	/// GetDataType the type code of its SystemDataType, ls / IsKey, B its ColumnSize, lA IsNullable,
	/// lc IsReadOnly, lW Description, lJ References, t / GetTableName TableName; k / GetProperty any
	/// other value of its row. A column can also be made from a name, a type code and a size.
	/// </summary>
	internal class ColumnInfo {
		private static int[] typeCodes = { 1, 3, 5, 6, 7, 8, 11, 12, 16, 17 };
		private ParameterSet row;
		private int dataType = -1;

		public ColumnInfo(ParameterSet row) {
			this.row = row;
		}

		public ColumnInfo(string name, int dataType, int size) {
			row = new ParameterSet();
			row.Set("ColumnName", name);
			row.Set("SystemDataType", ODataPayloadWriter.GetEdmTypeAlias(dataType));
			row.Set("ColumnSize", size + "");
			this.dataType = dataType;
		}

		public string D() {
			return row.Get("ColumnName");
		}

		public string GetName() {
			return D();
		}

		public string k(string name) {
			return row.Get(name);
		}

		public string GetProperty(string name) {
			return k(name);
		}

		public int R() {
			if (dataType == -1) {
				dataType = 16;
				foreach (int code in typeCodes) {
					if (ODataPayloadWriter.GetEdmTypeAlias(code).Equals(row.Get("SystemDataType"))) {
						dataType = code;
						break;
					}
				}
			}
			return dataType;
		}

		public int GetDataType() {
			return R();
		}

		public bool ls() {
			return StringUtil.UC(row.Get("IsKey"), false);
		}

		public bool IsKey() {
			return ls();
		}

		public int B() {
			return StringUtil.F(row.Get("ColumnSize"), 0);
		}

		public string lA() {
			return row.Get("IsNullable");
		}

		public bool lc() {
			return StringUtil.UC(row.Get("IsReadOnly"), false);
		}

		public string lW() {
			return row.Get("Description");
		}

		public string lJ() {
			return row.Get("References");
		}

		public string t() {
			return row.Get("TableName");
		}

		public string GetTableName() {
			return t();
		}
	}
}
