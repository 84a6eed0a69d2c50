namespace ODataClient {
	/// <summary>
	/// A column reference: R the column name, k the table (or alias) it is qualified with, "" when
	/// it has none.
	/// </summary>
	internal class Invocation : ExpressionNode {
		private string table;
		private string name;

		public Invocation(string table, string name) {
			this.table = table ?? "";
			this.name = name;
		}

		public override string R() {
			return name;
		}

		public string k() {
			return table;
		}
	}
}
