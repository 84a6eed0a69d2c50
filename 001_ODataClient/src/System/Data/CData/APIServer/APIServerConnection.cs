/*
 * Implements the ADO.NET connection for the provider. Connection settings are parsed into a string
 * builder, and on Open each known setting is copied into the inherited handle unless the handle
 * already holds a value; the base class then performs the actual open. State, timeout and
 * transaction calls are answered by that handle, and transactions reach it only when a converter
 * feature flag is on. Most failures are rewrapped through ProviderErrors. A companion
 * LicenseProvider class supplies the License object named by the LicenseProvider attribute, using
 * a saved key at runtime or LicenseHelper otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.Versioning;
using System.Text;
using System.Security;
using System.Transactions;
using ZenraRa;
using ODataClient;

namespace System.Data.CData.APIServer {
/// <summary>
/// The ADO.NET connection object for the CData ADO.NET Provider for APIServer 2017.
/// </summary>
[ToolboxItem("System.Data.CData.APIServer.APIServerConnectionToolboxItem, System.Data.CData.APIServer.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
[Designer("System.Data.CData.APIServer.APIServerConnectionDesigner, System.Data.CData.APIServer.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
[LicenseProvider(typeof(APIServerConnectionExtraValues))]
public class APIServerConnection : ProviderConnectionBase, ICloneable {
	private License lob;
  /// <summary>
  /// Holds the parsed connection properties. ConnectionString reads and writes through this
  /// builder, and Open copies each named setting from it into the handle.
  /// </summary>
  internal APIServerConnectionStringBuilder connString = new APIServerConnectionStringBuilder();
  private int daysLeft = -1;
  private static readonly object licenseManagerLock = new object();

  /// <summary>
  /// The Editor attribute hooks AboutAPIServerConnectionTypeEditor into the designer's property
  /// grid. The getter returns a fixed build string and the setter discards anything assigned, so
  /// the property works as read-only display text.
  /// </summary>
  [Editor(typeof(AboutAPIServerConnectionTypeEditor), typeof(UITypeEditor))]
  [ParenthesizePropertyName(true)]
  [DefaultValue("CData ADO.NET Provider for APIServer 2017 - www.vendor.example")]
  [Description("Information about the component. Click to visit the product web page.")]
  public string About {
    get { return "CData ADO.NET Provider for APIServer 2017 [Build 6611]"; }
    set {}
  }



  /// <summary>
  /// Returns the product name for the underlying data source.
  /// </summary>
  internal override string GetDataSourceProductName() {return "CData ADO.NET Provider for APIServer 2017";}



  /// <summary>
  /// Returns the product version for the underlying data source.
  /// </summary>
  internal override string GetDataSourceProductVersion() {return "17.0.6611.0";}


  static APIServerConnection() {
    // Runs once per application domain before the type is first used, so the message language is
    // set before any instance exists.
    Localization.SetLanguage("en");
  }

	/// <summary>
	/// Initializes a new instance of the APIServerConnection class.
	/// </summary>
  public APIServerConnection() : this("") {
  }

  ~APIServerConnection() {
}

	/// <summary>
	/// Initializes a new instance of the APIServerConnection class using the supplied connection settings.
	/// </summary>
	/// <param name="settings">An instance of APIServerConnectionStringBuilder that holds the connection properties.</param>
  public APIServerConnection(APIServerConnectionStringBuilder settings) : this(settings.ConnectionString, null ) {
  }

	/// <summary>
	/// Initializes a new instance of the APIServerConnection class using the supplied connection settings.
	/// </summary>
	/// <param name="settings">An instance of APIServerConnectionStringBuilder that holds the connection properties.</param>
	/// <param name="rtk">An optional runtime license key.</param>
  public APIServerConnection(APIServerConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {
  }

	/// <summary>
	/// Initializes a new instance of the APIServerConnection class using the supplied connection string.
	/// </summary>
	/// <param name="connectionString">The connection string that contains the component connection settings.</param>
  public APIServerConnection(string connectionString) : this(connectionString, null) {
  }

	/// <summary>
	/// Initializes a new instance of the APIServerConnection class using the supplied connection string.
	/// </summary>
	/// <param name="connectionString">The connection string that contains the component connection settings.</param>
	/// <param name="rtk">An optional runtime license key.</param>
  public APIServerConnection(string connectionString, string rtk) {
    // Every public constructor ends here. Assigning the property goes through its setter, so
    // CheckState and the builder parse also run for the empty string passed by the parameterless
    // constructor.
    this.ConnectionString = connectionString;
  }

  /// <summary>
  /// Log event for capturing diagnostic information.
  /// </summary>
  public new event LogHandler Log {
    add {
      // Adding a handler also registers this connection with the handle as its log target.
      logHandlers += value;
      handle.SetLog(this);
    }
    remove {
      // Removing any handler clears the handle's log target before the handler is dropped, even if
      // other handlers are still subscribed.
      handle.SetLog(null);
      logHandlers -= value;
    }
  }

	/// <summary>
	///  A string that contains the connection settings for the APIServer.
	/// </summary>
  public override string ConnectionString {
    get {
      return this.connString.ConnectionString;
    }
    set {
      // CheckState runs before the builder is updated, so if it throws, the stored string is left
      // unchanged.
      CheckState();
      this.connString.ConnectionString = value;
    }
  }

	/// <summary>
	/// The time to wait while establishing a connection.
	/// </summary>
  public override int ConnectionTimeout {
    get {
      // The value comes from the handle, not from connString.
      return this.handle.GetTimeout();
    }
  }

	/// <summary>
	/// A string representing the database name.
	/// </summary>
  public override string Database {
    get {
      // Always empty; ChangeDatabase below likewise does nothing.
      return "";
    }
  }

	/// <summary>
	/// The name of the data source.
	/// </summary>
  public override string DataSource {
    get {
      return "CData ADO.NET Provider for APIServer 2017";
    }
  }



	///<summary>
	/// The DbProviderFactory for this connection.
	///</summary>
  override protected DbProviderFactory DbProviderFactory {
    get {
      // This protected factory and the typed ProviderFactory below both return the same singleton
      // instance.
      return APIServerProviderFactory.Instance;
    }
  }

	public new APIServerProviderFactory ProviderFactory {
		get {
			return APIServerProviderFactory.Instance;
		}
	}

	/// <summary>
	/// The version of the underlying APIServer.
	/// </summary>
	/// <returns>A string representing the version of the underlying APIServer.</returns>
  public override string ServerVersion {
    get {
      return "17.0.6611.0";
    }
  }

	/// <summary>
	/// Returns the state of the connection.
	/// </summary>
  public override ConnectionState State {
    get {
      // The handle's IsOpen flag is the only input, so only Open or Closed is ever reported.
      return this.handle.IsOpen() ? ConnectionState.Open : ConnectionState.Closed;
    }
  }

  override protected DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
    // Routes the base DbConnection.BeginTransaction path to the typed overload below.
    return this.BeginTransaction(isolationLevel);
  }

  public static new void RegisterFunction(CustomFunction function) {
    // Registration is static through FunctionRegistry and is not tied to any connection instance.
    FunctionRegistry.Register(function);
  }

  public new APIServerTransaction BeginTransaction(IsolationLevel isolationLevel) {
    // When the SupportsTransactions flag is off (false is the default here), no handle call is
    // made. A local transaction with ReadCommitted isolation is returned and the requested level
    // is ignored. Commit and Rollback on that transaction then do nothing, because
    // CommitTransaction and RollbackTransaction check the same flag.
    bool transactionsEnabled = OperationRegistry.ConverterOptions.GetFlag(FeatureId.SupportsTransactions, false);
    if (transactionsEnabled) {
      try {
        if (this.State != ConnectionState.Open) {
          // A closed connection is opened implicitly, so BeginTransaction can be the first call
          // after construction.
          Open();
        }
        // The enum's numeric value is passed on; for example, IsolationLevel.ReadCommitted becomes
        // 4096 and Serializable becomes 1048576.
        handle.BeginTransaction((int)isolationLevel);
        handle.DoTask();
        // The transaction object is created only after both handle calls return without throwing.
        return new APIServerTransaction(this, isolationLevel);
      } catch (Exception ex) {
        // Any failure, including one from the implicit Open, is rewrapped through
        // ProviderErrors.WrapAsApiException.
        throw ProviderErrors.WrapAsApiException(ex);
      }
    } else {
      return new APIServerTransaction(this);
    }
  }

	public override void EnlistTransaction(System.Transactions.Transaction transaction) {
	}

	public override void ChangeDatabase(string databaseName) {
	}

	public override void Close() {
    try {
      // The state is captured before and after base.Close so that StateChange fires only on a real
      // transition. Closing a connection that is already closed raises no event.
      ConnectionState oldState = State;
      base.Close();
      if (oldState != State) { 
        OnStateChange(new StateChangeEventArgs(oldState, State)); 
      }
    } catch (Exception ex) {
      // Unlike Open, this wraps every exception, DbException included.
      throw ProviderErrors.WrapAsApiException(ex);
    }
	}

	/// <summary>
	/// Creates a DbCommand object associated with the APIServerConnection.
	/// </summary>
	/// <returns>A DbCommand object that uses the APIServerConnection for its connection.</returns>
  override protected DbCommand CreateDbCommand() {
    // Commands start with empty text bound to this connection; the caller sets CommandText
    // afterwards.
    return new APIServerCommand("", this);
  }

	/// <summary>
	/// Creates an APIServerCommand object associated with the APIServerConnection.
	/// </summary>
	/// <returns>An APIServerCommand object that uses the APIServerConnection for its connection.</returns>
  new public APIServerCommand CreateCommand() {
    return new APIServerCommand("", this);
  }

	/// <summary>
	/// Opens a connection to a APIServer with the property settings specified by the ConnectionString.
	/// </summary>
	public override void Open() {
    // Opening a connection that is already open throws before any property is copied.
    if (this.handle.IsOpen()) {
      throw ProviderErrors.CreateCodeException(200);
	}
    try {

      // Each block below copies one builder setting into the handle only when GetProperty returns
      // null for that name. Values supplied earlier through SetConnectionProperty therefore win
      // over the connection string: after SetConnectionProperty("Timeout", 30), Open leaves
      // Timeout at 30 whatever the string says.
      if (handle.GetProperty("AuthScheme") == null) {
        handle.SetProperty("AuthScheme", connString.AuthScheme.ToString());
      }

      if (handle.GetProperty("AuthToken") == null) {
        handle.SetProperty("AuthToken", connString.AuthToken.ToString());
      }

      if (handle.GetProperty("AutoCache") == null) {
        // Settings reach the handle as text from ToString, so a bool set to true arrives as
        // "True".
        handle.SetProperty("AutoCache", connString.AutoCache.ToString());
      }

      if (handle.GetProperty("CacheConnection") == null) {
        handle.SetProperty("CacheConnection", connString.CacheConnection.ToString());
      }

      if (handle.GetProperty("CacheLocation") == null) {
        handle.SetProperty("CacheLocation", connString.CacheLocation.ToString());
      }

      if (handle.GetProperty("CacheMetadata") == null) {
        handle.SetProperty("CacheMetadata", connString.CacheMetadata.ToString());
      }

      if (handle.GetProperty("CacheProvider") == null) {
        handle.SetProperty("CacheProvider", connString.CacheProvider.ToString());
      }

      if (handle.GetProperty("CacheQueryResult") == null) {
        handle.SetProperty("CacheQueryResult", connString.CacheQueryResult.ToString());
      }

      if (handle.GetProperty("CacheTolerance") == null) {
        handle.SetProperty("CacheTolerance", connString.CacheTolerance.ToString());
      }

      if (handle.GetProperty("CallbackURL") == null) {
        handle.SetProperty("CallbackURL", connString.CallbackURL.ToString());
      }

      if (handle.GetProperty("CustomHeaders") == null) {
        handle.SetProperty("CustomHeaders", connString.CustomHeaders.ToString());
      }

      if (handle.GetProperty("CustomUrlParams") == null) {
        handle.SetProperty("CustomUrlParams", connString.CustomUrlParams.ToString());
      }

      if (handle.GetProperty("DataFormat") == null) {
        handle.SetProperty("DataFormat", connString.DataFormat.ToString());
      }

      if (handle.GetProperty("EnableForeignKeyDetection") == null) {
        handle.SetProperty("EnableForeignKeyDetection", connString.EnableForeignKeyDetection.ToString());
      }

      if (handle.GetProperty("FirewallPassword") == null) {
        handle.SetProperty("FirewallPassword", connString.FirewallPassword.ToString());
      }

      if (handle.GetProperty("FirewallPort") == null) {
        handle.SetProperty("FirewallPort", connString.FirewallPort.ToString());
      }

      if (handle.GetProperty("FirewallServer") == null) {
        handle.SetProperty("FirewallServer", connString.FirewallServer.ToString());
      }

      if (handle.GetProperty("FirewallType") == null) {
        handle.SetProperty("FirewallType", connString.FirewallType.ToString());
      }

      if (handle.GetProperty("FirewallUser") == null) {
        handle.SetProperty("FirewallUser", connString.FirewallUser.ToString());
      }

      if (handle.GetProperty("IncludeDualTable") == null) {
        handle.SetProperty("IncludeDualTable", connString.IncludeDualTable.ToString());
      }

      if (handle.GetProperty("InitiateOAuth") == null) {
        handle.SetProperty("InitiateOAuth", connString.InitiateOAuth.ToString());
      }

      if (handle.GetProperty("KerberosSPN") == null) {
        handle.SetProperty("KerberosSPN", connString.KerberosSPN.ToString());
      }

      if (handle.GetProperty("LimitKeySize") == null) {
        handle.SetProperty("LimitKeySize", connString.LimitKeySize.ToString());
      }

      if (handle.GetProperty("Location") == null) {
        handle.SetProperty("Location", connString.Location.ToString());
      }

      if (handle.GetProperty("Logfile") == null) {
        handle.SetProperty("Logfile", connString.Logfile.ToString());
      }

      if (handle.GetProperty("MapToInt") == null) {
        handle.SetProperty("MapToInt", connString.MapToInt.ToString());
      }

      if (handle.GetProperty("MapToLongVarchar") == null) {
        handle.SetProperty("MapToLongVarchar", connString.MapToLongVarchar.ToString());
      }

      if (handle.GetProperty("MapToWVarchar") == null) {
        handle.SetProperty("MapToWVarchar", connString.MapToWVarchar.ToString());
      }

      if (handle.GetProperty("MaximumColumnSize") == null) {
        handle.SetProperty("MaximumColumnSize", connString.MaximumColumnSize.ToString());
      }

      if (handle.GetProperty("MaxLogFileSize") == null) {
        handle.SetProperty("MaxLogFileSize", connString.MaxLogFileSize.ToString());
      }

      if (handle.GetProperty("OAuthClientId") == null) {
        handle.SetProperty("OAuthClientId", connString.OAuthClientId.ToString());
      }

      if (handle.GetProperty("OAuthClientSecret") == null) {
        handle.SetProperty("OAuthClientSecret", connString.OAuthClientSecret.ToString());
      }

      if (handle.GetProperty("OAuthVerifier") == null) {
        handle.SetProperty("OAuthVerifier", connString.OAuthVerifier.ToString());
      }

      if (handle.GetProperty("ODataVersion") == null) {
        handle.SetProperty("ODataVersion", connString.ODataVersion.ToString());
      }

      if (handle.GetProperty("Offline") == null) {
        handle.SetProperty("Offline", connString.Offline.ToString());
      }

      if (handle.GetProperty("Other") == null) {
        handle.SetProperty("Other", connString.Other.ToString());
      }

      if (handle.GetProperty("Password") == null) {
        handle.SetProperty("Password", connString.Password.ToString());
      }

      if (handle.GetProperty("ProxyAuthScheme") == null) {
        handle.SetProperty("ProxyAuthScheme", connString.ProxyAuthScheme.ToString());
      }

      if (handle.GetProperty("ProxyAutoDetect") == null) {
        handle.SetProperty("ProxyAutoDetect", connString.ProxyAutoDetect.ToString());
      }

      if (handle.GetProperty("ProxyExceptions") == null) {
        handle.SetProperty("ProxyExceptions", connString.ProxyExceptions.ToString());
      }

      if (handle.GetProperty("ProxyPassword") == null) {
        handle.SetProperty("ProxyPassword", connString.ProxyPassword.ToString());
      }

      if (handle.GetProperty("ProxyPort") == null) {
        handle.SetProperty("ProxyPort", connString.ProxyPort.ToString());
      }

      if (handle.GetProperty("ProxyServer") == null) {
        handle.SetProperty("ProxyServer", connString.ProxyServer.ToString());
      }

      if (handle.GetProperty("ProxySSLType") == null) {
        handle.SetProperty("ProxySSLType", connString.ProxySSLType.ToString());
      }

      if (handle.GetProperty("ProxyUser") == null) {
        handle.SetProperty("ProxyUser", connString.ProxyUser.ToString());
      }

      if (handle.GetProperty("PseudoColumns") == null) {
        handle.SetProperty("PseudoColumns", connString.PseudoColumns.ToString());
      }

      if (handle.GetProperty("Readonly") == null) {
        handle.SetProperty("Readonly", connString.Readonly.ToString());
      }

      if (handle.GetProperty("RTK") == null) {
        handle.SetProperty("RTK", connString.RTK.ToString());
      }

      if (handle.GetProperty("SSLClientCert") == null) {
        handle.SetProperty("SSLClientCert", connString.SSLClientCert.ToString());
      }

      if (handle.GetProperty("SSLClientCertPassword") == null) {
        handle.SetProperty("SSLClientCertPassword", connString.SSLClientCertPassword.ToString());
      }

      if (handle.GetProperty("SSLClientCertSubject") == null) {
        handle.SetProperty("SSLClientCertSubject", connString.SSLClientCertSubject.ToString());
      }

      if (handle.GetProperty("SSLClientCertType") == null) {
        handle.SetProperty("SSLClientCertType", connString.SSLClientCertType.ToString());
      }

      if (handle.GetProperty("SSLServerCert") == null) {
        handle.SetProperty("SSLServerCert", connString.SSLServerCert.ToString());
      }

      if (handle.GetProperty("SupportEnhancedSQL") == null) {
        handle.SetProperty("SupportEnhancedSQL", connString.SupportEnhancedSQL.ToString());
      }

      if (handle.GetProperty("Tables") == null) {
        handle.SetProperty("Tables", connString.Tables.ToString());
      }

      if (handle.GetProperty("Timeout") == null) {
        handle.SetProperty("Timeout", connString.Timeout.ToString());
      }

      if (handle.GetProperty("UpperCaseIdentifiers") == null) {
        handle.SetProperty("UpperCaseIdentifiers", connString.UpperCaseIdentifiers.ToString());
      }

      if (handle.GetProperty("Url") == null) {
        handle.SetProperty("Url", connString.Url.ToString());
      }

      if (handle.GetProperty("User") == null) {
        handle.SetProperty("User", connString.User.ToString());
      }

      if (handle.GetProperty("UseSimpleNames") == null) {
        handle.SetProperty("UseSimpleNames", connString.UseSimpleNames.ToString());
      }

      if (handle.GetProperty("Verbosity") == null) {
        handle.SetProperty("Verbosity", connString.Verbosity.ToString());
      }

      if (handle.GetProperty("Views") == null) {
        handle.SetProperty("Views", connString.Views.ToString());
      }
      // Undocumented properties are applied last and without the null check, so they overwrite
      // both earlier handle values and the settings copied above.
      foreach (KeyValuePair<string, string> kvp in this.connString.UndocumentedProperties) {
        this.handle.SetProperty(kvp.Key, kvp.Value);
      }
      // The same before-and-after comparison as in Close, so StateChange fires only when base.Open
      // actually changes the state.
      ConnectionState oldState = this.State;
      base.Open();
      if (oldState != this.State) { 
        OnStateChange(new StateChangeEventArgs(oldState, State)); 
      }
    } catch (ArgumentException) {
      // ArgumentException and DbException propagate unchanged so callers see the original type;
      // anything else is wrapped below.
      throw;
    } catch (DbException) {
      throw;
    } catch (Exception ex) {
      throw ProviderErrors.WrapAsApiException(ex);
    }
  }

  internal void CheckLicense()
  {
    // Compares the local clock with a fixed cutoff and throws a LicenseException built by
    // MessageFormatter once the cutoff has passed. CompareTo is strictly greater, so any moment
    // after midnight at the start of the cutoff day already throws.
    DateTime curDate = DateTime.Now;
    if (curDate.CompareTo(new DateTime(2018, 5, 6)) > 0)
    {
      throw MessageFormatter.CreateException("LicenseException", "The beta version of {0} used by this application has expired.\nPlease visit {1} for an updated version.", new object[] { "CData Provider for APIServer 2017", "www.vendor.example" });
    }
  }

	/// <summary>
	/// Gets result the given response. 
	/// </summary>
  public Hashtable GetLastResult() {
      // Delegates to the inherited GetLastResponse and returns its table as is.
      return this.GetLastResponse();
  }

	/// <summary>
	/// Test the connection with the current connection settings. 
	/// </summary>
  public void TestConnection() {
      // Runs the inherited Authenticate with the current settings, and nothing here wraps what it
      // throws.
      this.Authenticate();
  }

	/// <summary>
	/// Permits to set additional connection properties that may not be exposed in the properties.
	/// </summary>
  public void SetConnectionProperty(string name, object value) {
    // Writes straight to the handle. Because Open only fills properties the handle lacks, a value
    // set here before Open takes precedence over the connection string for that name.
    this.handle.SetProperty(name, value);
  }

	/// <summary>
	/// Returns schema table with tables names.
	/// </summary>
	public override DataTable GetSchema() {
		// With no arguments the Tables collection is returned, and the overload below passes null
		// restrictions.
		return this.GetSchema(SchemaCollections.Tables);
	}

	/// <summary>
	/// Returns schema table with actual name of requested collection.
	/// </summary>
	public override DataTable GetSchema(string collection) {
		return this.GetSchema(collection, null);
	}



	/// <summary>
	/// Returns schema table with collection and restrictions supplied.
	/// </summary>
	public override DataTable GetSchema(string collection, string[] restrictions) {
    try {
      // DbException passes through unchanged; every other failure from the schema lookup is
      // wrapped.
      return this.GetSchemaTableInternal(collection, restrictions);
    } catch (DbException) {
      throw;
    } catch (Exception ex) {
      throw ProviderErrors.WrapAsApiException(ex);
    }
  }

  public virtual void CommitTransaction() {
    // With the flag off this does nothing, which matches the local transaction that
    // BeginTransaction returns in that case.
    bool transactionsEnabled = OperationRegistry.ConverterOptions.GetFlag(FeatureId.SupportsTransactions, false);
    if (transactionsEnabled) {
      try {
        if (this.State != ConnectionState.Open) {
          // A commit needs an open connection. The code-201 exception thrown here is itself caught
          // below and passed through WrapAsApiException.
          throw ProviderErrors.CreateCodeException(201);
        }
        handle.CommitTransaction();
      } catch (Exception ex) {
        throw ProviderErrors.WrapAsApiException(ex);
      }
    }
  }

  public virtual void RollbackTransaction() {
    // Mirrors CommitTransaction: nothing happens when the flag is off; otherwise an open
    // connection is required and the rollback goes through the handle.
    bool transactionsEnabled = OperationRegistry.ConverterOptions.GetFlag(FeatureId.SupportsTransactions, false);
    if (transactionsEnabled) {
      try {
        if (this.State != ConnectionState.Open) {
          throw ProviderErrors.CreateCodeException(201);
        }
        handle.RollbackTransaction();
      } catch (Exception ex) {
        throw ProviderErrors.WrapAsApiException(ex);
      }
    }
  }

  /// <summary>
  /// Calls the specified configuration target and returns the value.
  /// </summary>
  /// <param name="config">Object path and config option, separated by a space.</param>
  /// <returns>Requested configuration value.</returns>
  new public string Config(string config)
  {
    // The argument is parsed into a ConnectionStringText and handed to the inherited
    // ExecuteConfig, whose result is returned as is.
    ConnectionStringText callconfig = new ConnectionStringText(config);
    return this.ExecuteConfig(callconfig);
  }

  public static new void ClearPool(APIServerConnection connection) {
    // A null connection is ignored; otherwise only the pool keyed by that connection's
    // GetConnectionKey is cleared.
    if (connection != null) {
      ConnectionPool.ClearPool(connection.GetConnectionKey());
    }
  }

  public static void ClearAllPools() {
    ConnectionPool.ClearAllPools();
  }

	/// <summary>
	/// Creates a duplicate of the existing connection.
	/// </summary>
	/// <returns>The cloned connection object.</returns>
  public object Clone() {
    // The clone is built from the connection string alone, so log handlers subscribed on this
    // instance are not carried over.
    return new APIServerConnection(this.ConnectionString);
  }
}

  /// <summary>
  /// Supplies the License object for the connection class, which names this provider in its
  /// LicenseProvider attribute.
  /// </summary>
  internal sealed class APIServerConnectionExtraValues : LicenseProvider
  {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      int numberOfDays = 0;
      LicenseKey resource = null;
      string key = null;
      if (context == null)
      {
        // A null context yields no license at all.
        return null;
      }
      else if (context.UsageMode == LicenseUsageMode.Runtime)
      {
        // At runtime, a key saved in the license context is turned into a LicenseKey and returned
        // directly.
        key = context.GetSavedLicenseKey(type, null);
        if (key != null)
        {
          // The key is encoded with the system default code page and a NUL is appended, so a
          // 3-character ASCII key becomes 4 bytes.
          resource = new LicenseKey(Encoding.Default.GetBytes(key + "\0"));
          APIServerConnection peek = (APIServerConnection)instance;
        }
        if (resource != null)
        {
          return resource;
        }
      }
      if (resource == null)
      {
        // This path is reached at design time, or at runtime when no key was saved. LicenseHelper
        // is asked for a key, any exception is swallowed, and a key it returns is saved into the
        // context.
        key = null;
        try
        {
          key = LicenseHelper.GetLicenseKey(1, type, ref numberOfDays);
        }
        catch (Exception) { }
        if (key != null)
        {
          context.SetSavedLicenseKey(type, key);
        }
      }

      // A LicenseKey built from null is returned whether or not LicenseHelper produced a key, so a
      // non-null context never gets null from this method.
      return new LicenseKey(null);
    }
  }

}
