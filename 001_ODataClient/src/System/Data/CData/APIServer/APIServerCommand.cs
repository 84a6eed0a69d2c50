/*
 * Implements an ADO.NET command and a matching command builder whose statements are created and
 * run by the connection. The command caches parsed SQL per instance, keyed by lowercased text.
 * Each execution first ensures the connection exists and is open, then asks it for a statement and
 * turns the parameter collection into a ParameterList. The result is wrapped either in a data
 * reader or in a records-affected count. Readers call back into the command to copy output values
 * into parameters and, under CloseConnection, to close the statement and connection; the
 * asynchronous Begin/End pairs share one pending-request flag.
 */
namespace System.Data.CData.APIServer
{
  using System;
  using System.ComponentModel;
  using System.Data;
  using System.Data.Common;
  using ODataClient;

  [Designer("System.Data.CData.APIServer.APIServerCommandDesigner, System.Data.CData.APIServer.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  public class APIServerCommand : ODataCommandBase, IDbCommand, IDisposable, ICloneable
  {
    private APIServerConnection providerapiserverConnection;
    /// <summary>
    /// Holds the statement from the most recent execution, so the reader-closed handler can close
    /// it afterwards.
    /// </summary>
    private CommandStatement _adoStatement;
    private NonQueryEventHandler _nonQueryEvent;
    private ReaderQueryEventHandler _readerQueryEvent;
    /// <summary>
    /// Cache of parsed SQL keyed by lowercased command text, so texts differing only in letter case
    /// share one parse; it is filled by both the CommandText setter and GetSqlParser.
    /// </summary>
    private KeyedTypeMap<string, SqlParser> _sqlParsers;

    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
    private APIServerTransaction transaction = null;
    private APIServerParameterCollection parameters = new APIServerParameterCollection();
    private bool _designTimeVisible = true;
    private string _commandText = "";
    private int _commandTimeout = 60;
    /// <summary>
    /// Kept as an int because it is passed as-is to the connection's CreateStatement; the
    /// CommandType property casts it to and from the enum.
    /// </summary>
    private int _commandType = (int)CommandType.Text;
    /// <summary>
    /// Guards _pendingAsyncRequest, which both the non-query and reader Begin/End methods read and
    /// write, so one flag blocks a second asynchronous call of either kind.
    /// </summary>
    private object SyncObject = new object();
    private bool _pendingAsyncRequest = false;

    [Editor(typeof(AboutAPIServerConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("CData ADO.NET Provider for APIServer 2017 - www.vendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    public string About
    {
      get { return "CData ADO.NET Provider for APIServer 2017 [Build 6611]"; }
      // The setter discards the value, so designers and serializers can assign the property
      // without error while the getter stays fixed.
      set { }
    }

    public APIServerCommand() : this((string)null, (APIServerConnection)null)
    {
    }

    public APIServerCommand(string commandText) : this(commandText, (APIServerConnection)null)
    {
    }

    /// <summary>
    /// Copy constructor used by ICloneable.Clone. Each parameter is added through its own Clone()
    /// result rather than as the same instance. The parse cache is not copied but is refilled when
    /// CommandText is assigned through the chained constructor.
    /// </summary>
    public APIServerCommand(APIServerCommand cmd) : this(cmd.CommandText, cmd.Connection)
    {
      CommandTimeout = cmd.CommandTimeout;
      this.CommandType = cmd.CommandType;
      DesignTimeVisible = cmd.DesignTimeVisible;
      Transaction = cmd.Transaction;
      UpdatedRowSource = cmd.UpdatedRowSource;
      foreach (APIServerParameter parameter in cmd.Parameters)
        ((DbParameterCollection)Parameters).Add(parameter.Clone());
    }

    public APIServerCommand(string commandText, APIServerConnection connection) : this(commandText, connection, (APIServerTransaction)null)
    {
    }

    public APIServerCommand(string commandText, APIServerConnection connection, APIServerTransaction transaction)
    {
      // The cache must exist before CommandText is assigned below, because the setter writes into
      // it.
      _sqlParsers = new KeyedTypeMap<string, SqlParser>();
      Connection = connection;
      CommandText = commandText;
      Transaction = transaction;
    }

    public override string CommandText
    {
      get { return _commandText; }
      set
      {
        // Null or empty text is stored without parsing; any other text is parsed once per distinct
        // lowercased form, so setting "SELECT 1" and then "select 1" reuses the first parse.
        if (!StringUtil.IsNullOrEmpty(value))
        {
          string key = value.ToLower();
          if (!_sqlParsers.ContainsKey(key))
            _sqlParsers.Set(key, SqlParser.Parse(value));
        }
        _commandText = value;
      }
    }

    protected override DbConnection DbConnection
    {
      get { return providerapiserverConnection; }
      set
      {
        providerapiserverConnection = (APIServerConnection)value;
        UpdateConnection();
      }
    }

    public new APIServerConnection Connection
    {
      get { return providerapiserverConnection; }
      set
      {
        providerapiserverConnection = value;
        UpdateConnection();
      }
    }

    public override int CommandTimeout
    {
      get { return _commandTimeout; }
      set { _commandTimeout = value; }
    }

    public override CommandType CommandType
    {
      get { return (CommandType)_commandType; }
      set { _commandType = (int)value; }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return Parameters; }
    }

    public new APIServerParameterCollection Parameters
    {
      get { return parameters; }
    }

    [DefaultValue(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignOnly(true)]
    [Browsable(false)]
    public override bool DesignTimeVisible
    {
      get { return _designTimeVisible; }
      set { _designTimeVisible = value; }
    }

    protected override DbTransaction DbTransaction
    {
      get { return Transaction; }
      set { Transaction = (APIServerTransaction)value; }
    }

    public new APIServerTransaction Transaction
    {
      get { return transaction; }
      set { transaction = value; }
    }

    public override UpdateRowSource UpdatedRowSource
    {
      get { return updatedRowSource; }
      set { updatedRowSource = value; }
    }

    public override void Cancel()
    {
    }

    protected override DbParameter CreateDbParameter()
    {
      return new APIServerParameter();
    }

    public new APIServerParameter CreateParameter()
    {
      return new APIServerParameter();
    }

    public override int ExecuteNonQuery()
    {
      return ExecuteNonQuery(CommandBehavior.Default);
    }

    /// <summary>
    /// Returns the first column of the first row, or null when the reader yields no rows; the using
    /// block disposes the reader before returning.
    /// </summary>
    public override object ExecuteScalar()
    {
      VerifyConnectionPresentAndOpen();
      using (DbDataReader reader = ExecuteReader())
      {
        if (reader.Read())
          return reader.GetValue(0);
      }
      return null;
    }

    public IAsyncResult BeginExecuteNonQuery()
    {
      return BeginExecuteNonQuery(CommandBehavior.Default, (AsyncCallback)null, (object)null);
    }

    public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state)
    {
      return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
    }

    /// <summary>
    /// Clears the pending flag before EndInvoke, so a new asynchronous call may start even if
    /// EndInvoke then throws the exception raised during execution.
    /// </summary>
    public int EndExecuteNonQuery(IAsyncResult asyncResult)
    {
      lock (SyncObject)
      {
        _pendingAsyncRequest = false;
      }
      return _nonQueryEvent.EndInvoke(asyncResult);
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return ExecuteDataReader(behavior);
    }

    /// <summary>
    /// Builds a statement from the current type and text and applies the mapped behavior. It names
    /// the result from the statement metadata, or the default name when there is none, then
    /// executes with the derived parameters. Any failure, including from reader setup, is rethrown
    /// as a single API exception carrying the original message.
    /// </summary>
    private APIServerDataReader ExecuteDataReader(CommandBehavior behavior)
    {
      VerifyConnectionPresentAndOpen();
      try
      {
        // Only under CommandBehavior.CloseConnection does closing the reader also close the
        // statement and connection; otherwise the handler is null, and adding null to the Closed
        // event below changes nothing.
        EventHandler closedHandler = (behavior & CommandBehavior.CloseConnection) != 0 ? new EventHandler(OnDataReaderClosed) : null;
        _adoStatement = providerapiserverConnection.CreateStatement(_commandType, _commandText);
        _adoStatement.SetBehavior(ConnectionHelper.ToStatementBehavior(behavior));
        string resultName;
        if (_adoStatement.GetMetadata() == null)
          resultName = DefaultNames.ResultName;
        else
          resultName = _adoStatement.GetMetadata().GetName();
        APIServerDataReader reader = new APIServerDataReader(_adoStatement.Execute(DeriveParameters()), resultName);
        // Lets the reader push output and return values back into this command's parameters once
        // they have been fetched.
        reader.SetOutputFetchedHandler(new EventHandler(OnSPOutputResultFetched));
        reader.Closed += closedHandler;
        reader.Initialize();
        return reader;
      }
      catch (Exception ex)
      {
        throw ProviderErrors.CreateApiException(500, MessageFormatter.Format("Could not execute the specified command: {0}", new object[] { ex.Message }));
      }
    }

    /// <summary>
    /// Runs the statement and reports its records-affected count; a null result set counts as 0
    /// rows. Errors are wrapped the same way as in ExecuteDataReader.
    /// </summary>
    private int ExecuteNonQuery(CommandBehavior behavior)
    {
      VerifyConnectionPresentAndOpen();
      try
      {
        _adoStatement = providerapiserverConnection.CreateStatement(_commandType, _commandText);
        _adoStatement.SetBehavior(ConnectionHelper.ToStatementBehavior(behavior));
        ResultSet result = _adoStatement.Execute(DeriveParameters());
        if (result != null)
          return result.GetRecordsAffected();
        return 0;
      }
      catch (Exception ex)
      {
        throw ProviderErrors.CreateApiException(500, MessageFormatter.Format("Could not execute the specified command: {0}", new object[] { ex.Message }));
      }
    }

    /// <summary>
    /// The flag is checked and set inside one lock, so two threads cannot both start a request. The
    /// delegate's BeginInvoke then runs ExecuteNonQuery on a thread-pool thread, and the matching
    /// End method must be called to clear the flag.
    /// </summary>
    private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state)
    {
      lock (SyncObject)
      {
        if (_pendingAsyncRequest)
          throw ProviderErrors.CreateApiException(500, MessageFormatter.Format("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
        _pendingAsyncRequest = true;
      }
      _nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
      return _nonQueryEvent.BeginInvoke(behavior, callback, state);
    }

    /// <summary>
    /// Closes any reader this command still has open before starting a new one. The base
    /// ExecuteReader dispatches to ExecuteDbDataReader and so to ExecuteDataReader.
    /// </summary>
    public new APIServerDataReader ExecuteReader()
    {
      if (Reader != null && !Reader.IsClosed)
        Reader.Close();
      Reader = base.ExecuteReader();
      return (APIServerDataReader)Reader;
    }

    public new APIServerDataReader ExecuteReader(CommandBehavior behavior)
    {
      if (Reader != null && !Reader.IsClosed)
        Reader.Close();
      Reader = base.ExecuteReader(behavior);
      return (APIServerDataReader)Reader;
    }

    public IAsyncResult BeginExecuteReader(CommandBehavior behavior)
    {
      return BeginExecuteReader((AsyncCallback)null, (object)null, behavior);
    }

    public IAsyncResult BeginExecuteReader()
    {
      return BeginExecuteReader((AsyncCallback)null, (object)null, CommandBehavior.Default);
    }

    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state)
    {
      return BeginExecuteReader(callback, state, CommandBehavior.Default);
    }

    /// <summary>
    /// Shares the pending flag with BeginExecuteNonQuery, so a reader request fails while a
    /// non-query request is outstanding, and the reverse.
    /// </summary>
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior)
    {
      lock (SyncObject)
      {
        if (_pendingAsyncRequest)
          throw ProviderErrors.CreateApiException(500, MessageFormatter.Format("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
        _pendingAsyncRequest = true;
      }
      _readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
      return _readerQueryEvent.BeginInvoke(behavior, callback, state);
    }

    public APIServerDataReader EndExecuteReder(IAsyncResult asyncResult)
    {
      lock (SyncObject)
      {
        _pendingAsyncRequest = false;
      }
      return _readerQueryEvent.EndInvoke(asyncResult);
    }

    public override void Prepare()
    {
    }

    public void BuildParameters()
    {
    }

    /// <summary>
    /// Returns the cached parse for the lowercased text, parsing and storing it on first use; a
    /// null commandText throws from ToLower.
    /// </summary>
    internal override SqlParser GetSqlParser(string commandText)
    {
      string key = commandText.ToLower();
      if (_sqlParsers.ContainsKey(key))
        return _sqlParsers.Get(key);
      _sqlParsers.Set(key, SqlParser.Parse(commandText));
      return _sqlParsers.Get(key);
    }

    /// <summary>
    /// Rebuilds the parameter collection from the connection's procedure-parameters schema, with
    /// the command text as the restriction. Empty text throws before the existing parameters are
    /// cleared. Any later failure is wrapped as an API exception, possibly leaving the collection
    /// partly filled.
    /// </summary>
    internal void FillDeriveParameters()
    {
      string commandText = CommandText;
      if (string.IsNullOrEmpty(commandText))
        throw ProviderErrors.CreateApiException(500, MessageFormatter.Format("{0} property has not been initialized", new object[] { "CommandText" }));
      try
      {
        parameters.Clear();
        DataTable schema = Connection.GetSchema(SchemaCollections.ProcedureParameters, new string[] { commandText });
        foreach (DataRow row in schema.Rows)
        {
          string name = row["PARAMETER_NAME"] as string;
          DbType dbType = ConnectionHelper.ToDbType(row["DATA_TYPE"] as Type);
          APIServerParameter parameter = new APIServerParameter(name, dbType);
          // Mode matching ignores case: "OUT" gives Output and "INOUT" gives InputOutput, while a
          // null mode or any other value such as "IN" leaves the parameter as Input.
          string mode = row["PARAMETER_MODE"] as string;
          ParameterDirection direction = ParameterDirection.Input;
          if (mode != null)
          {
            StringComparison comparison = StringComparison.InvariantCultureIgnoreCase;
            if (mode.Equals("OUT", comparison))
              direction = ParameterDirection.Output;
            else if (mode.Equals("INOUT", comparison))
              direction = ParameterDirection.InputOutput;
          }
          parameter.Direction = direction;
          ((DbParameterCollection)parameters).Add(parameter);
        }
      }
      catch (Exception ex)
      {
        throw ProviderErrors.WrapAsApiException(ex);
      }
    }

    /// <summary>
    /// Converts each parameter into a ParameterInfo carrying its internal name, a numeric
    /// direction, a converted value and a data type, keeping the collection's order.
    /// </summary>
    internal override ParameterList DeriveParameters()
    {
      ParameterList list = new ParameterList();
      foreach (APIServerParameter parameter in Parameters)
      {
        int direction;
        // Direction codes are Input 0, Output 1 and InputOutput 2; ReturnValue falls to the
        // default and is sent as 1, the same as Output.
        switch (parameter.Direction)
        {
          case ParameterDirection.Input:
            direction = 0;
            break;
          case ParameterDirection.InputOutput:
            direction = 2;
            break;
          case ParameterDirection.Output:
            direction = 1;
            break;
          default:
            direction = 1;
            break;
        }
        object value = parameter.Value;
        // DateTime values are wrapped as DateTimeValue, TimeSpan values are passed as their tick
        // count, and DBNull becomes null.
        if (parameter.Value is DateTime)
          value = new DateTimeValue((DateTime)parameter.Value);
        else if (parameter.Value is TimeSpan)
          value = new DateTimeValue(((TimeSpan)parameter.Value).Ticks);
        else if (parameter.Value == (object)DBNull.Value)
          value = null;
        // A null value is always typed as Object. Otherwise a declared DbType is kept, while
        // DbType.Object is replaced by a type inferred from the value's runtime type.
        int dataType = (int)DbType.Object;
        if (value != null)
          dataType = (int)(parameter.DbType == DbType.Object ? ConnectionHelper.ToDbType(value.GetType()) : parameter.DbType);
        ParameterInfo info = new ParameterInfo(parameter.GetInternalName(), dataType, direction, value);
        info.SetFormat(OperationRegistry.ConverterOptions.Get(FeatureId.ParameterConverters, new string[0]));
        list.Add(info);
      }
      return list;
    }

    private void UpdateConnection()
    {
      ConnectionCore core = null;
      if (providerapiserverConnection != null)
        core = providerapiserverConnection.Core;
    }

    object ICloneable.Clone()
    {
      return new APIServerCommand(this);
    }

    /// <summary>
    /// Throws the coded exception when no connection is assigned and opens a connection that is not
    /// already Open. It then calls CheckLicense on every execution path that uses it.
    /// </summary>
    private void VerifyConnectionPresentAndOpen()
    {
      if (Connection == null)
        throw ProviderErrors.CreateCodeException(240);
      if (Connection.State != ConnectionState.Open)
        Connection.Open();
      Connection.CheckLicense();
    }

    private void OnDataReaderClosed(object sender, EventArgs e)
    {
      if (_adoStatement != null)
        _adoStatement.Close();
      if (Connection != null)
        Connection.Close();
    }

    /// <summary>
    /// Runs after the reader fetches output values and fills every Output, InputOutput and
    /// ReturnValue parameter by its internal name. A failed lookup is swallowed, so that parameter
    /// keeps its previous value.
    /// </summary>
    private void OnSPOutputResultFetched(object sender, EventArgs e)
    {
      OutputFetcher fetcher = (OutputFetcher)sender;
      if (parameters == null)
        return;
      foreach (APIServerParameter parameter in parameters)
      {
        if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.ReturnValue)
        {
          try
          {
            parameter.Value = fetcher.GetOutputValue(parameter.GetInternalName(), -99);
          }
          catch (Exception)
          {
          }
        }
      }
    }

    private delegate int NonQueryEventHandler(CommandBehavior behavior);

    private delegate APIServerDataReader ReaderQueryEventHandler(CommandBehavior behavior);
  }

  /// <summary>
  /// Generates insert, update and delete commands for a data adapter, using bracket-style quoting
  /// and @-prefixed parameter names.
  /// </summary>
  public class APIServerCommandBuilder : DbCommandBuilder
  {
    public APIServerCommandBuilder()
    {
      // Quote characters come from the converter options, falling back to "[" and "]" when they
      // are not configured.
      base.QuotePrefix = OperationRegistry.ConverterOptions.GetString(FeatureId.IdentifierQuoteOpen, "[");
      base.QuoteSuffix = OperationRegistry.ConverterOptions.GetString(FeatureId.IdentifierQuoteClose, "]");
    }

    public APIServerCommandBuilder(APIServerDataAdapter dataAdapter) : this()
    {
      DataAdapter = dataAdapter;
    }

    /// <summary>
    /// Static entry point that fills a command's parameters from the procedure metadata; a null
    /// command is reported as a wrapped ArgumentNullException.
    /// </summary>
    public static void DeriveParameters(APIServerCommand command)
    {
      if (command == null)
        throw ProviderErrors.WrapAsApiException(new ArgumentNullException("command"));
      command.FillDeriveParameters();
    }

    protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause)
    {
    }

    public override string QuoteIdentifier(string unquoted)
    {
      // Backslashes are escaped first, so the backslashes added for brackets are not doubled
      // again; for example a]b becomes a\]b and is returned as [a\]b] with the default quotes.
      unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
      return QuotePrefix + unquoted + QuoteSuffix;
    }

    public override string UnquoteIdentifier(string quoted)
    {
      if (string.IsNullOrEmpty(quoted))
        return quoted;
      // Only text starting with "[" is unquoted: the first and last characters are dropped and the
      // escapes are undone, so [a\]b] gives a]b. Any other text is returned unchanged.
      if (quoted[0] == '[')
      {
        quoted = quoted.Substring(1, quoted.Length - 2);
        quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
      }
      return quoted;
    }

    public new APIServerDataAdapter DataAdapter
    {
      get { return (APIServerDataAdapter)base.DataAdapter; }
      set { base.DataAdapter = (DbDataAdapter)value; }
    }

    public new APIServerCommand GetDeleteCommand()
    {
      return (APIServerCommand)base.GetDeleteCommand();
    }

    public new APIServerCommand GetDeleteCommand(bool useColumnsForParameterNames)
    {
      return (APIServerCommand)base.GetDeleteCommand(useColumnsForParameterNames);
    }

    public new APIServerCommand GetInsertCommand()
    {
      return (APIServerCommand)base.GetInsertCommand();
    }

    public new APIServerCommand GetInsertCommand(bool useColumnsForParameterNames)
    {
      return (APIServerCommand)base.GetInsertCommand(useColumnsForParameterNames);
    }

    protected override string GetParameterName(int ordinal)
    {
      // Ordinal names take the form @p0, @p1 and so on; placeholders in the generated SQL use the
      // same form, so names and placeholders match.
      return "@p" + ordinal;
    }

    protected override string GetParameterName(string name)
    {
      return "@" + name;
    }

    protected override string GetParameterPlaceholder(int ordinal)
    {
      return GetParameterName(ordinal);
    }

    /// <summary>
    /// Runs the source command with SchemaOnly to read column metadata; the finally block closes
    /// the reader even when GetSchemaTable throws.
    /// </summary>
    protected override DataTable GetSchemaTable(DbCommand srcCommand)
    {
      IDataReader reader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly);
      try
      {
        return reader.GetSchemaTable();
      }
      finally
      {
        reader.Close();
      }
    }

    public new APIServerCommand GetUpdateCommand()
    {
      return (APIServerCommand)base.GetUpdateCommand();
    }

    public new APIServerCommand GetUpdateCommand(bool useColumnsForParameterNames)
    {
      return (APIServerCommand)base.GetUpdateCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// The base class calls this both to detach from the adapter it currently holds and to attach
    /// to a new one. A match with base.DataAdapter therefore unsubscribes, and any other adapter is
    /// subscribed.
    /// </summary>
    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      if ((object)adapter == (object)base.DataAdapter)
        ((APIServerDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(OnRowUpdatingHandler);
      else
        ((APIServerDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(OnRowUpdatingHandler);
    }

    private void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e)
    {
      RowUpdatingHandler(e);
    }

    /// <summary>
    /// The getter always reports OverwriteChanges, whatever value is assigned through the base
    /// setter. Generated update and delete commands therefore follow that option's key-only
    /// matching.
    /// </summary>
    public override ConflictOption ConflictOption
    {
      get { return ConflictOption.OverwriteChanges; }
    }
  }
}
