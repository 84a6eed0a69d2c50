using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace ODataClient {
	/// <summary>
	/// The provider under the ADO.NET connection: the handle that holds its settings and state,
	/// and what runs the registered operations (OperationRegistry) for it: the test of the
	/// connection (TESTCONNECTION), the schema collections (LISTTABLES, LISTCOLUMNS) and the
	/// statements made from a command's SQL (CommandStatement).
	/// </summary>
	public abstract class ProviderConnectionBase : DbConnection {
		internal ConnectionHandle handle = new ConnectionHandle();
		internal LogHandler logHandlers;
		private Hashtable lastResponse = new Hashtable();

		internal abstract string GetDataSourceProductName();

		internal abstract string GetDataSourceProductVersion();

		/// <summary>
		/// The settings the operations run with.
		/// </summary>
		internal ConnectionCore Core {
			get { return handle.GetCore(); }
		}

		public override void Open() {
			handle.Open();
			ConnectionPool.Add(GetConnectionKey(), Core);
		}

		public override void Close() {
			handle.Close();
		}

		/// <summary>
		/// The settings may change only while the connection is closed.
		/// </summary>
		internal void CheckState() {
			if (handle.IsOpen()) {
				throw ProviderErrors.CreateCodeException(200);
			}
		}

		/// <summary>
		/// Runs the registered connection test with the connection's settings; a failure comes out
		/// as the provider's exception.
		/// </summary>
		internal void Authenticate() {
			if (!handle.IsOpen()) {
				throw ProviderErrors.CreateApiException(500, MessageFormatter.Format("A connection must be opened before it can be tested.", new object[0]));
			}
			try {
				RunOperation("MELMETRO.APISERVERADOOPS.TESTCONNECTION", new ParameterSet(), null);
			} catch (DbException) {
				throw;
			} catch (Exception ex) {
				throw ProviderErrors.WrapAsApiException(ex);
			}
		}

		internal CommandStatement CreateStatement(int commandType, string text) {
			return new CommandStatement(this, commandType, text);
		}

		/// <summary>
		/// Runs the operation registered under the name with the connection's settings (the item
		/// "connection") and the parsed statement (the item "query"), and gives its output rows.
		/// </summary>
		internal ParameterSet[] RunOperation(string name, ParameterSet inputs, SqlParser query) {
			IOperation operation = (IOperation)Activator.CreateInstance(OperationRegistry.OperationTypes.Get(name));
			KeyedTypeMap<string, object> items = new KeyedTypeMap<string, object>();
			items.u("connection", Core);
			if (query != null) {
				items.u("query", query);
			}
			handle.Log("Running " + name);
			ParameterSet[] rows = new OperationContext(new ParameterSet(), items).ExecuteOperation(operation, inputs);
			Hashtable response = new Hashtable(StringComparer.OrdinalIgnoreCase);
			if (rows.Length > 0) {
				foreach (string column in rows[rows.Length - 1].GetAllNames()) {
					response[column] = rows[rows.Length - 1].GetValue(column);
				}
			}
			lastResponse = response;
			return rows;
		}

		/// <summary>
		/// The values of the last row the last operation gave.
		/// </summary>
		internal Hashtable GetLastResponse() {
			return lastResponse;
		}

		/// <summary>
		/// Tables (restrictions: catalog, schema, table, type) from LISTTABLES, Columns (catalog,
		/// schema, table, column) from LISTCOLUMNS; no procedures are registered, so Procedures and
		/// ProcedureParameters are empty.
		/// </summary>
		internal DataTable GetSchemaTableInternal(string collection, string[] restrictions) {
			restrictions = restrictions ?? new string[0];
			if (restrictions.Length > 4) {
				throw ProviderErrors.CreateApiException(500, MessageFormatter.Format("More restrictions were provided than the requested schema ('{0}') supports.", new object[] { collection }));
			}
			string[] given = new string[4];
			Array.Copy(restrictions, given, restrictions.Length);
			DataTable table = new DataTable(collection);
			if (StringUtil.UK(collection, SchemaCollections.Tables)) {
				AddColumns(table, new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" }, typeof(string));
				bool tables = StringUtil.UV(given[3]) || StringUtil.UK(given[3], "TABLE") || StringUtil.UK(given[3], "BASE TABLE");
				foreach (ParameterSet row in RunOperation("MELMETRO.APISERVERADOOPS.LISTTABLES", new ParameterSet(), null)) {
					if (tables && (given[2] == null || StringUtil.UK(given[2], row.Get("TableName")))) {
						table.Rows.Add(GetDatabase(), "", row.Get("TableName"), "TABLE");
					}
				}
			} else if (StringUtil.UK(collection, SchemaCollections.Columns)) {
				AddColumns(table, new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME", "DATA_TYPE", "COLUMN_COMMENT" }, typeof(string));
				AddColumns(table, new string[] { "ORDINAL_POSITION", "CHARACTER_MAXIMUM_LENGTH", "NUMERIC_PRECISION", "NUMERIC_SCALE" }, typeof(int));
				AddColumns(table, new string[] { "AllowDBNull", "IsReadOnly", "IsKey", "IsAutoIncrement" }, typeof(bool));
				// The listing is asked table by table; without a table restriction, for every table
				// LISTTABLES gives.
				System.Collections.Generic.List<string> tableNames = new System.Collections.Generic.List<string>();
				if (given[2] != null) {
					tableNames.Add(given[2]);
				} else {
					foreach (ParameterSet row in RunOperation("MELMETRO.APISERVERADOOPS.LISTTABLES", new ParameterSet(), null)) {
						tableNames.Add(row.Get("TableName"));
					}
				}
				foreach (string tableName in tableNames) {
					ParameterSet inputs = new ParameterSet();
					inputs.Set("tablename", tableName);
					int position = 0;
					foreach (ParameterSet row in RunOperation("MELMETRO.APISERVERADOOPS.LISTCOLUMNS", inputs, null)) {
						ColumnInfo column = new ColumnInfo(row);
						if (!StringUtil.UK(tableName, column.GetTableName())) {
							continue;
						}
						position++;
						if (given[3] != null && !StringUtil.UK(given[3], column.GetName())) {
							continue;
						}
						table.Rows.Add(GetDatabase(), "", column.GetTableName(), column.GetName(), row.Get("SystemDataType"), column.lW(),
							position, column.B(), 0, 0, StringUtil.UC(column.lA(), true), column.lc(), column.IsKey(), false);
					}
				}
			} else if (StringUtil.UK(collection, SchemaCollections.Procedures)) {
				AddColumns(table, new string[] { "SPECIFIC_CATALOG", "SPECIFIC_SCHEMA", "SPECIFIC_NAME", "ROUTINE_TYPE" }, typeof(string));
			} else if (StringUtil.UK(collection, SchemaCollections.ProcedureParameters)) {
				AddColumns(table, new string[] { "SPECIFIC_CATALOG", "SPECIFIC_SCHEMA", "SPECIFIC_NAME", "PARAMETER_NAME", "PARAMETER_MODE" }, typeof(string));
				AddColumns(table, new string[] { "DATA_TYPE" }, typeof(Type));
			} else {
				throw ProviderErrors.CreateApiException(500, MessageFormatter.Format("The requested collection ({0}) is not defined.", new object[] { collection }));
			}
			return table;
		}

		private string GetDatabase() {
			return Database;
		}

		private static void AddColumns(DataTable table, string[] names, Type type) {
			foreach (string name in names) {
				table.Columns.Add(name, type);
			}
		}

		/// <summary>
		/// Config("name=value;...") sets each named setting that has a value; the value of the last
		/// named setting is given back.
		/// </summary>
		internal string ExecuteConfig(ConnectionStringText config) {
			string result = null;
			foreach (ConnectionStringProperty property in config.GetProperties()) {
				if (!StringUtil.UV(property.Value)) {
					handle.SetProperty(property.Property, property.Value);
				}
				object value = handle.GetProperty(property.Property);
				result = value == null ? null : value.ToString();
			}
			return result;
		}

		/// <summary>
		/// Connections with the same connection string share a pool entry.
		/// </summary>
		internal string GetConnectionKey() {
			return ConnectionString;
		}

		internal void OnLog(string message) {
			if (logHandlers != null) {
				logHandlers(this, message);
			}
		}
	}
}
