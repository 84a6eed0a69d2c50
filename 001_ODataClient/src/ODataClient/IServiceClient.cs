namespace ODataClient {
	/// <summary>
	/// The connection's own tables, which the batch operations read their rows from and write their
	/// outcomes to (ConnectionCore.k / GetServiceClient): j / Query runs a SELECT on them, y / Use
	/// makes a table the current one, emptying it, V / CreateTable gives the current table its
	/// columns, x / Insert adds a row to a table.
	/// </summary>
	internal interface IServiceClient {
		ParameterSet[] j(string sql);

		ParameterSet[] Query(string sql);

		void y(string name);

		void Use(string name);

		void V(ColumnInfo[] columns);

		void CreateTable(ColumnInfo[] columns);

		void x(string table, ParameterSet row);

		void Insert(string table, ParameterSet row);
	}
}
