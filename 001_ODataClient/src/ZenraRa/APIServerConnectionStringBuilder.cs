/*
 * Keeps the settings of an OData API Server connection string as typed fields that mirror a
 * DbConnectionStringBuilder's text dictionary, so a property grid or code can edit them one by
 * one. Every property setter writes its field and then stores the text under a spaced display name
 * in the base dictionary. TryGetValue and TrySetValue map any key, with whitespace removed and
 * case ignored, onto those properties. Reading ConnectionString walks Keys and emits only the
 * entries present in the base dictionary, then appends values for a fixed list of extra lowercase
 * names that live in a separate dictionary. Clear and Remove restore the same defaults that the
 * DefaultValue attributes declare.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.IO;

namespace ZenraRa {
/// <summary>
/// Url is the property a PropertyGrid selects first when it shows this object.
/// </summary>
[DefaultProperty("Url")]
[TypeConverter(typeof(APIServerConnectionStringBuilderPropertySorter))]
public class APIServerConnectionStringBuilder : DbConnectionStringBuilder {
  /// <summary>
  /// Typed backing stores for the properties below. TryGetValue reads them, and Clear and Remove
  /// reset them to each property's default. The same value also sits as text in the base dictionary
  /// once a setter has run.
  /// </summary>
  private string _AuthScheme;

  private string _AuthToken;

  /// <summary>
  /// Boolean settings are held as bool here but stored in the base dictionary as the text
  /// Convert.ToString gives, "True" or "False".
  /// </summary>
  private bool _AutoCache;

  private string _CacheConnection;

  private string _CacheLocation;

  private bool _CacheMetadata;

  private string _CacheProvider;

  private bool _CacheQueryResult;

  /// <summary>
  /// Numeric-looking settings such as this one, LimitKeySize, Timeout and ProxyPort are kept as
  /// strings; nothing in this class parses or range-checks them, so "abc" is accepted just as "600"
  /// is.
  /// </summary>
  private string _CacheTolerance;

  private string _CallbackURL;

  private string _CustomHeaders;

  private string _CustomUrlParams;

  private string _DataFormat;

  private bool _EnableForeignKeyDetection;

  private string _FirewallPassword;

  private string _FirewallPort;

  private string _FirewallServer;

  private string _FirewallType;

  private string _FirewallUser;

  private bool _IncludeDualTable;

  private string _InitiateOAuth;

  private string _KerberosSPN;

  private string _LimitKeySize;

  private string _Location;

  private string _Logfile;

  private bool _MapToInt;

  private string _MapToLongVarchar;

  private bool _MapToWVarchar;

  private string _MaximumColumnSize;

  private string _MaxLogFileSize;

  private string _OAuthClientId;

  private string _OAuthClientSecret;

  private string _OAuthVerifier;

  private string _ODataVersion;

  private bool _Offline;

  private string _Other;

  private string _Password;

  private string _ProxyAuthScheme;

  private bool _ProxyAutoDetect;

  private string _ProxyExceptions;

  private string _ProxyPassword;

  private string _ProxyPort;

  private string _ProxyServer;

  private string _ProxySSLType;

  private string _ProxyUser;

  private string _PseudoColumns;

  private bool _Readonly;

  private string _RTK;

  private string _SSLClientCert;

  private string _SSLClientCertPassword;

  private string _SSLClientCertSubject;

  private string _SSLClientCertType;

  private string _SSLServerCert;

  private bool _SupportEnhancedSQL;

  private string _Tables;

  private string _Timeout;

  private bool _UpperCaseIdentifiers;

  private string _Url;

  private string _User;

  private bool _UseSimpleNames;

  private string _Verbosity;

  private string _Views;

  /// <summary>
  /// Values for the extra lowercase keys listed by GetDefaultUndocumentedPropertyList. These never
  /// reach the base dictionary, so the ConnectionString getter appends them in a separate pass. The
  /// field is null until first used and is set back to null by Clear.
  /// </summary>
  private Dictionary<string, string> _undocumentedProperties;


  /// <summary>
  /// Per-instance copy of the extra key names, filled on first use; Clear does not reset it.
  /// </summary>
  private List<string> _providerUndocumentedPropertyList;
 
  /// <summary>
  /// Starts from an empty string, which leaves every field at the default Clear assigns and the
  /// base dictionary empty.
  /// </summary>
  public APIServerConnectionStringBuilder() : this(""){
  }
  
  /// <summary>
  /// Cache for the Keys result, built on the first read and reused afterwards.
  /// </summary>
  private ReadOnlyCollection<string> _validKeyWords = null;
  /// <summary>
  /// Ordinal, case-insensitive comparer used for every name match in Remove, TryGetValue and
  /// TrySetValue, so "URL" and "url" select the same property without culture-specific casing
  /// rules.
  /// </summary>
  private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
  /// <summary>
  /// Clear runs first so the typed fields hold their defaults before the string is applied; the
  /// ConnectionString setter then changes only the keys the string names.
  /// </summary>
  public APIServerConnectionStringBuilder(string connString) {
    Clear();
    ConnectionString = connString;
  }
  /// <summary>
  /// Declared without override, so it hides the base property: code holding a
  /// DbConnectionStringBuilder reference reads and writes the base version and skips the parse and
  /// rewrite done here.
  /// </summary>
  public string ConnectionString {
    get {
      ODataClient.ConnectionStringWriter builder = new ODataClient.ConnectionStringWriter();
      string propName;
      object propVal;
      string value;
      // Keys yields the spaced display names, which are lowercased here, so "Auth Scheme" becomes
      // "auth scheme".
      foreach(string key in Keys){
        propName = key.ToLowerInvariant();
        // ShouldSerialize asks the base dictionary, whose lookups ignore case, whether the key was
        // ever stored by a property setter. Settings that were never assigned are left out even
        // though their fields hold defaults. TryGetValue then matches the same name after
        // stripping its spaces.
        if (ShouldSerialize(propName) && TryGetValue(propName, out propVal)){
          // The value is read again through the indexer and formatted with the invariant culture.
          // Example: after AuthScheme = "BASIC" and Offline = true, this loop adds the pairs
          // ("auth scheme", "BASIC") and ("offline", "True") and nothing else.
          builder.Add(propName, (this[propName] == null) ? null : Convert.ToString(this[propName], CultureInfo.InvariantCulture));
        }
      }

      // Second pass for the extra keys. A key is emitted only when a value was stored for it in
      // UndocumentedProperties, and the order follows the fixed list rather than the order in
      // which values were set.
      foreach(string key in ProviderUndocumentedPropertyList){
        propName = key.ToLowerInvariant();
        if (UndocumentedProperties.ContainsKey(propName)){
          builder.Add(propName, UndocumentedProperties[propName]);
        }
      }

      // The writer joins the collected pairs into the final string that is returned.
      value = builder.ToConnectionString();
      return value;
    }
    set {
      // For null or empty input the base setter clears the builder. Because Clear is overridden
      // below, the typed fields go back to their defaults as well, and the extra-key dictionary is
      // dropped.
      if (string.IsNullOrEmpty(value)){
        base.ConnectionString = value;
        return;
      }

      // Non-empty input is parsed by the ODataClient parser and re-emitted by its writer before it
      // reaches the base setter. The base setter then assigns each pair through the indexer
      // overridden below, which routes it to a typed property via TrySetValue. A key that matches
      // no property throws the ArgumentException built by InvalidKeyword.
      ODataClient.ConnectionStringParser connStringParser = new ODataClient.ConnectionStringParser(value);
      ODataClient.ConnectionStringProperty prop;
      ODataClient.ConnectionStringWriter builder = new ODataClient.ConnectionStringWriter();
      // The loop ends when Next returns null; each property name and value is passed to the writer
      // unchanged.
      while ((prop = connStringParser.Next())!=null){
        builder.Add(prop.Property, prop.Value);
      }
      base.ConnectionString = builder.ToConnectionString();
    }
  }
  #region Connection Properties
  /// <summary>
  /// The DefaultValue on each property must equal what Clear and Remove assign, here "NONE". A
  /// PropertyGrid uses it to decide whether the value is shown as changed and what Reset restores.
  /// </summary>
  [Category("Authentication")]
  [CandidateValue("NONE,NTLM,BASIC,DIGEST,NEGOTIATE,SHAREPOINTONLINE")]
  [TypeConverter(typeof(APIServerConnectionStringBuilderConverter))]
  [RefreshProperties(RefreshProperties.All)]
  [MyBrowsable]
  [DisplayName("Auth Scheme")]
  [DefaultValue("NONE")]
  [Description("The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, NEGOTIATE, or SHAREPOINTONLINE.")]
  public string AuthScheme {
    // The getter reads only the typed field; it never consults the base dictionary.
    get { string value = _AuthScheme; return value; }
    // Writes the field first, then stores the text under "Auth Scheme". That name must be spelled
    // as in Keys and Remove, apart from case, or ShouldSerialize will not find it and the value
    // will drop out of ConnectionString.
    set {  _AuthScheme = value; SetValue("Auth Scheme", value);
     }
  }

  [Category("Authentication")]
  [DisplayName("Auth Token")]
  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("The auth token used to authenticate to the API Server.")]
  public string AuthToken {
    get { string value = _AuthToken; return value; }
    set {  _AuthToken = value; SetValue("Auth Token", value);
     }
  }

  [DisplayName("Auto Cache")]
  [DefaultValue(false)]
  [RefreshProperties(RefreshProperties.All)]
  [Category("Caching")]
  [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider . Configured with CacheQueryResult .")]
  public bool AutoCache {
    get { bool value = _AutoCache; return value; }
    // Through TrySetValue the incoming text must parse with Convert.ToBoolean, so "true" or
    // "False" work, while "1" or "yes" throw FormatException before this setter runs.
    set {  _AutoCache = value; SetValue("Auto Cache", value);
     }
  }

  /// <summary>
  /// Nothing here ties this value to CacheProvider or CacheLocation; each of the three is stored on
  /// its own, whatever the others hold.
  /// </summary>
  [DefaultValue("")]
  [Description("The connection string for the cache database. Always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
  [Category("Caching")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Cache Connection")]
  public string CacheConnection {
    get { string value = _CacheConnection; return value; }
    set {  _CacheConnection = value; SetValue("Cache Connection", value);
     }
  }

  [Category("Caching")]
  [Description("Specifies the path to the cache when caching to a file.")]
  [DisplayName("Cache Location")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  public string CacheLocation {
    get { string value = _CacheLocation; return value; }
    set {  _CacheLocation = value; SetValue("Cache Location", value);
     }
  }

  [Category("Caching")]
  [DefaultValue(false)]
  [DisplayName("Cache Metadata")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("Whether or not to cache the table metadata to a file store.")]
  public bool CacheMetadata {
    get { bool value = _CacheMetadata; return value; }
    set {  _CacheMetadata = value; SetValue("Cache Metadata", value);
     }
  }

  [Description("The name of the provider to be used to cache data.")]
  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("Caching")]
  [DisplayName("Cache Provider")]
  public string CacheProvider {
    get { string value = _CacheProvider; return value; }
    set {  _CacheProvider = value; SetValue("Cache Provider", value);
     }
  }

  [Description("With AutoCache set, caches each row read from a SELECT query's results. Without this, the provider will attempt to fully replicate the table before executing the actual query against the replication database.")]
  [DisplayName("Cache Query Result")]
  [DefaultValue(false)]
  [Category("Caching")]
  [RefreshProperties(RefreshProperties.All)]
  public bool CacheQueryResult {
    get { bool value = _CacheQueryResult; return value; }
    // Assigning true stores "True" in the base dictionary; the ConnectionString getter reads the
    // typed field back and emits "True" as well.
    set {  _CacheQueryResult = value; SetValue("Cache Query Result", value);
     }
  }

  /// <summary>
  /// The default "600" is text. The same literal appears in Clear and in Remove, and all three must
  /// change together.
  /// </summary>
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("600")]
  [Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
  [DisplayName("Cache Tolerance")]
  [Category("Caching")]
  public string CacheTolerance {
    get { string value = _CacheTolerance; return value; }
    set {  _CacheTolerance = value; SetValue("Cache Tolerance", value);
     }
  }

  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Callback URL")]
  [Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
  [DefaultValue("")]
  [Category("OAuth")]
  public string CallbackURL {
    get { string value = _CallbackURL; return value; }
    set {  _CallbackURL = value; SetValue("Callback URL", value);
     }
  }

  /// <summary>
  /// The multi-line editor lets a property grid enter several lines; they are kept as one string,
  /// line breaks included, and stored as a single value.
  /// </summary>
  [Category("Misc")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Description("Other headers as determined by the user (optional).")]
  [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
  [DisplayName("Custom Headers")]
  public string CustomHeaders {
    get { string value = _CustomHeaders; return value; }
    set {  _CustomHeaders = value; SetValue("Custom Headers", value);
     }
  }

  [Category("Misc")]
  [DefaultValue("")]
  [Description("The custom query string to be included in the request.")]
  [DisplayName("Custom Url Params")]
  [RefreshProperties(RefreshProperties.All)]
  public string CustomUrlParams {
    get { string value = _CustomUrlParams; return value; }
    set {  _CustomUrlParams = value; SetValue("Custom Url Params", value);
     }
  }

  /// <summary>
  /// The default is the empty string, which is not one of the listed candidate values; Clear and
  /// Remove also leave it empty.
  /// </summary>
  [TypeConverter(typeof(APIServerConnectionStringBuilderConverter))]
  [Description("The data format to retrieve data in. Select either ATOM or JSON.")]
  [DisplayName("Data Format")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("Misc")]
  [DefaultValue("")]
  [CandidateValue("ATOM,JSON")]
  public string DataFormat {
    get { string value = _DataFormat; return value; }
    set {  _DataFormat = value; SetValue("Data Format", value);
     }
  }

  [Category("")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(false)]
  [Description("Whether to detect the ForeignKeys in ODBC.")]
  [DisplayName("Enable Foreign Key Detection")]
  public bool EnableForeignKeyDetection {
    get { bool value = _EnableForeignKeyDetection; return value; }
    set {  _EnableForeignKeyDetection = value; SetValue("Enable Foreign Key Detection", value);
     }
  }

  /// <summary>
  /// PasswordPropertyText only masks the value in a property grid. The plain text is still held in
  /// the field and in the base dictionary, and it appears in the ConnectionString output once set.
  /// </summary>
  [Description("A password used to authenticate to a proxy-based firewall.")]
  [DisplayName("Firewall Password")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [PasswordPropertyText(true)]
  [Category("Firewall")]
  public string FirewallPassword {
    get { string value = _FirewallPassword; return value; }
    set {  _FirewallPassword = value; SetValue("Firewall Password", value);
     }
  }

  [RefreshProperties(RefreshProperties.All)]
  [Description("The TCP port for a proxy-based firewall.")]
  [Category("Firewall")]
  [DefaultValue("")]
  [DisplayName("Firewall Port")]
  public string FirewallPort {
    get { string value = _FirewallPort; return value; }
    set {  _FirewallPort = value; SetValue("Firewall Port", value);
     }
  }

  [Description("The name or IP address of a proxy-based firewall.")]
  [Category("Firewall")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [DisplayName("Firewall Server")]
  public string FirewallServer {
    get { string value = _FirewallServer; return value; }
    set {  _FirewallServer = value; SetValue("Firewall Server", value);
     }
  }

  [Category("Firewall")]
  [Description("The protocol used by a proxy-based firewall.")]
  [DisplayName("Firewall Type")]
  [RefreshProperties(RefreshProperties.All)]
  [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
  [TypeConverter(typeof(APIServerConnectionStringBuilderConverter))]
  [DefaultValue("NONE")]
  public string FirewallType {
    // Any string is accepted here, including text outside the candidate list; the default "NONE"
    // is set by Clear and restored by Remove.
    get { string value = _FirewallType; return value; }
    set {  _FirewallType = value; SetValue("Firewall Type", value);
     }
  }

  [DisplayName("Firewall User")]
  [DefaultValue("")]
  [Category("Firewall")]
  [Description("The user name to use to authenticate with a proxy-based firewall.")]
  [RefreshProperties(RefreshProperties.All)]
  public string FirewallUser {
    get { string value = _FirewallUser; return value; }
    set {  _FirewallUser = value; SetValue("Firewall User", value);
     }
  }

  [Category("")]
  [DisplayName("Include Dual Table")]
  [DefaultValue(false)]
  [RefreshProperties(RefreshProperties.All)]
  [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
  public bool IncludeDualTable {
    get { bool value = _IncludeDualTable; return value; }
    set {  _IncludeDualTable = value; SetValue("Include Dual Table", value);
     }
  }

  [RefreshProperties(RefreshProperties.All)]
  [TypeConverter(typeof(APIServerConnectionStringBuilderConverter))]
  [CandidateValue("OFF,GETANDREFRESH,REFRESH")]
  [Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
  [Category("OAuth")]
  [DisplayName("Initiate OAuth")]
  [DefaultValue("OFF")]
  public string InitiateOAuth {
    // Defaults to "OFF" here, in Clear and in Remove; a value from TrySetValue is stored as given,
    // with no check against the candidates.
    get { string value = _InitiateOAuth; return value; }
    set {  _InitiateOAuth = value; SetValue("Initiate OAuth", value);
     }
  }

  [DefaultValue("")]
  [Description("The service principal name for the Kerberos domain controller.")]
  [Category("Misc")]
  [DisplayName("Kerberos SPN")]
  [RefreshProperties(RefreshProperties.All)]
  public string KerberosSPN {
    get { string value = _KerberosSPN; return value; }
    set {  _KerberosSPN = value; SetValue("Kerberos SPN", value);
     }
  }

  [DisplayName("Limit Key Size")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [Description("The maximum length of a primary key column.")]
  [DefaultValue("255")]
  public string LimitKeySize {
    get { string value = _LimitKeySize; return value; }
    set {  _LimitKeySize = value; SetValue("Limit Key Size", value);
     }
  }

  /// <summary>
  /// The folder editor only helps pick a path in the grid; the setter accepts any text and does not
  /// check that the directory exists.
  /// </summary>
  [DisplayName("Location")]
  [RefreshProperties(RefreshProperties.All)]
  [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
  [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
  [DefaultValue("")]
  [Category("Schema")]
  public string Location {
    get { string value = _Location; return value; }
    set {  _Location = value; SetValue("Location", value);
     }
  }

  [Category("Logging")]
  [DefaultValue("")]
  [DisplayName("Logfile")]
  [RefreshProperties(RefreshProperties.All)]
  [Editor(typeof(FileSelector), typeof(UITypeEditor))]
  [Description("A path to the log file.")]
  public string Logfile {
    // The path is stored as given; nothing here checks that the file or its folder exists.
    get { string value = _Logfile; return value; }
    set {  _Logfile = value; SetValue("Logfile", value);
     }
  }

  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(false)]
  [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
  [DisplayName("Map To Int")]
  [Category("")]
  public bool MapToInt {
    get { bool value = _MapToInt; return value; }
    set {  _MapToInt = value; SetValue("Map To Int", value);
     }
  }

  /// <summary>
  /// The default "-1" is kept as text like the other numeric-looking settings, in the attribute, in
  /// Clear and in Remove.
  /// </summary>
  [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
  [Category("")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Map To Long Varchar")]
  [DefaultValue("-1")]
  public string MapToLongVarchar {
    get { string value = _MapToLongVarchar; return value; }
    set {  _MapToLongVarchar = value; SetValue("Map To Long Varchar", value);
     }
  }

  /// <summary>
  /// One of the few booleans whose default is true: Clear and Remove set it to true, matching
  /// DefaultValue(true).
  /// </summary>
  [DisplayName("Map To WVarchar")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
  [DefaultValue(true)]
  public bool MapToWVarchar {
    get { bool value = _MapToWVarchar; return value; }
    set {  _MapToWVarchar = value; SetValue("Map To WVarchar", value);
     }
  }

  [DisplayName("Maximum Column Size")]
  [Description("The maximum column size.")]
  [Category("")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("16000")]
  public string MaximumColumnSize {
    get { string value = _MaximumColumnSize; return value; }
    set {  _MaximumColumnSize = value; SetValue("Maximum Column Size", value);
     }
  }

  /// <summary>
  /// Text such as "10MB" is stored exactly as written; no unit parsing happens in this class.
  /// </summary>
  [Category("Logging")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
  [DisplayName("Max Log File Size")]
  [DefaultValue("")]
  public string MaxLogFileSize {
    get { string value = _MaxLogFileSize; return value; }
    set {  _MaxLogFileSize = value; SetValue("Max Log File Size", value);
     }
  }

  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
  [DisplayName("OAuth Client Id")]
  [Category("OAuth")]
  public string OAuthClientId {
    get { string value = _OAuthClientId; return value; }
    set {  _OAuthClientId = value; SetValue("OAuth Client Id", value);
     }
  }

  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [DisplayName("OAuth Client Secret")]
  [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
  [Category("OAuth")]
  public string OAuthClientSecret {
    get { string value = _OAuthClientSecret; return value; }
    set {  _OAuthClientSecret = value; SetValue("OAuth Client Secret", value);
     }
  }

  [Description("The verifier code returned from the OAuth authorization URL.")]
  [DisplayName("OAuth Verifier")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Category("OAuth")]
  public string OAuthVerifier {
    get { string value = _OAuthVerifier; return value; }
    set {  _OAuthVerifier = value; SetValue("OAuth Verifier", value);
     }
  }

  [RefreshProperties(RefreshProperties.All)]
  [Description("The version of OData to use. By default the provider will attempt to autodetect the version.")]
  [CandidateValue("AUTO,2.0,3.0,4.0")]
  [DefaultValue("AUTO")]
  [TypeConverter(typeof(APIServerConnectionStringBuilderConverter))]
  [Category("Misc")]
  [DisplayName("OData Version")]
  public string ODataVersion {
    // "AUTO" is the default here, in Clear and in Remove; TrySetValue stores any other text
    // unchanged.
    get { string value = _ODataVersion; return value; }
    set {  _ODataVersion = value; SetValue("OData Version", value);
     }
  }

  [DefaultValue(false)]
  [Category("Caching")]
  [DisplayName("Offline")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("Use offline mode to get the data from the cache instead of the live source.")]
  public bool Offline {
    // Stored as a bool and serialized as "True" or "False"; false is the default after Clear.
    get { bool value = _Offline; return value; }
    set {  _Offline = value; SetValue("Offline", value);
     }
  }

  [Category("")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [DisplayName("Other")]
  [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
  public string Other {
    // Kept as a single string; its contents are not split into separate keys by this class.
    get { string value = _Other; return value; }
    set {  _Other = value; SetValue("Other", value);
     }
  }

  [Description("The password used to authenticate to the OData site.")]
  [Category("Authentication")]
  [DisplayName("Password")]
  [PasswordPropertyText(true)]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  public string Password {
    // Masked in the grid by PasswordPropertyText, but returned in plain text by the getter and by
    // TryGetValue.
    get { string value = _Password; return value; }
    set {  _Password = value; SetValue("Password", value);
     }
  }

  [Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
  [DisplayName("Proxy Auth Scheme")]
  [RefreshProperties(RefreshProperties.All)]
  [TypeConverter(typeof(APIServerConnectionStringBuilderConverter))]
  [DefaultValue("BASIC")]
  [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
  [Category("Proxy")]
  public string ProxyAuthScheme {
    get { string value = _ProxyAuthScheme; return value; }
    set {  _ProxyAuthScheme = value; SetValue("Proxy Auth Scheme", value);
     }
  }

  /// <summary>
  /// Defaults to true in the attribute, in Clear and in Remove, unlike most of the other booleans.
  /// </summary>
  [DisplayName("Proxy Auto Detect")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("This indicates whether to use the system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
  [Category("Proxy")]
  [DefaultValue(true)]
  public bool ProxyAutoDetect {
    get { bool value = _ProxyAutoDetect; return value; }
    set {  _ProxyAutoDetect = value; SetValue("Proxy Auto Detect", value);
     }
  }

  [DefaultValue("")]
  [Description("A semicolon separated list of hosts or IPs that will be exempt from connecting through the ProxyServer .")]
  [Category("Proxy")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Proxy Exceptions")]
  public string ProxyExceptions {
    get { string value = _ProxyExceptions; return value; }
    set {  _ProxyExceptions = value; SetValue("Proxy Exceptions", value);
     }
  }

  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Proxy Password")]
  [PasswordPropertyText(true)]
  [Category("Proxy")]
  [Description("A password to be used to authenticate to the ProxyServer proxy.")]
  public string ProxyPassword {
    get { string value = _ProxyPassword; return value; }
    set {  _ProxyPassword = value; SetValue("Proxy Password", value);
     }
  }

  [DisplayName("Proxy Port")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("Proxy")]
  [DefaultValue("80")]
  [Description("The TCP port the ProxyServer proxy is running on.")]
  public string ProxyPort {
    // The default "80" is text, so a port written as "8080" is stored and emitted as that string
    // without any numeric check.
    get { string value = _ProxyPort; return value; }
    set {  _ProxyPort = value; SetValue("Proxy Port", value);
     }
  }

  [DefaultValue("")]
  [Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
  [Category("Proxy")]
  [DisplayName("Proxy Server")]
  [RefreshProperties(RefreshProperties.All)]
  public string ProxyServer {
    get { string value = _ProxyServer; return value; }
    set {  _ProxyServer = value; SetValue("Proxy Server", value);
     }
  }

  [DisplayName("Proxy SSL Type")]
  [Description("The SSL type to use when connecting to the ProxyServer proxy.")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("AUTO")]
  [TypeConverter(typeof(APIServerConnectionStringBuilderConverter))]
  [Category("Proxy")]
  [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
  public string ProxySSLType {
    // "AUTO" is the default here, in Clear and in Remove.
    get { string value = _ProxySSLType; return value; }
    set {  _ProxySSLType = value; SetValue("Proxy SSL Type", value);
     }
  }

  [DisplayName("Proxy User")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("Proxy")]
  [DefaultValue("")]
  [Description("A user name to be used to authenticate to the ProxyServer proxy.")]
  public string ProxyUser {
    get { string value = _ProxyUser; return value; }
    set {  _ProxyUser = value; SetValue("Proxy User", value);
     }
  }

  [Category("")]
  [DisplayName("Pseudo Columns")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
  public string PseudoColumns {
    get { string value = _PseudoColumns; return value; }
    set {  _PseudoColumns = value; SetValue("Pseudo Columns", value);
     }
  }

  [DisplayName("Readonly")]
  [Category("")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(false)]
  [Description("You can use this property to enforce read-only access to APIServer from the provider.")]
  public bool Readonly {
    get { bool value = _Readonly; return value; }
    set {  _Readonly = value; SetValue("Readonly", value);
     }
  }

  [Description("The runtime key used for licensing.")]
  [Category("")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [DisplayName("RTK")]
  public string RTK {
    get { string value = _RTK; return value; }
    set {  _RTK = value; SetValue("RTK", value);
     }
  }

  [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
  [DefaultValue("")]
  [Category("SSL")]
  [DisplayName("SSL Client Cert")]
  [Description("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
  [RefreshProperties(RefreshProperties.All)]
  public string SSLClientCert {
    get { string value = _SSLClientCert; return value; }
    set {  _SSLClientCert = value; SetValue("SSL Client Cert", value);
     }
  }

  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("SSL Client Cert Password")]
  [Category("SSL")]
  [Description("The password for the TLS/SSL client certificate.")]
  [PasswordPropertyText(true)]
  public string SSLClientCertPassword {
    get { string value = _SSLClientCertPassword; return value; }
    set {  _SSLClientCertPassword = value; SetValue("SSL Client Cert Password", value);
     }
  }

  /// <summary>
  /// The default is "*" rather than empty; Clear and Remove both restore "*".
  /// </summary>
  [Category("SSL")]
  [DefaultValue("*")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("SSL Client Cert Subject")]
  [Description("The subject of the TLS/SSL client certificate.")]
  public string SSLClientCertSubject {
    get { string value = _SSLClientCertSubject; return value; }
    set {  _SSLClientCertSubject = value; SetValue("SSL Client Cert Subject", value);
     }
  }

  /// <summary>
  /// Defaults to the empty string, which is not in the candidate list; any text given is stored as
  /// is.
  /// </summary>
  [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
  [DefaultValue("")]
  [Category("SSL")]
  [DisplayName("SSL Client Cert Type")]
  [Description("The type of key store containing the TLS/SSL client certificate.")]
  [RefreshProperties(RefreshProperties.All)]
  [TypeConverter(typeof(APIServerConnectionStringBuilderConverter))]
  public string SSLClientCertType {
    get { string value = _SSLClientCertType; return value; }
    set {  _SSLClientCertType = value; SetValue("SSL Client Cert Type", value);
     }
  }

  [DefaultValue("")]
  [Category("")]
  [DisplayName("SSL Server Cert")]
  [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
  [RefreshProperties(RefreshProperties.All)]
  [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
  public string SSLServerCert {
    get { string value = _SSLServerCert; return value; }
    set {  _SSLServerCert = value; SetValue("SSL Server Cert", value);
     }
  }

  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [Description("Enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
  [DefaultValue(true)]
  [DisplayName("Support Enhanced SQL")]
  public bool SupportEnhancedSQL {
    get { bool value = _SupportEnhancedSQL; return value; }
    set {  _SupportEnhancedSQL = value; SetValue("Support Enhanced SQL", value);
     }
  }

  /// <summary>
  /// The comma-separated list is kept as one string; it is not split or trimmed here.
  /// </summary>
  [DefaultValue("")]
  [Description("Restrict the tables reported to a subset of the available tables. For example: Tables=TableA,TableB,TableC.")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("Schema")]
  [DisplayName("Tables")]
  public string Tables {
    get { string value = _Tables; return value; }
    set {  _Tables = value; SetValue("Tables", value);
     }
  }

  /// <summary>
  /// The default "60" is stored as text and never parsed by this class.
  /// </summary>
  [DefaultValue("60")]
  [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
  [Category("")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Timeout")]
  public string Timeout {
    get { string value = _Timeout; return value; }
    set {  _Timeout = value; SetValue("Timeout", value);
     }
  }

  [DisplayName("Upper Case Identifiers")]
  [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [DefaultValue(false)]
  public bool UpperCaseIdentifiers {
    get { bool value = _UpperCaseIdentifiers; return value; }
    set {  _UpperCaseIdentifiers = value; SetValue("Upper Case Identifiers", value);
     }
  }

  /// <summary>
  /// Url is one of the two properties marked MyBrowsable, together with AuthScheme.
  /// </summary>
  [DefaultValue("")]
  [Category("Authentication")]
  [DisplayName("Url")]
  [Description("URL to the API Server root. For example, http://localhost:8153.")]
  [RefreshProperties(RefreshProperties.All)]
  [MyBrowsable]
  public string Url {
    // No URL parsing happens here; the empty default is returned until a value is set.
    get { string value = _Url; return value; }
    set {  _Url = value; SetValue("Url", value);
     }
  }

  [DisplayName("User")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Description("The user who is authenticating to the API Server.")]
  [Category("Authentication")]
  public string User {
    get { string value = _User; return value; }
    set {  _User = value; SetValue("User", value);
     }
  }

  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [Description("Whether or not to use simple names for tables and columns.")]
  [DefaultValue(false)]
  [DisplayName("Use Simple Names")]
  public bool UseSimpleNames {
    get { bool value = _UseSimpleNames; return value; }
    set {  _UseSimpleNames = value; SetValue("Use Simple Names", value);
     }
  }

  /// <summary>
  /// The default "1" is text; any other text given through TrySetValue is kept as is.
  /// </summary>
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Verbosity")]
  [Category("Logging")]
  [DefaultValue("1")]
  [Description("The verbosity level that determines the amount of detail included in the log file.")]
  public string Verbosity {
    get { string value = _Verbosity; return value; }
    set {  _Verbosity = value; SetValue("Verbosity", value);
     }
  }

  [DefaultValue("")]
  [Description("Restrict the views reported to a subset of the available tables. For example: Views=ViewsA,ViewsB,ViewsC.")]
  [DisplayName("Views")]
  [Category("Schema")]
  [RefreshProperties(RefreshProperties.All)]
  public string Views {
    get { string value = _Views; return value; }
    set {  _Views = value; SetValue("Views", value);
     }
  }
  #endregion
  /// <summary>
  /// Get and set both go through the whitespace-stripping lookups, so this["Auth Scheme"],
  /// this["authscheme"] and this["AUTH SCHEME"] reach the same property.
  /// </summary>
  public override object this[string key] {
    get {
        object value = null;
        if (TryGetValue(key, out value)){
          return value;
        }

        // An unknown key throws instead of returning null, so callers that probe for a key should
        // use TryGetValue.
        throw InvalidKeyword(key);
    }
    set {
        // The value is converted as TrySetValue does, so a bool property given "yes" throws
        // FormatException from Convert.ToBoolean rather than the keyword error.
        if (!TrySetValue(key, value)){
          throw InvalidKeyword(key);
        }
    }
  }

  /// <summary>
  /// Assigns the fields directly instead of calling the property setters, so none of these defaults
  /// enter the base dictionary. Until a value is set again, the ConnectionString getter leaves that
  /// key out.
  /// </summary>
  public override void Clear() {
    // Empties the base dictionary first, so every key counts as unset for ShouldSerialize.
    base.Clear();
    _AuthScheme = "NONE";
    _AuthToken = "";
    _AutoCache = false;
    _CacheConnection = "";
    _CacheLocation = "";
    _CacheMetadata = false;
    _CacheProvider = "";
    _CacheQueryResult = false;
    _CacheTolerance = "600";
    _CallbackURL = "";
    _CustomHeaders = "";
    _CustomUrlParams = "";
    _DataFormat = "";
    _EnableForeignKeyDetection = false;
    _FirewallPassword = "";
    _FirewallPort = "";
    _FirewallServer = "";
    _FirewallType = "NONE";
    _FirewallUser = "";
    _IncludeDualTable = false;
    _InitiateOAuth = "OFF";
    _KerberosSPN = "";
    _LimitKeySize = "255";
    _Location = "";
    _Logfile = "";
    _MapToInt = false;
    _MapToLongVarchar = "-1";
    _MapToWVarchar = true;
    _MaximumColumnSize = "16000";
    _MaxLogFileSize = "";
    _OAuthClientId = "";
    _OAuthClientSecret = "";
    _OAuthVerifier = "";
    _ODataVersion = "AUTO";
    _Offline = false;
    _Other = "";
    _Password = "";
    _ProxyAuthScheme = "BASIC";
    _ProxyAutoDetect = true;
    _ProxyExceptions = "";
    _ProxyPassword = "";
    _ProxyPort = "80";
    _ProxyServer = "";
    _ProxySSLType = "AUTO";
    _ProxyUser = "";
    _PseudoColumns = "";
    _Readonly = false;
    _RTK = "";
    _SSLClientCert = "";
    _SSLClientCertPassword = "";
    _SSLClientCertSubject = "*";
    _SSLClientCertType = "";
    _SSLServerCert = "";
    _SupportEnhancedSQL = true;
    _Tables = "";
    _Timeout = "60";
    _UpperCaseIdentifiers = false;
    _Url = "";
    _User = "";
    _UseSimpleNames = false;
    _Verbosity = "1";
    _Views = "";
    // Dropping the dictionary discards all extra-key values; UndocumentedProperties creates an
    // empty one on the next access.
    _undocumentedProperties = null;
  }

  /// <summary>
  /// Returns only the 62 spaced display names of the typed properties, never the extra lowercase
  /// keys, so enumerating Keys does not reveal UndocumentedProperties entries.
  /// </summary>
  public override System.Collections.ICollection Keys {
    get {
      // Built once and cached. The order here is the order in which the ConnectionString getter
      // emits its pairs.
      if (_validKeyWords == null){
        List<string> tmp = new List<string>();
        tmp.Add("Auth Scheme");
        tmp.Add("Auth Token");
        tmp.Add("Auto Cache");
        tmp.Add("Cache Connection");
        tmp.Add("Cache Location");
        tmp.Add("Cache Metadata");
        tmp.Add("Cache Provider");
        tmp.Add("Cache Query Result");
        tmp.Add("Cache Tolerance");
        tmp.Add("Callback URL");
        tmp.Add("Custom Headers");
        tmp.Add("Custom Url Params");
        tmp.Add("Data Format");
        tmp.Add("Enable Foreign Key Detection");
        tmp.Add("Firewall Password");
        tmp.Add("Firewall Port");
        tmp.Add("Firewall Server");
        tmp.Add("Firewall Type");
        tmp.Add("Firewall User");
        tmp.Add("Include Dual Table");
        tmp.Add("Initiate OAuth");
        tmp.Add("Kerberos SPN");
        tmp.Add("Limit Key Size");
        tmp.Add("Location");
        tmp.Add("Logfile");
        tmp.Add("Map To Int");
        tmp.Add("Map To Long Varchar");
        tmp.Add("Map To WVarchar");
        tmp.Add("Maximum Column Size");
        tmp.Add("Max Log File Size");
        tmp.Add("OAuth Client Id");
        tmp.Add("OAuth Client Secret");
        tmp.Add("OAuth Verifier");
        tmp.Add("OData Version");
        tmp.Add("Offline");
        tmp.Add("Other");
        tmp.Add("Password");
        tmp.Add("Proxy Auth Scheme");
        tmp.Add("Proxy Auto Detect");
        tmp.Add("Proxy Exceptions");
        tmp.Add("Proxy Password");
        tmp.Add("Proxy Port");
        tmp.Add("Proxy Server");
        tmp.Add("Proxy SSL Type");
        tmp.Add("Proxy User");
        tmp.Add("Pseudo Columns");
        tmp.Add("Readonly");
        tmp.Add("RTK");
        tmp.Add("SSL Client Cert");
        tmp.Add("SSL Client Cert Password");
        tmp.Add("SSL Client Cert Subject");
        tmp.Add("SSL Client Cert Type");
        tmp.Add("SSL Server Cert");
        tmp.Add("Support Enhanced SQL");
        tmp.Add("Tables");
        tmp.Add("Timeout");
        tmp.Add("Upper Case Identifiers");
        tmp.Add("Url");
        tmp.Add("User");
        tmp.Add("Use Simple Names");
        tmp.Add("Verbosity");
        tmp.Add("Views");
        // Wrapped read-only over an array copy, so callers cannot add or remove keywords through
        // the returned collection.
        _validKeyWords = new ReadOnlyCollection<string>(tmp.ToArray());
      }
      return _validKeyWords;
    }
  }

  /// <summary>
  /// Compares the key with each display name, ignoring case but not whitespace, so "Auth Scheme"
  /// matches and "AuthScheme" does not. A match resets the field only when base.Remove also found
  /// an entry. Removing a setting that was never set returns false and leaves the field as it is.
  /// </summary>
  public override bool Remove(string key) {
    // The && short-circuits, so base.Remove runs only for the matching name; if it returns false,
    // control falls through the remaining checks to the final false.
    if (_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove(key)) {
      _AuthScheme = "NONE";
      return true;
    }
    if (_comparer.Compare(key, "Auth Token") == 0 && base.Remove(key)) {
      _AuthToken = "";
      return true;
    }
    if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
      _AutoCache = false;
      return true;
    }
    if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
      _CacheConnection = "";
      return true;
    }
    if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
      _CacheLocation = "";
      return true;
    }
    if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
      _CacheMetadata = false;
      return true;
    }
    if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key)) {
      _CacheProvider = "";
      return true;
    }
    if (_comparer.Compare(key, "Cache Query Result") == 0 && base.Remove(key)) {
      _CacheQueryResult = false;
      return true;
    }
    // Example: after CacheTolerance = "900", Remove("cache tolerance") deletes the base entry and
    // sets the field back to "600"; a second call finds no entry and returns false.
    if (_comparer.Compare(key, "Cache Tolerance") == 0 && base.Remove(key)) {
      _CacheTolerance = "600";
      return true;
    }
    if (_comparer.Compare(key, "Callback URL") == 0 && base.Remove(key)) {
      _CallbackURL = "";
      return true;
    }
    if (_comparer.Compare(key, "Custom Headers") == 0 && base.Remove(key)) {
      _CustomHeaders = "";
      return true;
    }
    if (_comparer.Compare(key, "Custom Url Params") == 0 && base.Remove(key)) {
      _CustomUrlParams = "";
      return true;
    }
    if (_comparer.Compare(key, "Data Format") == 0 && base.Remove(key)) {
      _DataFormat = "";
      return true;
    }
    if (_comparer.Compare(key, "Enable Foreign Key Detection") == 0 && base.Remove(key)) {
      _EnableForeignKeyDetection = false;
      return true;
    }
    if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
      _FirewallPassword = "";
      return true;
    }
    if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
      _FirewallPort = "";
      return true;
    }
    if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
      _FirewallServer = "";
      return true;
    }
    if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
      _FirewallType = "NONE";
      return true;
    }
    if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
      _FirewallUser = "";
      return true;
    }
    if (_comparer.Compare(key, "Include Dual Table") == 0 && base.Remove(key)) {
      _IncludeDualTable = false;
      return true;
    }
    if (_comparer.Compare(key, "Initiate OAuth") == 0 && base.Remove(key)) {
      _InitiateOAuth = "OFF";
      return true;
    }
    if (_comparer.Compare(key, "Kerberos SPN") == 0 && base.Remove(key)) {
      _KerberosSPN = "";
      return true;
    }
    if (_comparer.Compare(key, "Limit Key Size") == 0 && base.Remove(key)) {
      _LimitKeySize = "255";
      return true;
    }
    // Matches "Location" only, ignoring case; the similarly named "Cache Location" is handled by
    // its own check above.
    if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
      _Location = "";
      return true;
    }
    if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
      _Logfile = "";
      return true;
    }
    if (_comparer.Compare(key, "Map To Int") == 0 && base.Remove(key)) {
      _MapToInt = false;
      return true;
    }
    if (_comparer.Compare(key, "Map To Long Varchar") == 0 && base.Remove(key)) {
      _MapToLongVarchar = "-1";
      return true;
    }
    if (_comparer.Compare(key, "Map To WVarchar") == 0 && base.Remove(key)) {
      _MapToWVarchar = true;
      return true;
    }
    if (_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key)) {
      _MaximumColumnSize = "16000";
      return true;
    }
    if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
      _MaxLogFileSize = "";
      return true;
    }
    if (_comparer.Compare(key, "OAuth Client Id") == 0 && base.Remove(key)) {
      _OAuthClientId = "";
      return true;
    }
    if (_comparer.Compare(key, "OAuth Client Secret") == 0 && base.Remove(key)) {
      _OAuthClientSecret = "";
      return true;
    }
    if (_comparer.Compare(key, "OAuth Verifier") == 0 && base.Remove(key)) {
      _OAuthVerifier = "";
      return true;
    }
    if (_comparer.Compare(key, "OData Version") == 0 && base.Remove(key)) {
      _ODataVersion = "AUTO";
      return true;
    }
    if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
      _Offline = false;
      return true;
    }
    if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
      _Other = "";
      return true;
    }
    if (_comparer.Compare(key, "Password") == 0 && base.Remove(key)) {
      _Password = "";
      return true;
    }
    if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
      _ProxyAuthScheme = "BASIC";
      return true;
    }
    if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
      _ProxyAutoDetect = true;
      return true;
    }
    if (_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove(key)) {
      _ProxyExceptions = "";
      return true;
    }
    if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
      _ProxyPassword = "";
      return true;
    }
    if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
      _ProxyPort = "80";
      return true;
    }
    if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
      _ProxyServer = "";
      return true;
    }
    if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
      _ProxySSLType = "AUTO";
      return true;
    }
    if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
      _ProxyUser = "";
      return true;
    }
    if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key)) {
      _PseudoColumns = "";
      return true;
    }
    if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
      _Readonly = false;
      return true;
    }
    if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) {
      _RTK = "";
      return true;
    }
    if (_comparer.Compare(key, "SSL Client Cert") == 0 && base.Remove(key)) {
      _SSLClientCert = "";
      return true;
    }
    if (_comparer.Compare(key, "SSL Client Cert Password") == 0 && base.Remove(key)) {
      _SSLClientCertPassword = "";
      return true;
    }
    if (_comparer.Compare(key, "SSL Client Cert Subject") == 0 && base.Remove(key)) {
      _SSLClientCertSubject = "*";
      return true;
    }
    if (_comparer.Compare(key, "SSL Client Cert Type") == 0 && base.Remove(key)) {
      _SSLClientCertType = "";
      return true;
    }
    if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) {
      _SSLServerCert = "";
      return true;
    }
    if (_comparer.Compare(key, "Support Enhanced SQL") == 0 && base.Remove(key)) {
      _SupportEnhancedSQL = true;
      return true;
    }
    if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
      _Tables = "";
      return true;
    }
    if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
      _Timeout = "60";
      return true;
    }
    if (_comparer.Compare(key, "Upper Case Identifiers") == 0 && base.Remove(key)) {
      _UpperCaseIdentifiers = false;
      return true;
    }
    // "Url" and "User" are distinct names, so each check resets only its own field.
    if (_comparer.Compare(key, "Url") == 0 && base.Remove(key)) {
      _Url = "";
      return true;
    }
    if (_comparer.Compare(key, "User") == 0 && base.Remove(key)) {
      _User = "";
      return true;
    }
    if (_comparer.Compare(key, "Use Simple Names") == 0 && base.Remove(key)) {
      _UseSimpleNames = false;
      return true;
    }
    if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
      _Verbosity = "1";
      return true;
    }
    if (_comparer.Compare(key, "Views") == 0 && base.Remove(key)) {
      _Views = "";
      return true;
    }
    // Reached for unknown names, for names written without their spaces, for the extra
    // undocumented keys, and for known names that were never set.
    return false;
  }

  /// <summary>
  /// Returns the exception instead of throwing it, so callers write throw InvalidKeyword(key); the
  /// message shows the key as the caller gave it.
  /// </summary>
  private Exception InvalidKeyword(string keyword) {
    return new ArgumentException(ODataClient.MessageFormatter.Format("Keyword not supported: '{0}'", new object[] { keyword }));
  }

  /// <summary>
  /// Stores the setting as text under its display name. A null value stays null, which the base
  /// indexer handles by removing the key through the Remove override above. Example: AuthScheme =
  /// "BASIC" then AuthScheme = null ends with _AuthScheme at "NONE". If the key was never set, the
  /// field stays null.
  /// </summary>
  private void SetValue(string key, object value) {
    base[key] = (value == null) ? null : Convert.ToString(value);
  }

  /// <summary>
  /// Strips whitespace, then compares the key with the compact form of each name. "Proxy SSL Type"
  /// and "proxyssltype" both reach ProxySSLType. Bool properties come back boxed as bool and the
  /// rest as string. Known names return true even when the value is only the Clear default, so the
  /// result does not show whether a key was set.
  /// </summary>
  public override bool TryGetValue(string key, out object value) {
    // \s+ also removes tabs and line breaks inside the key; a null key makes Regex.Replace throw
    // ArgumentNullException.
    key = Regex.Replace(key, @"\s+", string.Empty);
    value = null;
    if (_comparer.Compare(key, "authscheme") == 0) {
      value = AuthScheme;
      return true;
    }
    if (_comparer.Compare(key, "authtoken") == 0) {
      value = AuthToken;
      return true;
    }
    if (_comparer.Compare(key, "autocache") == 0) {
      value = AutoCache;
      return true;
    }
    if (_comparer.Compare(key, "cacheconnection") == 0) {
      value = CacheConnection;
      return true;
    }
    if (_comparer.Compare(key, "cachelocation") == 0) {
      value = CacheLocation;
      return true;
    }
    if (_comparer.Compare(key, "cachemetadata") == 0) {
      value = CacheMetadata;
      return true;
    }
    if (_comparer.Compare(key, "cacheprovider") == 0) {
      value = CacheProvider;
      return true;
    }
    if (_comparer.Compare(key, "cachequeryresult") == 0) {
      value = CacheQueryResult;
      return true;
    }
    if (_comparer.Compare(key, "cachetolerance") == 0) {
      value = CacheTolerance;
      return true;
    }
    if (_comparer.Compare(key, "callbackurl") == 0) {
      value = CallbackURL;
      return true;
    }
    if (_comparer.Compare(key, "customheaders") == 0) {
      value = CustomHeaders;
      return true;
    }
    if (_comparer.Compare(key, "customurlparams") == 0) {
      value = CustomUrlParams;
      return true;
    }
    if (_comparer.Compare(key, "dataformat") == 0) {
      value = DataFormat;
      return true;
    }
    if (_comparer.Compare(key, "enableforeignkeydetection") == 0) {
      value = EnableForeignKeyDetection;
      return true;
    }
    if (_comparer.Compare(key, "firewallpassword") == 0) {
      value = FirewallPassword;
      return true;
    }
    if (_comparer.Compare(key, "firewallport") == 0) {
      value = FirewallPort;
      return true;
    }
    if (_comparer.Compare(key, "firewallserver") == 0) {
      value = FirewallServer;
      return true;
    }
    if (_comparer.Compare(key, "firewalltype") == 0) {
      value = FirewallType;
      return true;
    }
    if (_comparer.Compare(key, "firewalluser") == 0) {
      value = FirewallUser;
      return true;
    }
    if (_comparer.Compare(key, "includedualtable") == 0) {
      value = IncludeDualTable;
      return true;
    }
    if (_comparer.Compare(key, "initiateoauth") == 0) {
      value = InitiateOAuth;
      return true;
    }
    if (_comparer.Compare(key, "kerberosspn") == 0) {
      value = KerberosSPN;
      return true;
    }
    if (_comparer.Compare(key, "limitkeysize") == 0) {
      value = LimitKeySize;
      return true;
    }
    if (_comparer.Compare(key, "location") == 0) {
      value = Location;
      return true;
    }
    if (_comparer.Compare(key, "logfile") == 0) {
      value = Logfile;
      return true;
    }
    if (_comparer.Compare(key, "maptoint") == 0) {
      value = MapToInt;
      return true;
    }
    if (_comparer.Compare(key, "maptolongvarchar") == 0) {
      value = MapToLongVarchar;
      return true;
    }
    if (_comparer.Compare(key, "maptowvarchar") == 0) {
      value = MapToWVarchar;
      return true;
    }
    if (_comparer.Compare(key, "maximumcolumnsize") == 0) {
      value = MaximumColumnSize;
      return true;
    }
    if (_comparer.Compare(key, "maxlogfilesize") == 0) {
      value = MaxLogFileSize;
      return true;
    }
    if (_comparer.Compare(key, "oauthclientid") == 0) {
      value = OAuthClientId;
      return true;
    }
    if (_comparer.Compare(key, "oauthclientsecret") == 0) {
      value = OAuthClientSecret;
      return true;
    }
    if (_comparer.Compare(key, "oauthverifier") == 0) {
      value = OAuthVerifier;
      return true;
    }
    if (_comparer.Compare(key, "odataversion") == 0) {
      value = ODataVersion;
      return true;
    }
    if (_comparer.Compare(key, "offline") == 0) {
      value = Offline;
      return true;
    }
    if (_comparer.Compare(key, "other") == 0) {
      value = Other;
      return true;
    }
    if (_comparer.Compare(key, "password") == 0) {
      value = Password;
      return true;
    }
    if (_comparer.Compare(key, "proxyauthscheme") == 0) {
      value = ProxyAuthScheme;
      return true;
    }
    if (_comparer.Compare(key, "proxyautodetect") == 0) {
      value = ProxyAutoDetect;
      return true;
    }
    if (_comparer.Compare(key, "proxyexceptions") == 0) {
      value = ProxyExceptions;
      return true;
    }
    if (_comparer.Compare(key, "proxypassword") == 0) {
      value = ProxyPassword;
      return true;
    }
    if (_comparer.Compare(key, "proxyport") == 0) {
      value = ProxyPort;
      return true;
    }
    if (_comparer.Compare(key, "proxyserver") == 0) {
      value = ProxyServer;
      return true;
    }
    if (_comparer.Compare(key, "proxyssltype") == 0) {
      value = ProxySSLType;
      return true;
    }
    if (_comparer.Compare(key, "proxyuser") == 0) {
      value = ProxyUser;
      return true;
    }
    if (_comparer.Compare(key, "pseudocolumns") == 0) {
      value = PseudoColumns;
      return true;
    }
    if (_comparer.Compare(key, "readonly") == 0) {
      value = Readonly;
      return true;
    }
    if (_comparer.Compare(key, "rtk") == 0) {
      value = RTK;
      return true;
    }
    if (_comparer.Compare(key, "sslclientcert") == 0) {
      value = SSLClientCert;
      return true;
    }
    if (_comparer.Compare(key, "sslclientcertpassword") == 0) {
      value = SSLClientCertPassword;
      return true;
    }
    if (_comparer.Compare(key, "sslclientcertsubject") == 0) {
      value = SSLClientCertSubject;
      return true;
    }
    if (_comparer.Compare(key, "sslclientcerttype") == 0) {
      value = SSLClientCertType;
      return true;
    }
    if (_comparer.Compare(key, "sslservercert") == 0) {
      value = SSLServerCert;
      return true;
    }
    if (_comparer.Compare(key, "supportenhancedsql") == 0) {
      value = SupportEnhancedSQL;
      return true;
    }
    if (_comparer.Compare(key, "tables") == 0) {
      value = Tables;
      return true;
    }
    if (_comparer.Compare(key, "timeout") == 0) {
      value = Timeout;
      return true;
    }
    if (_comparer.Compare(key, "uppercaseidentifiers") == 0) {
      value = UpperCaseIdentifiers;
      return true;
    }
    if (_comparer.Compare(key, "url") == 0) {
      value = Url;
      return true;
    }
    if (_comparer.Compare(key, "user") == 0) {
      value = User;
      return true;
    }
    if (_comparer.Compare(key, "usesimplenames") == 0) {
      value = UseSimpleNames;
      return true;
    }
    if (_comparer.Compare(key, "verbosity") == 0) {
      value = Verbosity;
      return true;
    }
    if (_comparer.Compare(key, "views") == 0) {
      value = Views;
      return true;
    }

    // Fallback for the extra keys. List.Contains compares exactly, so after whitespace removal the
    // key must already be lowercase: "batch size" becomes "batchsize" and matches, while "Batch
    // Size" becomes "BatchSize" and does not.
    if (ProviderUndocumentedPropertyList.Contains(key)) {
      // A listed key that was never set still returns true, with a null value; the dictionary
      // lookup is case-sensitive as well.
      value = (UndocumentedProperties.ContainsKey(key)) ? UndocumentedProperties[key] : null;
      return true;
    }
    return false;
  }


  /// <summary>
  /// Created on demand so that Clear can drop it by nulling the field. Keys are the compact
  /// lowercase names, compared case-sensitively by the default dictionary comparer.
  /// </summary>
  internal Dictionary<string,string> UndocumentedProperties {
    get {
        if (_undocumentedProperties == null) {
            _undocumentedProperties = new Dictionary<string,string>();
        }
        return _undocumentedProperties;
    }
  }

  /// <summary>
  /// Filled once from GetDefaultUndocumentedPropertyList; later reads return the same list
  /// instance.
  /// </summary>
  private List<string> ProviderUndocumentedPropertyList {
    get {
      if (_providerUndocumentedPropertyList == null) _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
      return _providerUndocumentedPropertyList;
    }
  }

  /// <summary>
  /// Builds a new list on each call, so builder instances do not share one list. Every entry is
  /// lowercase without spaces, the form that TryGetValue and TrySetValue need after whitespace
  /// removal.
  /// </summary>
  static List<string> GetDefaultUndocumentedPropertyList() {
    return new List<string>(new string[]{
        "allowreadonlycolumnsinupdate",
        "batchsize",
        "booleanasbit",
        "cachecommandtimeout",
        "cachedriver",
        "cacheoptions",
        "cachetransactionsize",
        "charset",
        "checkpromptmode",
        "clientculture",
        "connectonopen",
        "connecttimeout",
        "contentbidiformatstr",
        "convertdatetimetogmt",
        "culture",
        "defaultcolumnsize",
        "enablemultipesyncs",
        "encalgo",
        "enciv",
        "enckey",
        "enckeylen",
        "excludeembeddedschemas",
        "executestoredprocforschema",
        "ignoretypeerrors",
        "ignoretypes",
        "maxprecision",
        "maxthreads",
        "metadatabidiformatstr",
        "minimumdatetime",
        "oauthaccesstoken",
        "oauthaccesstokensecret",
        "oauthrefreshtoken",
        "oauthsettingslocation",
        "oauthtokenleasetime",
        "odadriverclass",
        "odajndiname",
        "odapassword",
        "odapropertyconfigid",
        "odaurl",
        "odauser",
        "poolidletimeout",
        "poolmaxsize",
        "poolwaittime",
        "preloaddatalocation",
        "querycache",
        "replaceinvaliddateswithnull",
        "replaceinvalidtypeswithnull",
        "replicateignoredeletederrors",
        "replicateinterval",
        "replicatestartdate",
        "schemacacheduration",
        "setbigstringtryclob",
        "sslcert",
        "supportaccesslinkedmode",
        "usecacheinaccesslinkedmode",
        "useconnectionpooling"});
  }
  /// <summary>
  /// Normalizes the key as TryGetValue does and assigns through the public property, so the setter
  /// also updates the base dictionary. String properties use Convert.ToString, which turns null
  /// into an empty string, so this["url"] = null leaves Url as "" rather than null.
  /// </summary>
  private bool TrySetValue(string key, object value) {
    key = Regex.Replace(key, @"\s+", string.Empty);
    if (_comparer.Compare(key, "authscheme") == 0) {
      AuthScheme = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "authtoken") == 0) {
      AuthToken = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "autocache") == 0) {
      // Bool properties use Convert.ToBoolean. A bool passes through, and text "true" or "FALSE"
      // parses ignoring case. Null gives false, while text such as "1" or "yes" throws
      // FormatException, which leaves this field and every other field unchanged.
      AutoCache = Convert.ToBoolean(value);
      return true;
    }
    if (_comparer.Compare(key, "cacheconnection") == 0) {
      CacheConnection = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "cachelocation") == 0) {
      CacheLocation = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "cachemetadata") == 0) {
      CacheMetadata = Convert.ToBoolean(value);
      return true;
    }
    if (_comparer.Compare(key, "cacheprovider") == 0) {
      CacheProvider = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "cachequeryresult") == 0) {
      CacheQueryResult = Convert.ToBoolean(value);
      return true;
    }
    if (_comparer.Compare(key, "cachetolerance") == 0) {
      CacheTolerance = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "callbackurl") == 0) {
      CallbackURL = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "customheaders") == 0) {
      CustomHeaders = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "customurlparams") == 0) {
      CustomUrlParams = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "dataformat") == 0) {
      DataFormat = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "enableforeignkeydetection") == 0) {
      EnableForeignKeyDetection = Convert.ToBoolean(value);
      return true;
    }
    if (_comparer.Compare(key, "firewallpassword") == 0) {
      FirewallPassword = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "firewallport") == 0) {
      FirewallPort = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "firewallserver") == 0) {
      FirewallServer = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "firewalltype") == 0) {
      FirewallType = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "firewalluser") == 0) {
      FirewallUser = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "includedualtable") == 0) {
      IncludeDualTable = Convert.ToBoolean(value);
      return true;
    }
    if (_comparer.Compare(key, "initiateoauth") == 0) {
      InitiateOAuth = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "kerberosspn") == 0) {
      KerberosSPN = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "limitkeysize") == 0) {
      LimitKeySize = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "location") == 0) {
      Location = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "logfile") == 0) {
      Logfile = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "maptoint") == 0) {
      MapToInt = Convert.ToBoolean(value);
      return true;
    }
    if (_comparer.Compare(key, "maptolongvarchar") == 0) {
      MapToLongVarchar = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "maptowvarchar") == 0) {
      MapToWVarchar = Convert.ToBoolean(value);
      return true;
    }
    if (_comparer.Compare(key, "maximumcolumnsize") == 0) {
      MaximumColumnSize = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "maxlogfilesize") == 0) {
      MaxLogFileSize = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "oauthclientid") == 0) {
      OAuthClientId = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "oauthclientsecret") == 0) {
      OAuthClientSecret = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "oauthverifier") == 0) {
      OAuthVerifier = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "odataversion") == 0) {
      ODataVersion = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "offline") == 0) {
      Offline = Convert.ToBoolean(value);
      return true;
    }
    if (_comparer.Compare(key, "other") == 0) {
      Other = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "password") == 0) {
      Password = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "proxyauthscheme") == 0) {
      ProxyAuthScheme = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "proxyautodetect") == 0) {
      ProxyAutoDetect = Convert.ToBoolean(value);
      return true;
    }
    if (_comparer.Compare(key, "proxyexceptions") == 0) {
      ProxyExceptions = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "proxypassword") == 0) {
      ProxyPassword = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "proxyport") == 0) {
      ProxyPort = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "proxyserver") == 0) {
      ProxyServer = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "proxyssltype") == 0) {
      ProxySSLType = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "proxyuser") == 0) {
      ProxyUser = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "pseudocolumns") == 0) {
      PseudoColumns = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "readonly") == 0) {
      Readonly = Convert.ToBoolean(value);
      return true;
    }
    if (_comparer.Compare(key, "rtk") == 0) {
      RTK = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "sslclientcert") == 0) {
      SSLClientCert = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "sslclientcertpassword") == 0) {
      SSLClientCertPassword = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "sslclientcertsubject") == 0) {
      SSLClientCertSubject = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "sslclientcerttype") == 0) {
      SSLClientCertType = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "sslservercert") == 0) {
      SSLServerCert = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "supportenhancedsql") == 0) {
      SupportEnhancedSQL = Convert.ToBoolean(value);
      return true;
    }
    if (_comparer.Compare(key, "tables") == 0) {
      Tables = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "timeout") == 0) {
      Timeout = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "uppercaseidentifiers") == 0) {
      UpperCaseIdentifiers = Convert.ToBoolean(value);
      return true;
    }
    if (_comparer.Compare(key, "url") == 0) {
      Url = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "user") == 0) {
      User = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "usesimplenames") == 0) {
      UseSimpleNames = Convert.ToBoolean(value);
      return true;
    }
    if (_comparer.Compare(key, "verbosity") == 0) {
      Verbosity = Convert.ToString(value);
      return true;
    }
    if (_comparer.Compare(key, "views") == 0) {
      Views = Convert.ToString(value);
      return true;
    }

    // Extra keys are stored only in UndocumentedProperties, never in the base dictionary, so
    // ShouldSerialize never reports them and the ConnectionString getter picks them up in its
    // second pass. The same exact, lowercase-only match as in TryGetValue applies.
    if (ProviderUndocumentedPropertyList.Contains(key)) {
      // Overwrites an existing entry instead of calling Add, which would throw on a duplicate key
      // when the same setting is given twice.
      if (UndocumentedProperties.ContainsKey(key)) {
        UndocumentedProperties[key] = Convert.ToString(value);
      }else{
        UndocumentedProperties.Add(key, Convert.ToString(value));
      }
        return true;
    }
    // A false result makes the indexer throw the keyword error built by InvalidKeyword.
    return false;
  }
}
}
