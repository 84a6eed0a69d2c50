using ValueKind = ODataClient.ConnectionHelper.ValueKind;

namespace ODataClient {
	/// <summary>
	/// One side of a condition as the filter is built: h what it is, j its text, K its column when
	/// it is one, B the values of an IN list.
	/// </summary>
	internal class BaseOperand {
		public ValueKind h = ValueKind.Column;
		public string j = "";
		public ColumnInfo K = null;
		public EntryCollection<string> B = null;
	}
}
