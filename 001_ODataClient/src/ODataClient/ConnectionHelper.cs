using System;
using System.Collections.Generic;
using System.Globalization;

namespace ODataClient {
	/// <summary>
	/// Table and column lookups for the operations, filled by running the registered table listing
	/// (LISTTABLES) and column listing (LISTCOLUMNS) with the caller's connection; and small helpers
	/// for the request inputs (cookies, connection-local settings, row counts).
	/// </summary>
	internal class ConnectionHelper {
		/// <summary>
		/// What an operand of a condition is (BaseOperand.h).
		/// </summary>
		internal enum ValueKind {
			Column,
			DateTime,
			Decimal,
			Double,
			Function,
			Integer,
			Pseudo,
			String
		}

		/// <summary>
		/// The listed table whose TableName (or real name) matches, ignoring case; null when none
		/// does, or an error when required is set.
		/// </summary>
		public static EntityRecord C(OperationContext context, string name, bool required) {
			ParameterSet[] tables = context.ExecuteOperation(new ApiServerTablesCommand(), new ParameterSet());
			foreach (ParameterSet table in tables) {
				if (StringUtil.UK(table.Get("TableName"), name) || StringUtil.UK(table.Get("other:TableRealName"), name)) {
					return new EntityRecord(table);
				}
			}
			if (required) {
				throw ResourceStrings.CreateError("Metadata", "Unable to find the table {0}.", name);
			}
			return null;
		}

		public static EntityRecord GetTable(OperationContext context, string name, bool required) {
			return C(context, name, required);
		}

		public static EntityRecord GetEntity(OperationContext context, string name, bool required) {
			return C(context, name, required);
		}

		public static EntityRecord FindTable(OperationContext context, string name, bool required) {
			return C(context, name, required);
		}

		public static ColumnInfo[] c(OperationContext context, string table) {
			ParameterSet inputs = new ParameterSet();
			inputs.Set("tablename", table);
			List<ColumnInfo> columns = new List<ColumnInfo>();
			// The listing writes the columns of every entity set; each row names its table.
			foreach (ParameterSet row in context.ExecuteOperation(new ColumnsCommand(), inputs)) {
				if (StringUtil.UK(row.Get("TableName"), table)) {
					columns.Add(new ColumnInfo(row));
				}
			}
			return columns.ToArray();
		}

		public static ColumnInfo[] GetColumns(OperationContext context, string table) {
			return c(context, table);
		}

		public static ColumnInfo[] GetTableColumns(ConnectionCore connection, string table) {
			KeyedTypeMap<string, object> items = new KeyedTypeMap<string, object>();
			items.u("connection", connection);
			return c(new OperationContext(new ParameterSet(), items), table);
		}

		public static ColumnSet O(OperationContext context, string table) {
			return new ColumnSet(c(context, table));
		}

		/// <summary>
		/// The column of the set with the name, ignoring case; null when there is none.
		/// </summary>
		public static ColumnInfo V(string name, ColumnSet columns) {
			return columns == null ? null : columns.Find(name);
		}

		/// <summary>
		/// Fills an operand from a constant: its kind and text, and the values of an IN list.
		/// </summary>
		public static BaseOperand E(ConstantNode constant, BaseOperand operand) {
			operand.h = constant.Kind;
			operand.j = constant.A();
			if (constant.GetValues().Count > 1) {
				operand.B = new EntryCollection<string>();
				foreach (string value in constant.GetValues()) {
					operand.B.Add(value);
				}
			}
			return operand;
		}

