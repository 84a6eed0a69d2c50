using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using ODataClient;

namespace System.Data.CData.APIServer {
/// <summary>
/// Reads the rows of a statement's ResultSet forward. Once the rows are read to their end, or the
/// reader is closed, the output-fetched handler gets an OutputFetcher over the statement's output
/// values; Closed is raised when the reader is closed.
/// </summary>
public class APIServerDataReader : DbDataReader {
  private ResultSet result;
  private string resultName;
  private int position = -1;
  private bool closed = false;
  private bool outputFetched = false;
  private EventHandler outputFetchedHandler;

  public event EventHandler Closed;

  internal APIServerDataReader(ResultSet result, string resultName) {
    this.result = result ?? new ResultSet(-1);
    this.resultName = resultName;
  }

  internal void SetOutputFetchedHandler(EventHandler handler) {
    outputFetchedHandler = handler;
  }

  /// <summary>
  /// Places the reader before the first row; a result without rows has its output at once.
  /// </summary>
  internal void Initialize() {
    position = -1;
    if (result.GetRowCount() == 0) {
      FetchOutput();
    }
  }

  private void FetchOutput() {
    if (!outputFetched) {
      outputFetched = true;
      if (outputFetchedHandler != null) {
        outputFetchedHandler(new OutputFetcher(result.GetOutputs()), EventArgs.Empty);
      }
    }
  }

  public override int Depth {
    get { return 0; }
  }

  public override int FieldCount {
    get { return result.GetColumnCount(); }
  }

  public override bool HasRows {
    get { return result.GetRowCount() > 0; }
  }

  public override bool IsClosed {
    get { return closed; }
  }

  public override int RecordsAffected {
    get { return result.GetRecordsAffected(); }
  }

  public override object this[int ordinal] {
    get { return GetValue(ordinal); }
  }

  public override object this[string name] {
    get { return GetValue(GetOrdinal(name)); }
  }

  public override void Close() {
    if (!closed) {
      FetchOutput();
      closed = true;
      if (Closed != null) {
        Closed(this, EventArgs.Empty);
      }
    }
  }

  public override bool Read() {
    CheckOpen();
    if (position < result.GetRowCount()) {
      position++;
    }
    if (position >= result.GetRowCount()) {
      FetchOutput();
      return false;
    }
    return true;
  }

  public override bool NextResult() {
    if (closed) {
      throw ProviderErrors.CreateApiException(500, MessageFormatter.Format("Invalid attempt to call NextResult when reader is closed.", new object[0]));
    }
    position = result.GetRowCount();
    FetchOutput();
    return false;
  }

  public override string GetName(int ordinal) {
    return result.GetColumn(ordinal).GetName();
  }

  public override int GetOrdinal(string name) {
    for (int i = 0; i < result.GetColumnCount(); i++) {
      if (string.Equals(result.GetColumn(i).GetName(), name, StringComparison.OrdinalIgnoreCase)) {
        return i;
      }
    }
    throw new IndexOutOfRangeException(name);
  }

  public override Type GetFieldType(int ordinal) {
    return result.GetColumnType(ordinal);
  }

  public override string GetDataTypeName(int ordinal) {
    return result.GetColumn(ordinal).GetProperty("SystemDataType");
  }

  public override object GetValue(int ordinal) {
    CheckOpen();
    if (position < 0) {
      throw ProviderErrors.CreateCodeException(301);
    }
    if (position >= result.GetRowCount()) {
      throw ProviderErrors.CreateCodeException(302);
    }
    return result.GetRow(position)[ordinal];
  }

  public override int GetValues(object[] values) {
    int count = Math.Min(values.Length, FieldCount);
    for (int i = 0; i < count; i++) {
      values[i] = GetValue(i);
    }
    return count;
  }

  public override bool IsDBNull(int ordinal) {
    return GetValue(ordinal) == DBNull.Value;
  }

  private object GetNotNull(int ordinal) {
    object value = GetValue(ordinal);
    if (value == DBNull.Value) {
      throw ProviderErrors.CreateCodeException(401);
    }
    return value;
  }

