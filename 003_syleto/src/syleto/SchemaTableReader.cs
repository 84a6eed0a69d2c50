/*
 * Turns ADO.NET schema DataTables into the library's metadata objects: tables and views, columns
 * from GetSchema or from a reader's schema table, procedure parameters and routines. It also
 * derives deduplicated schema and catalog lists from tables. Most fields are read through
 * GetValue, which falls back to a default for a missing, null or mistyped value, so a provider
 * that omits a column still produces entries. A null DataTable gives an empty array.
 */
namespace syleto
{
    using System;
    using System.Collections;
    using System.Data;

    internal class SchemaTableReader
    {
		/// <summary>
		/// The value is used only when its runtime type equals the type of the default. For
		/// example, a string NUMERIC_PRECISION with a default of 0 yields 0; byte, short and long
		/// values are converted when the default is an int. A null default accepts
		/// any non-null type. A missing column is caught and also yields the default.
		/// </summary>
		private static object GetValue(DataRow row, string column, object defaultValue)
		{
			object result = defaultValue;
			try
			{
				object value = row[column];

				if (value != null && value != (object)DBNull.Value && (defaultValue == null || value.GetType() == defaultValue.GetType()))
				{
					result = value;
				}
				else if (value != null && value != (object)DBNull.Value && defaultValue is int && (value is byte || value is short || value is long))
				{
					// For example, a short NUMERIC_SCALE of 2 with an int default yields 2 rather
					// than 0, while a decimal value with an int default still yields the default.
					result = Convert.ToInt32(value);
				}
			}
			catch
			{ }
			return result;
		}

		public static Cp[] ToTables(DataTable table, string type)
		{
			Cp[] tables = new Cp[0];
			if (table != null)
			{
				// When table is null the array stays empty, so the loop never reads rows.
				tables = new Cp[table.Rows.Count];
			}
			for (int index = 0; index < tables.Length; index++)
			{
				DataRow row = table.Rows[index];
				string catalog = (string)GetValue(row, "TABLE_CATALOG", "");
				string schema = (string)GetValue(row, "TABLE_SCHEMA", "");
				string name = (string)GetValue(row, "TABLE_NAME", "");
				// Only catalog, schema, name and the caller's type tag vary; the remaining
				// arguments are fixed.
				Cp entry = new Cp(catalog, schema, name, type, "", "", false, null);
				tables[index] = entry;
			}
			return tables;
		}

		public static CA[] ToColumns(DataTable table)
		{
			CA[] columns = new CA[0];
			if (table != null)
			{
				columns = new CA[table.Rows.Count];
			}
			for (int index = 0; index < columns.Length; index++)
			{
				DataRow row = table.Rows[index];
				string catalog = (string)GetValue(row, "TABLE_CATALOG", "");
				string schema = (string)GetValue(row, "TABLE_SCHEMA", "");
				string tableName = (string)GetValue(row, "TABLE_NAME", "");
				string name = (string)GetValue(row, "COLUMN_NAME", "");
				// A missing DATA_TYPE reaches bZ.R as the text DATA_TYPE_NOT_SPECIFIED.
				string dataType = (string)GetValue(row, "DATA_TYPE", "DATA_TYPE_NOT_SPECIFIED");
				int typeCode = bZ.R(dataType);
				// Length, precision and scale default to 0, and the flags below default to false,
				// when a value is absent or of another type.
				int length = (int)GetValue(row, "CHARACTER_MAXIMUM_LENGTH", 0);
				int precision = (int)GetValue(row, "NUMERIC_PRECISION", 0);
				int scale = (int)GetValue(row, "NUMERIC_SCALE", 0);
				bool allowNull = (bool)GetValue(row, "AllowDBNull", false);
				bool readOnly = (bool)GetValue(row, "IsReadOnly", false);
				bool isKey = (bool)GetValue(row, "IsKey", false);
				// The IsKey, IS_KEY and PRIMARY_KEY (SQLite) spellings are tried.
				if (!isKey)
				{
					isKey = (bool)GetValue(row, "IS_KEY", false) || (bool)GetValue(row, "PRIMARY_KEY", false);
				}
				bool autoIncrement = (bool)GetValue(row, "IsAutoIncrement", false);
				string comment = (string)GetValue(row, "COLUMN_COMMENT", "");
				// The row's position in the schema table becomes the column's index.
				CA column = new CA(index, null, catalog, schema, tableName, name, typeCode, length, precision, scale, dataType, false, false, false, allowNull, readOnly, isKey, autoIncrement, comment, null, null);
				columns[index] = column;
			}
			CA[] result = columns;
			return result;
		}

