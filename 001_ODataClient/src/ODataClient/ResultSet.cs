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
		private List<object[]> rows = new List<object[]>();
		private int recordsAffected;
		private ParameterSet outputs = new ParameterSet();

		public ResultSet(int recordsAffected) {
			this.recordsAffected = recordsAffected;
		}

		public void AddColumn(ColumnInfo column) {
			columns.Add(column);
		}

		/// <summary>
		/// Adds a row from the values of an output row, by column name, each converted to the
		/// column's type; a missing or empty value is DBNull.
		/// </summary>
		public void AddRow(ParameterSet row) {
			object[] values = new object[columns.Count];
			for (int i = 0; i < values.Length; i++) {
				object value = row.GetValue(columns[i].GetName());
				values[i] = value == null || (value is string && ((string)value).Length == 0 && GetColumnType(i) != typeof(string)) ? DBNull.Value : Convert(value, GetColumnType(i));
			}
			rows.Add(values);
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