  public override bool GetBoolean(int ordinal) {
    return Convert.ToBoolean(GetNotNull(ordinal));
  }

  public override byte GetByte(int ordinal) {
    return Convert.ToByte(GetNotNull(ordinal));
  }

  public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) {
    byte[] data = (byte[])GetNotNull(ordinal);
    if (buffer == null) {
      return data.Length;
    }
    int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
    Array.Copy(data, dataOffset, buffer, bufferOffset, count);
    return count;
  }

  public override char GetChar(int ordinal) {
    return Convert.ToChar(GetNotNull(ordinal));
  }

  public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) {
    string data = GetString(ordinal);
    if (buffer == null) {
      return data.Length;
    }
    int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
    data.CopyTo((int)dataOffset, buffer, bufferOffset, count);
    return count;
  }

  public override DateTime GetDateTime(int ordinal) {
    return Convert.ToDateTime(GetNotNull(ordinal));
  }

  public override decimal GetDecimal(int ordinal) {
    return Convert.ToDecimal(GetNotNull(ordinal));
  }

  public override double GetDouble(int ordinal) {
    return Convert.ToDouble(GetNotNull(ordinal));
  }

  public override float GetFloat(int ordinal) {
    return Convert.ToSingle(GetNotNull(ordinal));
  }

  public override Guid GetGuid(int ordinal) {
    object value = GetNotNull(ordinal);
    return value is Guid ? (Guid)value : new Guid(value.ToString());
  }

  public override short GetInt16(int ordinal) {
    return Convert.ToInt16(GetNotNull(ordinal));
  }

  public override int GetInt32(int ordinal) {
    return Convert.ToInt32(GetNotNull(ordinal));
  }

  public override long GetInt64(int ordinal) {
    return Convert.ToInt64(GetNotNull(ordinal));
  }

  public override string GetString(int ordinal) {
    return Convert.ToString(GetNotNull(ordinal));
  }

  public override IEnumerator GetEnumerator() {
    return new DbEnumerator(this, false);
  }

  /// <summary>
  /// One row per column: its name, position, size, type, key and null flags and its table.
  /// </summary>
  public override DataTable GetSchemaTable() {
    DataTable table = new DataTable("SchemaTable");
    table.Columns.Add("ColumnName", typeof(string));
    table.Columns.Add("ColumnOrdinal", typeof(int));
    table.Columns.Add("ColumnSize", typeof(int));
    table.Columns.Add("NumericPrecision", typeof(int));
    table.Columns.Add("NumericScale", typeof(int));
    table.Columns.Add("DataType", typeof(Type));
    table.Columns.Add("ProviderType", typeof(int));
    table.Columns.Add("IsLong", typeof(bool));
    table.Columns.Add("AllowDBNull", typeof(bool));
    table.Columns.Add("IsReadOnly", typeof(bool));
    table.Columns.Add("IsRowVersion", typeof(bool));
    table.Columns.Add("IsUnique", typeof(bool));
    table.Columns.Add("IsKey", typeof(bool));
    table.Columns.Add("IsAutoIncrement", typeof(bool));
    table.Columns.Add("BaseCatalogName", typeof(string));
    table.Columns.Add("BaseSchemaName", typeof(string));
    table.Columns.Add("BaseTableName", typeof(string));
    table.Columns.Add("BaseColumnName", typeof(string));
    table.Columns.Add("Description", typeof(string));
    for (int i = 0; i < result.GetColumnCount(); i++) {
      ColumnInfo column = result.GetColumn(i);
      string tableName = StringUtil.UV(column.GetTableName()) ? resultName : column.GetTableName();
      table.Rows.Add(column.GetName(), i, column.B(), 0, 0, result.GetColumnType(i), (int)ConnectionHelper.ToDbType(result.GetColumnType(i)), false,
        StringUtil.UC(column.lA(), true), column.lc(), false, column.IsKey(), column.IsKey(), false, "", "", tableName, column.GetName(), column.lW());
    }
    return table;
  }

  private void CheckOpen() {
    if (closed) {
      throw ProviderErrors.CreateCodeException(300);
    }
  }
}
}