		public static CA[] ToResultColumns(DataTable table)
		{
			CA[] columns = new CA[0];
			if (table != null)
			{
				columns = new CA[table.Rows.Count];
			}
			for (int index = 0; index < columns.Length; index++)
			{
				DataRow row = table.Rows[index];
				string catalog = (string)GetValue(row, "BaseCatalogName", "");
				string schema = (string)GetValue(row, "BaseSchemaName", "");
				string tableName = (string)GetValue(row, "BaseTableName", "");
				string name = (string)GetValue(row, "ColumnName", "");
				// DataType holds a Type, and the Type default makes GetValue accept it. Its full
				// name, such as System.Int32, supplies both the input to bZ.R and the type name.
				Type dataType = (Type)GetValue(row, "DataType", typeof(string));
				int typeCode = bZ.R(dataType.FullName);
				string typeName = dataType.FullName;
				int size = (int)GetValue(row, "ColumnSize", 0);
				int precision = (int)GetValue(row, "NumericPrecision", 0);
				int scale = (int)GetValue(row, "NumericScale", 0);
				bool allowNull = (bool)GetValue(row, "AllowDBNull", false);
				// Read-only defaults to true here, unlike in ToColumns.
				bool readOnly = (bool)GetValue(row, "IsReadOnly", true);
				bool isKey = (bool)GetValue(row, "IsKey", false);
				bool autoIncrement = (bool)GetValue(row, "IsAutoIncrement", false);
				string description = (string)GetValue(row, "Description", "");
				CA column = new CA(index, null, catalog, schema, tableName, name, typeCode, size, precision, scale, typeName, false, false, false, allowNull, readOnly, isKey, autoIncrement, description, null, null);
				columns[index] = column;
			}
			CA[] result = columns;
			return result;
		}

		public static CC[] ToSchemas(Cp[] tables)
		{
			ArrayList schemas = new ArrayList();
			// Tables are scanned in order, and a catalog-and-schema pair is added the first time
			// it appears, compared by ib.dk. For example, tables in (c, dbo), (c, dbo) and (c, x)
			// give two schemas.
			for (int tableIndex = 0; tableIndex < tables.Length; tableIndex++)
			{
				Cp table = tables[tableIndex];
				string catalog = table.u();
				string schema = table.C();
				bool found = false;

				for (int index = 0; index < schemas.Count; index++)
				{
					CC existing = (CC)schemas[index];
					if (ib.dk(existing.b(), catalog) && ib.dk(existing.C(), schema))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					schemas.Add(new CC(catalog, schema, null));
				}
			}
			CC[] result = (CC[])schemas.ToArray(typeof(CC));
			return result;
		}

		public static string[] ToCatalogs(Cp[] tables)
		{
			ArrayList catalogs = new ArrayList();
			for (int tableIndex = 0; tableIndex < tables.Length; tableIndex++)
			{
				Cp table = tables[tableIndex];

				string catalog = table.u();
				bool found = false;

				for (int index = 0; index < catalogs.Count; index++)
				{
					string existing = (string)catalogs[index];
					if (ib.dk(catalog, existing))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					catalogs.Add(catalog);
				}
			}
			string[] result = (string[])catalogs.ToArray(typeof(string));
			return result;
		}

