namespace ODataClient {
	/// <summary>
	/// The names of the schema collections GetSchema answers.
	/// </summary>
	internal class SchemaCollections {
		public const string Tables = "Tables";
		public const string Columns = "Columns";
		public const string Procedures = "Procedures";
		public const string ProcedureParameters = "ProcedureParameters";
	}
}
