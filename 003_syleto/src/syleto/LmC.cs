using System;

namespace syleto
{
	/// <summary>
	///     Represents a data model for a result set of accessing a MySQL database.
	/// </summary>
	/// <remarks>
	///     This class defines client-side states and behaviors of remote result set keeper.
	/// </remarks>
	internal sealed class LmC {
		// properties
		private LmZ[] columns;
		private dmL rows;
		private bool marked;
		private string databaseName;
		private Nv reader;
		// constructors
		/// <summary>
		///     Instantiates an ResultSet with the specified database and column model.
		/// </summary>
		public LmC(string database, LmZ[] fields) {
			databaseName = database;
			columns = fields;
			rows = new dmL();
			marked = false;
		}
		/// <summary>
		///     Instantiates an ResultSet with the specified database and column model and streamer.
		/// </summary>
		public LmC(string database, LmZ[] fields, duL row) {
			databaseName = database;
			columns = fields;
			rows = new dmL();
			rows.Add(row);
			marked = false;
		}
		/// <summary>
		///     Instantiates an ResultSet with the specified database and column model and table streamer.
		/// </summary>
		public LmC(string database, LmZ[] fields, dmL table) {
			databaseName = database;
			columns = fields;
			rows = table;
			marked = false;
		}
		/// <summary>
		///     Instantiates an ResultSet with the specified database and column model and stream reader.
		/// </summary>
		public LmC(string database, LmZ[] fields, Nv streamReader) {
			databaseName = database;
			columns = fields;
			rows = null;
			reader = streamReader;
			marked = false;
		}
		// public: deinitialize (GC assistant)
		public void C() {
			if (reader != null) {
				try {
					reader.rP();
				} catch (Exception) {
				}
			}
			columns = null;
			rows = null;
			reader = null;
		}
		public bool R() {
			return rows == null && reader != null;
		}
		/// <summary>
		/// Advances the stream. Returns false when the object is not in stream mode or when the
		/// reader throws.
		/// </summary>
		public bool Q() {
			if (this.R()) {
				try {
					return reader.rM();
				} catch (Exception) {
					return false;
				}
			}
			return false;
		}
		// internal:
		public bool p() {
			return marked;
		}
		public void i(bool value) {
			marked = value;
		}
		/// <summary>
		///     Gets the number of fields in the current row.
		/// </summary>
		public int l() {
			return columns.Length;
		}
		/// <summary>
		///     Gets the number of rows in the result set.
		/// </summary>
		public int b() {
			// In stream mode the row count is unknown and 0 is reported.
			if (rows == null) {
				return 0;
			}
			return rows.V();
		}
		/// <summary>
		///     Retrieves the field at the specified column model.
		/// </summary>
		public LmZ V(int index) {
			if (index <= -1 || index >= l()) {
				throw new LmA(3, ResourceMessages.Format("The index '{0}' is out of range.", new object[] { index }));
			}
			return columns[index];
		}
		/// <summary>
		///     Retrieves the value of the specified field.
		/// </summary>
		/// <remarks>
		///     Access the actual value through a stream.
		/// </remarks>
		public string J(int row, int column) {
			// A row of -1 reads the reader's current row. Any other value indexes into the
			// buffered rows.
			if (row == -1) {
				return this.ReadStreamValue(column);
			}
			return this.ReadRowValue(row, column, true);
		}
		private string ReadStreamValue(int column) {
			if (!this.R()) {
				throw new LmA(3, ResourceMessages.Format("The stream mode is expected.", new object[0]));
			}
			if (column < -1 || column >= l()) {
				throw new LmA(3, ResourceMessages.Format("The index '{0}' is out of range.", new object[] { column }));
			}
			try {
				LmZ field = columns[column];
				int type = field.y();
				// Column types 7, 10, 11 and 12 are formatted as dates. Other types are read as
				// text, falling back to the object's ToString, and then passed to SqlTypeConverter.NormalizeValue with the
				// column type.
				switch (type) {
				case 7:
				case 10:
				case 11:
				case 12:
					return FormatDate(type, ReadObject(reader, column));
				case 8:
				case 9:
				default: {
					string text;
					try {
						text = ReadString(reader, column);
					} catch (Exception) {
						text = ToText(ReadObject(reader, column), null);
					}
					return SqlTypeConverter.NormalizeValue(field.y(), text);
				}
				}
			} catch (Exception) {
				return null;
			}
		}
		/// <summary>
		///     Retrieves the value of the specified field.
		/// </summary>
		/// <remarks>
		///     Retrieve the value in broker representation.
		/// </remarks>
		private string ReadRowValue(int row, int column, bool convert) {
			if (row < -1 || row >= this.b()) {
				throw new LmA(3, ResourceMessages.Format("The index '{0}' is out of range.", new object[] { row }));
			}
			if (column < -1 || column >= l()) {
				throw new LmA(3, ResourceMessages.Format("The index '{0}' is out of range.", new object[] { column }));
			}
			// Values are looked up in the row item by the column's name g(), not by position.
			duL item = (duL)rows.W(row);
			LmZ field = columns[column];
			if (item == null || field == null) {
				return null;
			}
			try {
				string value = item.FX(field.g());
				if (convert) {
					return SqlTypeConverter.NormalizeValue(field.y(), value);
				}
				return value;
			} catch (LC) {
				return null;
			}
		}
		private static object ReadObject(Nv streamReader, int column) {
			try {
				return streamReader.rY(column);
			} catch (LC e) {
				throw e;
			}
		}
		private static string ReadString(Nv streamReader, int column) {
			try {
				return (string)streamReader.wG(column, 16);
			} catch (LC e) {
				throw e;
			}
		}
		// only for date and time typed columns
		private static string FormatDate(int type, object value) {
			if (value == null || value == (object)DBNull.Value) {
				return null;
			}
			LZ date;
			if (value is LZ) {
				date = (LZ)value;
			} else if (value is DateTime) {
				date = new LZ((DateTime)value);
			} else {
				return null;
			}
			// Type 10 is formatted as a date only, as "yyyy-MM-dd". Other types include the time,
			// as "yyyy-MM-dd HH:mm:ss".
			if (type == 10) {
				return Ai.q.d((object)date, "yyyy-MM-dd");
			}
			return Ai.q.d((object)date, "yyyy-MM-dd HH:mm:ss");
		}
		private static string ToText(object value, string defaultValue) {
			if (value == null || value == (object)DBNull.Value) {
				return defaultValue;
			}
			return value.ToString();
		}
	}
}