		public static Cr[] ToProcedureParameters(DataTable table)
		{
			Cr[] parameters = new Cr[0];
			if (table != null)
			{
				parameters = new Cr[table.Rows.Count];
			}
			for (int index = 0; index < parameters.Length; index++)
			{
				DataRow row = table.Rows[index];
				// ORDINAL_POSITION falls back to the row index.
				int position = (int)GetValue(row, "ORDINAL_POSITION", index);
				string catalog = (string)GetValue(row, "SPECIFIC_CATALOG", null);
				string schema = (string)GetValue(row, "SPECIFIC_SCHEMA", null);
				string procedure = (string)GetValue(row, "SPECIFIC_NAME", "");
				string name = (string)GetValue(row, "PARAMETER_NAME", "");
				string mode = (string)GetValue(row, "PARAMETER_MODE", "PARAMTER_MODE_NOT_SPECIFIED");
				string dataType = (string)GetValue(row, "DATA_TYPE", "PARAMTER_DATA_TYPE_NOT_SPECIFIED");
				// These three columns are read directly, not through GetValue, so a table without
				// any of them throws.
				object length = row["CHARACTER_MAXIMUM_LENGTH"];
				object precision = row["NUMERIC_PRECISION"];
				object scale = row["NUMERIC_SCALE"];
				string[] parts = new string[9];
				parts[0] = "[";
				parts[1] = catalog;
				parts[2] = "][";
				parts[3] = schema;
				parts[4] = "][";
				parts[5] = procedure;
				parts[6] = "][@";
				parts[7] = name;
				parts[8] = "]";
				// For example, catalog null, schema dbo, procedure p and name x give
				// [][dbo][p][@x], because string.Concat treats null as empty.
				string fullName = string.Concat(parts);
				int typeCode = bZ.R(dataType);
				string typeName = bZ.Q(typeCode);
				// Length is replaced by precision only when the length is missing. A length that
				// is present is kept.
				length = length != null && length != (object)DBNull.Value ? length : (precision != (object)DBNull.Value ? precision : null);
				string lengthText = length != null ? length.ToString() : null;
				// A DBNull scale is not null, so it becomes an empty string here.
				string scaleText = scale != null ? scale.ToString() : null;
				int[] sizes = Luf.u(typeCode, lengthText, scaleText);
				int size = sizes[0];
				int sizePrecision = sizes[1];
				int sizeScale = sizes[2];
				int direction;
				// IN maps to 1, INOUT to 2, OUT to 4, and any other mode, including the default
				// text, to 0.
				switch (mode)
				{
					case "IN":
						direction = 1;
						break;
					case "OUT":
						direction = 4;
						break;
					case "INOUT":
						direction = 2;
						break;
					default:
						direction = 0;
						break;
				}
				parameters[index] = new Cr(position, fullName, catalog, schema, procedure, name, direction, typeCode, size, sizePrecision, sizeScale, false, typeName, "", null);
			}
			Cr[] result = parameters;
			return result;
		}

		public static CJ[] ToRoutines(DataTable table)
		{
			CJ[] routines = new CJ[0];
			if (table != null)
			{
				routines = new CJ[table.Rows.Count];
			}
			for (int index = 0; index < routines.Length; index++)
			{
				DataRow row = table.Rows[index];
				string catalog = (string)GetValue(row, "SPECIFIC_CATALOG", "");
				string schema = (string)GetValue(row, "SPECIFIC_SCHEMA", "");
				string name = (string)GetValue(row, "SPECIFIC_NAME", "");
				// A routine without ROUTINE_TYPE is listed as PROCEDURE.
				string type = (string)GetValue(row, "ROUTINE_TYPE", "PROCEDURE");
				CJ routine = new CJ(catalog, schema, name, type, null, null);
				routines[index] = routine;
			}
			CJ[] result = routines;
			return result;
		}
	}
}