		/// <summary>
		/// Fills an operand with the value of CURRENT_DATE or CURRENT_TIMESTAMP.
		/// </summary>
		public static BaseOperand z(ConstantFunctionNode function, BaseOperand operand) {
			operand.h = ValueKind.DateTime;
			operand.j = DateTime.Now.ToString(StringUtil.UK(function.R(), "CURRENT_DATE") ? "yyyy-MM-dd" : "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
			return operand;
		}

		/// <summary>
		/// The names under which a SELECT returns the calls of a function (its alias, else the
		/// function name), e.g. the count columns that take the service's row count.
		/// </summary>
		public static EntryCollection<string> F(string function, EntityType statement) {
			EntryCollection<string> names = new EntryCollection<string>();
			RequestContext2 select = statement as RequestContext2;
			if (select != null) {
				using (NodeEnumerator<SyntaxNode> items = select.gp().H()) {
					while (items.MoveNext()) {
						if (items.Current is FunctionCallNode && StringUtil.UK(items.Current.R(), function)) {
							names.Add(StringUtil.UV(items.Current.Alias) ? items.Current.R() : items.Current.Alias);
						}
					}
				}
			}
			return names;
		}

		/// <summary>
		/// Writes the row count under each count column of the output row (none when null).
		/// </summary>
		public static void SetRowCount(EntryCollection<string> countColumns, string count, ParameterSet output) {
			if (countColumns == null) {
				return;
			}
			foreach (string column in countColumns) {
				output.Set(column, count);
			}
		}

		/// <summary>
		/// Adds a cookie to the "cookies" input that the requests send.
		/// </summary>
		public static void AddCookie(ParameterSet parameters, string name, string value) {
			string cookies = parameters.Get("cookies");
			parameters.Set("cookies", (StringUtil.UV(cookies) ? "" : cookies + "; ") + name + "=" + value);
		}

		/// <summary>
		/// Adds the cookies of a "name=value; name=value" text.
		/// </summary>
		public static void AddSapCookie(string cookie, ParameterSet parameters) {
			foreach (string part in StringUtil.Split(cookie, ';')) {
				int index = part.IndexOf('=');
				if (index > 0) {
					AddCookie(parameters, part.Substring(0, index).Trim(), part.Substring(index + 1).Trim());
				}
			}
		}

		/// <summary>
		/// Hands the connection settings that the service reads from its inputs but that the
		/// mapping does not name (timeout, logfile, verbosity) on to the request parameters.
		/// </summary>
		public static void CopyLocalProperties(ParameterSet parameters, ConnectionCore settings) {
			foreach (string name in new string[] { "timeout", "logfile", "verbosity" }) {
				if (!StringUtil.UV(settings.GetString(name))) {
					parameters.Set(name, settings.GetString(name));
				}
			}
		}

		/// <summary>
		/// The statement behaviour of a command behaviour: the flags as they stand
		/// (CommandStatement.SchemaOnly asks for the columns without rows).
		/// </summary>
		public static int ToStatementBehavior(System.Data.CommandBehavior behavior) {
			return (int)behavior;
		}

		/// <summary>
		/// The DbType of a .NET type; Object for a type it has none for, and for null.
		/// </summary>
		public static System.Data.DbType ToDbType(System.Type type) {
			if (type == null) {
				return System.Data.DbType.Object;
			}
			switch (System.Type.GetTypeCode(type)) {
				case System.TypeCode.Boolean: return System.Data.DbType.Boolean;
				case System.TypeCode.Byte: return System.Data.DbType.Byte;
				case System.TypeCode.SByte: return System.Data.DbType.SByte;
				case System.TypeCode.Int16: return System.Data.DbType.Int16;
				case System.TypeCode.UInt16: return System.Data.DbType.UInt16;
				case System.TypeCode.Int32: return System.Data.DbType.Int32;
				case System.TypeCode.UInt32: return System.Data.DbType.UInt32;
				case System.TypeCode.Int64: return System.Data.DbType.Int64;
				case System.TypeCode.UInt64: return System.Data.DbType.UInt64;
				case System.TypeCode.Single: return System.Data.DbType.Single;
				case System.TypeCode.Double: return System.Data.DbType.Double;
				case System.TypeCode.Decimal: return System.Data.DbType.Decimal;
				case System.TypeCode.DateTime: return System.Data.DbType.DateTime;
				case System.TypeCode.String: return System.Data.DbType.String;
			}
			if (type == typeof(byte[])) {
				return System.Data.DbType.Binary;
			}
			if (type == typeof(System.Guid)) {
				return System.Data.DbType.Guid;
			}
			if (type == typeof(System.TimeSpan)) {
				return System.Data.DbType.Time;
			}
			if (type == typeof(DateTimeValue)) {
				return System.Data.DbType.DateTime;
			}
			return System.Data.DbType.Object;
		}
	}
}
