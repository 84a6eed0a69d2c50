using System;
using System.Collections.Generic;
using System.Globalization;

namespace ODataClient {
	/// <summary>
	/// What a statement gives: its columns (ColumnInfo, typed by their type code), its rows as
	/// values of the columns' types, the number of records it changed (-1 for a query) and the
	/// values of its output parameters.
	/// </summary>
	internal class ResultSet {
		private List<ColumnInfo> columns = new List<ColumnInfo>();
		private List<string> sources = new List<string>();
		private List<object[]> rows = new List<object[]>();
		private int recordsAffected;
		private ParameterSet outputs = new ParameterSet();

		public ResultSet(int recordsAffected) {
			this.recordsAffected = recordsAffected;
		}

		public void AddColumn(ColumnInfo column) {
			AddColumn(column, column.GetName());
		}

		/// <summary>
		/// A column whose values the rows hold under another name (a column under an alias).
		/// </summary>
		public void AddColumn(ColumnInfo column, string source) {
			columns.Add(column);
			sources.Add(source);
		}

		/// <summary>
		/// Adds a row from the values of an output row, by column name (or the name the column is
		/// read from), each converted to the
		/// column's type; a missing or empty value is DBNull.
		/// </summary>
		public void AddRow(ParameterSet row) {
			object[] values = new object[columns.Count];
			for (int i = 0; i < values.Length; i++) {
				object value = GetValue(row, columns[i].GetName()) ?? GetValue(row, sources[i]);
				values[i] = value == null || (value is string && ((string)value).Length == 0 && GetColumnType(i) != typeof(string)) ? DBNull.Value : Convert(value, GetColumnType(i));
			}
			rows.Add(values);
		}

		/// <summary>
		/// A value set on the row, or, in a row that holds a table (the values as they were read,
		/// found through its column index), the value at the column's position.
		/// </summary>
		private static object GetValue(ParameterSet row, string name) {
			if (row.Count(name) == 0 && row.HasTable() && row.GetColumnIndex().ContainsKey(name)) {
				return row.GetRowValues().Get(System.Convert.ToInt32(row.GetColumnIndex().Get(name)));
			}
			return row.Count(name) == 0 ? null : row.GetValue(name);
		}

		public int GetColumnCount() {
			return columns.Count;
		}

		public ColumnInfo GetColumn(int index) {
			return columns[index];
		}

		public Type GetColumnType(int index) {
			return ToType(columns[index].GetDataType());
		}

		public int GetRowCount() {
			return rows.Count;
		}

		public object[] GetRow(int index) {
			return rows[index];
		}

		public int GetRecordsAffected() {
			return recordsAffected;
		}

		public ParameterSet GetOutputs() {
			return outputs;
		}

		/// <summary>
		/// The .NET type of a type code as EdmTypeMapper gives them.
		/// </summary>
		public static Type ToType(int dataType) {
			switch (dataType) {
				case 1: return typeof(byte[]);
				case 3: return typeof(bool);
				case 5: return typeof(DateTime);
				case 6: return typeof(DateTime);
				case 7: return typeof(decimal);
				case 8: return typeof(double);
				case 11: return typeof(int);
				case 12: return typeof(long);
				case 17: return typeof(TimeSpan);
				default: return typeof(string);
			}
		}

		private static object Convert(object value, Type type) {
			if (type.IsInstanceOfType(value)) {
				return value;
			}
			string text = System.Convert.ToString(value, CultureInfo.InvariantCulture);
			if (type == typeof(byte[])) {
				return System.Convert.FromBase64String(text);
			}
			if (type == typeof(DateTime)) {
				return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture).UtcDateTime;
			}
			if (type == typeof(TimeSpan)) {
				return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
			}
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
