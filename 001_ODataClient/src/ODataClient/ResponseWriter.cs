/*
 * Turns OData responses into rows and column metadata. ResponseWriter takes element events,
 * follows the element path, and hands the text of each uri element under /links to the
 * OperationContext as a value, then commits a row. ODataReader reads its options from the
 * OperationContext and builds path-to-name mappings for a JSON reader and an XML reader. It then
 * sends each incoming chunk to one of the two readers, chosen from the content type.
 * ColumnDescriptor holds the metadata of one column, ErrorPaths lists where error messages and
 * codes can appear, and ResourceStrings keeps the translated message texts.
 */
using System;

namespace ODataClient {
  /// <summary>
  /// Takes chunks through IAtomHandler and element events through its handler methods. Only the
  /// start-element, end-element and text callbacks change state; the JSON-style callbacks below
  /// have empty bodies.
  /// </summary>
  internal class ResponseWriter : ODataService, IJsonHandler, IAtomHandler {
    /// <summary>
    /// Receives each stored link value and each row commit from StoreLink and CommitRow.
    /// </summary>
    internal OperationContext requestContext;

    /// <summary>
    /// Built and configured in the constructor; WriteLinkValue passes every incoming chunk to it.
    /// </summary>
    internal ConnectionStringBuilder contentWriter = null;

    /// <summary>
    /// Text gathered since the most recent start element, so it holds only the text of the
    /// innermost open element. It is read when a uri element closes directly under /links.
    /// </summary>
    private string linkText = "";

    /// <summary>
    /// A slash-joined stack of unprefixed local names, for example "/links/uri" while inside a uri
    /// element nested in links.
    /// </summary>
    private string elementPath = "";

    private string skippedText = "";

    /// <summary>
    /// The first exception caught. Once it is set, AppendText, StoreLink and CommitRow skip their
    /// work, so one failure stops all later link and row output.
    /// </summary>
    private System.Exception error = null;

    private bool skipping = false;

    /// <summary>
    /// These explicit interface members only forward to the public methods of the same purpose.
    /// </summary>
    void IAtomHandler.JX( string charset ) { SetCharset( charset ); }
    void IAtomHandler.Jd( string contentType ) { SetContentType( contentType ); }
    void IAtomHandler.Jp( string version ) { SetRootPath( version ); }
    void IAtomHandler.Je( string text ) { WriteLinkValue( text ); }
    bool IAtomHandler.mT() { return IsFinished(); }
    void IAtomHandler.mq() { EndDocument(); }


    /// <summary>
    /// Registers this instance with the new contentWriter before the option strings are applied.
    /// Charset here is the inherited value at construction time; SetCharset can pass a new one
    /// later.
    /// </summary>
    public ResponseWriter( OperationContext context ) {
      requestContext = context;

      contentWriter = new ConnectionStringBuilder();
      contentWriter.W( this );
      contentWriter.c( "Charset=" + Charset );
      contentWriter.s( false );
      contentWriter.E( false );

      // Options go to c as "Name=value" strings, one per call.
      contentWriter.c( "CacheContent=false" );
    }


    public void SetCharset( string charset ) {
      contentWriter.c( "Charset=" + charset );
    }

    public void SetContentType( string contentType ) {
    }

    /// <summary>
    /// The version text is passed straight to the inherited SetVersion.
    /// </summary>
    public void SetRootPath( string path ) {
      SetVersion( path );
    }

    /// <summary>
    /// Each chunk is given to H and then followed by an argument-less H() call, so the pair runs
    /// once per chunk.
    /// </summary>
    public void WriteLinkValue( string value ) {
      contentWriter.H( value );
      contentWriter.H();
    }

    /// <summary>
    /// Always returns false, so a caller polling mT never sees this handler report completion.
    /// </summary>
    public bool IsFinished() {
      bool finished = false;
      return finished;
    }

    public void EndDocument() {
    }


    /// <summary>
    /// While skipping is set, text goes to skippedText instead of linkText. Every piece is first
    /// passed through StringUtil.db. Nothing is appended while linkText is null or after an error
    /// has been recorded.
    /// </summary>
    public void AppendText( string text ) {
      try {
        if ( error == null ) {
          if ( skipping ) {
            skippedText += StringUtil.db( text );
          } else if ( linkText != null )
            linkText += StringUtil.db( text );
        }
      } catch ( System.Exception e ) {
        // On failure the partial link text is dropped and the exception is kept, which silences
        // all later appends.
        linkText = "";
        error = e;
      }
    }

    public void OnStartArray( string name ) {
    }

    public void OnStartObject( string name ) {
    }

    public void OnAttribute( int index, string value ) {
    }

    public void OnArray( string name, string[] values ) {
    }

    public void OnNull( string name ) {
    }

    public void OnBoolean( string name ) {
    }

    public void OnEndArray( string name ) {
    }

    public void OnProperty( string name, string value ) {
    }

    public void OnNamespace( string prefix, string uri ) {
    }

    /// <summary>
    /// Pushes the local name without its prefix onto elementPath and clears linkText. Any text from
    /// an enclosing element that was gathered before this child started is therefore lost.
    /// </summary>
    public void OnStartElement( string namespaceUri, string prefix, string localName, bool isEmpty ) {
      elementPath = elementPath + "/" + StripPrefix( localName );
      linkText = "";
    }

    /// <summary>
    /// Pops the last segment first, so the check sees the parent path. Trace: inside links/uri the
    /// path is "/links/uri". Closing uri leaves "/links", the check matches, the text is stored and
    /// a row is committed. A uri element nested any deeper never matches.
    /// </summary>
    public void OnEndElement( string namespaceUri, string prefix, string localName, bool isEmpty ) {
      elementPath = StringSlicer.A( elementPath, 0, elementPath.LastIndexOf( '/' ) );
      if ( elementPath.Equals( "/links" ) && localName.Equals( "uri" ) ) {
        StoreLink( "links", localName, linkText );
        CommitRow();
      }
    }


    /// <summary>
    /// Builds the key from the unprefixed name after StringUtil.Up, adding a trailing "#". When
    /// StringUtil.UV is true for prefix the key is name + "#"; otherwise it is prefix + ":" + name
    /// + "#". The only caller passes "links".
    /// </summary>
    private void StoreLink( string prefix, string name, string value ) {
      try {
        if ( error == null ) {
          name = StripPrefix( name );
          name = StringUtil.Up( name );
          if ( StringUtil.UV( prefix ) ) {
            requestContext.bY( name + "#", value );
          } else
            requestContext.bY( prefix + ":" + name + "#", value );
        }
      } catch ( System.Exception e ) {
        error = e;
      }
    }

    /// <summary>
    /// Runs after StoreLink, so each matching uri element yields one value followed by one rx()
    /// call. Exceptions are kept in error rather than thrown.
    /// </summary>
    private void CommitRow() {
      try {
        if ( error == null )
          requestContext.rX();
      } catch ( System.Exception e ) {
        error = e;
      }
    }

    /// <summary>
    /// Only the first colon counts. A name with no colon, such as "uri", comes back unchanged; for
    /// "d:uri", StringSlicer.F gets the position just after the colon.
    /// </summary>
    private string StripPrefix( string name ) {
      string result;
      if ( name.IndexOf( ':' ) != -1 ) {
        result = StringSlicer.F( name, name.IndexOf( ':' ) + 1 );
      } else {
        result = name;
      }
      return result;
    }

    public void OnEndObject( string name ) {
    }

    public void Flush() {
    }

  }
  /// <summary>
  /// A plain holder for the metadata of one column. It is filled either from a ColumnInfo or field
  /// by field through CopyTo.
  /// </summary>
  internal class ColumnDescriptor {
    public string Name = "";

    public string Label = "";

    /// <summary>
    /// Stays -99 unless the ColumnInfo constructor or CopyTo assigns it.
    /// </summary>
    public int Ordinal = -99;

    public string DataType = "";

    /// <summary>
    /// The parameterless constructor keeps this text; the ColumnInfo constructor replaces it with
    /// the value from lW().
    /// </summary>
    public string Description = "This field is dynamic and maps to the OData column with the same name.";

    public string EntityName = "";

    public string Note = "";

    public string ColumnName = "";

    public string NavigationIsCollection = "";

    public string NavigationEntitySet = "";

    public string ExtraInfo = "";

    public string Level = "";

    public string Alias = "";

    public string ParentEntitySet = "";

    public string Facets = "";

    public string SchemaNamespace = "";

    public string Constraints = "";

    public string SortOrder = "";

    public string Values = "";

    /// <summary>
    /// Shared by reference: CopyTo assigns the same list object to the target.
    /// </summary>
    public ItemList<MetadataSchema> Columns = null;

    public bool IsInternalKey = false;

    public bool IsNullable = false;

    public bool IsHidden = false;

    public bool IsCollection = false;

    public string TypeName = null;

    public bool IsNavigation = false;

    public bool IsRequired = false;

    public bool IsPseudoColumn = false;

    public bool IsExpanded = false;


    /// <summary>
    /// Each instance creates its own map. CopyTo does not copy it, and it does not copy Note,
    /// ExtraInfo or IsExpanded either.
    /// </summary>
    public KeyedTypeMap<string, ColumnDescriptor> Children = new KeyedTypeMap<string, ColumnDescriptor>();


    public ColumnDescriptor() {
    }

    /// <summary>
    /// Most string fields are read with column.k using "other:" keys, while a few come from
    /// dedicated calls. Level, Alias, SortOrder, Note and ExtraInfo keep their empty defaults.
    /// </summary>
    public ColumnDescriptor( ColumnInfo column ) {
      Name = column.D();
      // The + "" concatenation yields a string; a null result becomes an empty string.
      Label = column.B() + "";
      EntityName = column.k( "other:entityname" );
      Ordinal = column.R();
      DataType = column.k( "other:internaldatatype" );
      Description = column.lW();
      ColumnName = column.k( "other:internalcolumnname" );
      NavigationEntitySet = column.k( "other:navigationentityset" );
      NavigationIsCollection = column.k( "other:naviscollection" );
      ParentEntitySet = column.k( "other:parententityset" );
      Facets = column.lJ();
      SchemaNamespace = column.k( "other:schemanamespace" );
      Constraints = column.t();
      Values = column.k( "other:values" );
      IsHidden = column.ls();
      TypeName = column.lA() + "";
      // Each flag is parsed by StringUtil.UC with false as the fallback. "required" and
      // "ispseudocolumn" are read without the "other:" prefix.
      IsInternalKey = StringUtil.UC( column.k( "other:internalkey" ), false );
      IsNullable = column.lc();
      IsNavigation = StringUtil.UC( column.k( "other:isnavigation" ), false );
      IsCollection = StringUtil.UC( column.k( "other:iscollection" ), false );
      IsRequired = StringUtil.UC( column.k( "required" ), false );
      IsPseudoColumn = StringUtil.UC( column.k( "ispseudocolumn" ), false );
    }


    /// <summary>
    /// Overwrites the listed fields of target with this instance's values. Strings and the Columns
    /// list are assigned by reference, not cloned.
    /// </summary>
    public void CopyTo( ColumnDescriptor target ) {
      target.Name = Name;
      target.Label = Label;
      target.EntityName = EntityName;
      target.Ordinal = Ordinal;
      target.DataType = DataType;
      target.Description = Description;
      target.ColumnName = ColumnName;
      target.NavigationEntitySet = NavigationEntitySet;
      target.NavigationIsCollection = NavigationIsCollection;
      target.Level = Level;
      target.Alias = Alias;
      target.ParentEntitySet = ParentEntitySet;
      target.Facets = Facets;
      target.SchemaNamespace = SchemaNamespace;
      target.Constraints = Constraints;
      target.SortOrder = SortOrder;
      target.Values = Values;
      target.Columns = Columns;
      target.IsHidden = IsHidden;
      target.TypeName = TypeName;
      target.IsInternalKey = IsInternalKey;
      target.IsNullable = IsNullable;
      target.IsNavigation = IsNavigation;
      target.IsCollection = IsCollection;
      target.IsRequired = IsRequired;
      target.IsPseudoColumn = IsPseudoColumn;
    }
  }
  /// <summary>
  /// Fixed lists of document paths, covering both JSON and XML response layouts.
  /// </summary>
  internal class ErrorPaths {
    /// <summary>
    /// Candidate locations of an error message text, across the "odata.error" and "error" JSON
    /// layouts and the error, entry and feed XML layouts.
    /// </summary>
    public static string[] MessagePaths = { "/json/odata.error/message/value", "/json/odata.error/innererror/value", "/json/odata.error/innererror/message", "/json/error/message", "/json/error/innererror/value", "/json/error/innererror/message", "/json/error/message/value", "/error/message", "/error/innererror/message", "/entry/content/properties/error/message", "/entry/content/properties/error/innererror/message", "/feed/error/message", "/feed/error/innererror/message" };

    /// <summary>
    /// Candidate locations of an error code for the same layouts.
    /// </summary>
    public static string[] CodePaths = { "/json/odata.error/code", "/json/error/code", "/error/code", "/error/innererror/code" };
  }
  /// <summary>
  /// Reads a response body by forwarding chunks to a JSON or an XML payload reader, which the
  /// constructor configures with path mappings. It also writes the collected header rows through
  /// WriteHeaders.
  /// </summary>
  internal class ODataReader : ODataService, IAtomHandler, IResultSink, IConfigurable {
    private NameValueList headers;

    private string fullUrl;

    private System.Exception lastError = null;

    /// <summary>
    /// Read from the "useidurl" option with false as the fallback. When true, AddEntryMappings adds
    /// the id mappings for each entry path.
    /// </summary>
    private bool useIdUrl = false;

    /// <summary>
    /// Maps the text after "parentid:" to that option's value; it is filled once in the
    /// constructor.
    /// </summary>
    private KeyedTypeMap<string, string> parentIds = new KeyedTypeMap<string, string>();

    public bool Enabled = true;

    public bool Embedded = false;

    /// <summary>
    /// Decides which collection format is passed to the readers. It is lowercased from options, or
    /// set to "json" or "xml" by SetFormat3 when still empty.
    /// </summary>
    public string CollectionFormat = "";

    /// <summary>
    /// The navigation property name. It selects between plain root paths and root-plus-nested paths
    /// in both reader configurations.
    /// </summary>
    public string PushOnNavigation = "";

    /// <summary>
    /// Can be "EntitySet", "Singleton", "NavigationCollection" or "NavigationEntity".
    /// ConfigureJsonReader rewrites the two Navigation values in place.
    /// </summary>
    private string parentType = "EntitySet";

    private string navigationType = "Collection";

    /// <summary>
    /// Set by LoadMetadata. WriteHeaders reads headers from templateSource once and then clears the
    /// flag.
    /// </summary>
    private bool reloadHeaders = false;

    private JsonPayloadReader jsonReader = null;

    private XmlPayloadReader xmlReader = null;

    /// <summary>
    /// Must be set through SetTemplateSource before WriteHeaders runs with reloadHeaders true.
    /// </summary>
    private BatchReader templateSource = null;

    void IAtomHandler.JX( string charset ) { SetEncoding( charset ); }
    void IAtomHandler.Jd( string contentType ) { SetFormat3( contentType ); }
    void IAtomHandler.Jp( string version ) { SetRootPath( version ); }
    void IAtomHandler.Je( string text ) { WriteValue( text ); }
    bool IAtomHandler.mT() { return IsComplete(); }
    void IAtomHandler.mq() { EndDocument(); }


    /// <summary>
    /// The version is set before ConfigureJsonReader, which reads ODataVersion. The JSON
    /// configuration runs before the XML one and may rewrite parentType, so ConfigureXmlReader sees
    /// the rewritten value.
    /// </summary>
    public ODataReader( OperationContext context ) {
      Context = context;
      SetVersion( context.TU( "odataversion" ) );
      useIdUrl = StringUtil.UC( Context.TU( "useidurl" ), useIdUrl );

      // 9 is the length of "parentid:". A key such as "parentid:Orders" is therefore stored under
      // the text that follows that prefix.
      String[] keys = context.rl().rw( "parentid:*" );
      foreach ( string key in keys ) {
        parentIds.u( StringSlicer.F( key, 9 ), context.TU( key ) );
      }

      // "format" is uppercased so it compares with "JSON" in WriteValue; "collectionformat" is
      // lowercased.
      if ( !StringUtil.UV( Context.TU( "format" ) ) )
        PayloadFormat = Context.TU( "format" ).ToUpper();
      if ( !StringUtil.UV( Context.TU( "collectionformat" ) ) )
        CollectionFormat = Context.TU( "collectionformat" ).ToLower();
      if ( !StringUtil.UV( Context.TU( "pushOnNavigation" ) ) )
        PushOnNavigation = Context.TU( "pushOnNavigation" );
      if ( !StringUtil.UV( Context.TU( "parentType" ) ) )
        parentType = Context.TU( "parentType" );
      if ( !StringUtil.UV( Context.TU( "navigationType" ) ) )
        navigationType = Context.TU( "navigationType" );
      ConfigureJsonReader( context );

      ConfigureXmlReader( context );
    }


    public void SetFullUrl( string url ) {
      fullUrl = url;
    }

    public void LoadMetadata( bool load ) {
      reloadHeaders = load;
    }

    public void SetTemplateSource( BatchReader source ) {
      templateSource = source;
    }


    /// <summary>
    /// The existing jsonReader is kept and reconfigured, so mappings that depend on ODataVersion
    /// are rebuilt for the new version. The XML reader is not rebuilt.
    /// </summary>
    public void SetRootPath( string path ) {
      SetVersion( path );
      ConfigureJsonReader( Context );
    }

    /// <summary>
    /// Both readers must already exist, as they do after the constructor.
    /// </summary>
    public void SetEncoding( string encoding ) {
      xmlReader.D( encoding );
      jsonReader.u( encoding );
    }

    /// <summary>
    /// Any content type whose lowercase form contains "json" selects JSON; everything else selects
    /// XML. A collection format taken from options is kept, because the default is applied only
    /// while CollectionFormat is an empty string.
    /// </summary>
    public void SetFormat3( string contentType ) {
      if ( !StringUtil.UV( contentType ) && contentType.ToLower().Contains( "json" ) ) {
        base.PayloadFormat = "JSON";
        if ( CollectionFormat.Equals( "" ) )
          CollectionFormat = "json";
      } else {
        base.PayloadFormat = "XML";
        if ( CollectionFormat.Equals( "" ) )
          CollectionFormat = "xml";
      }
    }


    /// <summary>
    /// Chooses the reader per chunk from PayloadFormat and re-sends CollectionFormat each time. The
    /// first exception is stored, and every later chunk is then dropped without notice.
    /// </summary>
    public void WriteValue( string value ) {
      if ( lastError == null )
        try {
          if ( base.PayloadFormat.Equals( "JSON" ) ) {
            jsonReader.N( CollectionFormat );
            jsonReader.x( value );
          } else {
            xmlReader.F( CollectionFormat );
            xmlReader.M( value );
          }
        } catch ( System.Exception e ) {
          lastError = e;
        }
    }

    /// <summary>
    /// Null checks let this run before either reader exists. Both readers are flushed whatever the
    /// payload format.
    /// </summary>
    public void Flush() {
      if ( jsonReader != null )
        jsonReader.A();
      if ( xmlReader != null )
        xmlReader.x();
    }

    /// <summary>
    /// Always returns false; completion is reported only through EndDocument.
    /// </summary>
    public bool IsComplete() {
      bool complete = false;
      return complete;
    }

    public void EndDocument() {
      Flush();
    }


    private void AddIdMappings( NameValueList mappings, string path ) {
      mappings.E( path + "/__metadata/uri", "id" );
      mappings.E( path + "/__metadata/id", "id" );
      mappings.E( path + "/[@odata.id]", "id" );
    }

    private void AddEtagMappings( NameValueList mappings, string path ) {
      mappings.E( path + "/__metadata/etag", "entry:entry_etag" );
      mappings.E( path + "/[@odata.etag]", "entry:entry_etag" );
    }

    /// <summary>
    /// Uses only nestedPaths when nestedPaths.N() is positive, otherwise rootPaths. For each chosen
    /// path it adds etag mappings, id mappings when useIdUrl is set, and one collection mapping per
    /// column. Example: path "/json/value" with column "Tags" maps "/json/value/Tags" to "Tags".
    /// </summary>
    private void AddEntryMappings( NameValueList mappings, EntryCollection<string> rootPaths, EntryCollection<string> nestedPaths, NameValueList collectionMappings, string[] collections ) {
      EntryCollection<string> paths = nestedPaths.N() > 0 ? nestedPaths : rootPaths;

      string path;
      ColumnEnumerator<string> enumerator = paths.Q();
      try {
        while ( enumerator.MoveNext() ) {
          path = enumerator.Current;
          AddEtagMappings( mappings, path );
          if ( useIdUrl )
            AddIdMappings( mappings, path );
          if ( collections != null ) {
            foreach ( string column in collections ) {
              collectionMappings.E( path + "/" + column, column );
            }
          }
        }
      } finally {
        // The enumerator is disposed even when adding a mapping throws.
        if ( enumerator != null )
          ((System.IDisposable) enumerator).Dispose();
      }
    }

    /// <summary>
    /// Uses the same choice between nested and root paths as AddEntryMappings, but maps only
    /// collections, under the Atom properties element. Example: "/feed/entry" with "Tags" maps
    /// "/feed/entry/content/properties/Tags" to "Tags".
    /// </summary>
    private void AddXmlCollectionMappings( EntryCollection<string> rootPaths, EntryCollection<string> nestedPaths, NameValueList collectionMappings, string[] collections ) {
      EntryCollection<string> paths = nestedPaths.N() > 0 ? nestedPaths : rootPaths;

      string path;
      ColumnEnumerator<string> enumerator = paths.Q();
      try {
        while ( enumerator.MoveNext() ) {
          path = enumerator.Current;
          if ( collections != null ) {
            foreach ( string column in collections ) {
              collectionMappings.E( path + "/content/properties/" + column, column );
            }
          }
        }
      } finally {
        if ( enumerator != null )
          ((System.IDisposable) enumerator).Dispose();
      }
    }

    /// <summary>
    /// Creates the JSON reader only on the first call, so SetRootPath reuses it. Root paths, nested
    /// paths and mappings are rebuilt from scratch on every call.
    /// </summary>
    private void ConfigureJsonReader( OperationContext context ) {
      if ( jsonReader == null )
        jsonReader = new JsonPayloadReader( context );
      jsonReader.R( JsonPayloadReader.aex );

      jsonReader.N( !StringUtil.UV( CollectionFormat ) ? CollectionFormat : "json" );
      jsonReader.i( false );
      jsonReader.j( this );

      string[] collections = null;
      if ( !StringUtil.UV( context.TU( "collections" ) ) )
        collections = StringUtil.Ux( context.TU( "collections" ), true );

      NameValueList mappings = new NameValueList();
      NameValueList collectionMappings = new NameValueList();
      EntryCollection<string> rootPaths = new EntryCollection<string>();
      EntryCollection<string> nestedPaths = new EntryCollection<string>();

      // The two navigation parent kinds are folded into "EntitySet" and "Singleton" in the field
      // itself, so later calls and ConfigureXmlReader see only those two values.
      if ( parentType.Equals( "NavigationCollection" ) )
        parentType = "EntitySet";
      else if ( parentType.Equals( "NavigationEntity" ) )
        parentType = "Singleton";

      // Version 1 entries sit directly under "/json/d/"; later versions use "/json/d/results/".
      string resultsPath = "/json/d/results/";
      if ( ODataVersion == 1 )
        resultsPath = "/json/d/";

      // When StringUtil.UV is true for PushOnNavigation, only root paths are registered: V2 and V4
      // entity-set locations, or "/json" for a single entity.
      if ( StringUtil.UV( PushOnNavigation ) ) {
        if ( parentType.Equals( "EntitySet" ) ) {
          rootPaths.Add( resultsPath );
          rootPaths.Add( "/json/value" );
        } else
          rootPaths.Add( "/json" );
        AddEntryMappings( mappings, rootPaths, nestedPaths, collectionMappings, collections );
      } else if ( ODataVersion >= 4 ) {
        if ( parentType.Equals( "EntitySet" ) ) {
          rootPaths.Add( "/json/value" );
          nestedPaths.Add( "/json/value/" + PushOnNavigation );
        } else {
          rootPaths.Add( "/json" );
          nestedPaths.Add( "/json/" + PushOnNavigation );
        }

        if ( useIdUrl )
          AddEntryMappings( mappings, rootPaths, nestedPaths, collectionMappings, collections );
        AddEntryMappings( mappings, rootPaths, nestedPaths, collectionMappings, collections );
      } else {
        // For V2 with PushOnNavigation "Orders" and a collection: root "/json/d/results/" and
        // nested "/json/d/results/Orders/results". The V4-style "/json/value/" pair is added too.
        if ( parentType.Equals( "EntitySet" ) ) {
          if ( navigationType.Equals( "Collection" ) ) {
            rootPaths.Add( resultsPath );
            nestedPaths.Add( resultsPath + PushOnNavigation + "/results" );
          } else {
            rootPaths.Add( resultsPath );
            nestedPaths.Add( resultsPath + PushOnNavigation );
          }
          rootPaths.Add( "/json/value/" );
          nestedPaths.Add( "/json/value/" + PushOnNavigation );
        } else {
          // The first AddEntryMappings call below runs while nestedPaths is still empty, so it
          // maps under "/json/" + PushOnNavigation. The final call maps only the "/json/d/" nested
          // paths added afterwards.
          rootPaths.Add( "/json/" + PushOnNavigation );

          int index = 0;
          // Adds one mapping per indexed "elementmap:path" and "elementmap:name" pair, each path
          // prefixed with "/json/".
          while ( index < context.TC( "elementmap:path" ) ) {
            mappings.E( "/json/" + context.bb( "elementmap:path", index ), context.bb( "elementmap:name", index ) );
            index++;
          }
          AddEntryMappings( mappings, rootPaths, nestedPaths, collectionMappings, collections );

          if ( navigationType.Equals( "Collection" ) ) {
            rootPaths.Add( "/json/d/" );
            nestedPaths.Add( "/json/d/" + PushOnNavigation + "/results" );
          } else {
            rootPaths.Add( "/json/d/" );
            nestedPaths.Add( "/json/d/" + PushOnNavigation );
          }
        }

        AddEntryMappings( mappings, rootPaths, nestedPaths, collectionMappings, collections );
      }
      // Next-page links and counts are mapped for the V2 "__next"/"__count" forms and for both
      // annotation spellings, with and without "@".
      mappings.E( "/json/d/[@odata.etag]", "entry_etag" );
      mappings.E( "/json/d/__next", "meta:nextpage" );
      mappings.E( "/json/[odata.nextLink]", "meta:nextpage" );
      mappings.E( "/json/[@odata.nextLink]", "meta:nextpage" );
      mappings.E( "/json/d/__count", "odata:count" );
      mappings.E( "/json/[odata.count]", "odata:count" );
      mappings.E( "/json/[@odata.count]", "odata:count" );

      jsonReader.G( nestedPaths );
      jsonReader.V( collectionMappings );
      jsonReader.E( true );
      jsonReader.s( false );

      // The mappings and root paths are applied last, after the nested paths and collection
      // mappings have been set.
      jsonReader.K( mappings, rootPaths, true );
    }

    /// <summary>
    /// Unlike the JSON reader, a new XML reader is created on every call.
    /// </summary>
    private void ConfigureXmlReader( OperationContext context ) {
      xmlReader = new XmlPayloadReader( context );
      xmlReader.F( !StringUtil.UV( CollectionFormat ) ? CollectionFormat : "xml" );
      xmlReader.P( true );
      xmlReader.H( false );
      xmlReader.N( (IResultSink) this );

      string[] collections = null;
      if ( !StringUtil.UV( context.TU( "collections" ) ) )
        collections = StringUtil.Ux( context.TU( "collections" ), true );

      NameValueList mappings = new NameValueList();
      NameValueList collectionMappings = new NameValueList();
      EntryCollection<string> rootPaths = new EntryCollection<string>();
      EntryCollection<string> nestedPaths = new EntryCollection<string>();

      // The rel and href of feed-level links are mapped whatever the navigation settings.
      mappings.E( "/feed/link@rel", "link_rel" );
      mappings.E( "/feed/link@href", "link_href" );

      // With a navigation property, each parent kind gets the entry path for its level and a
      // nested inline path under it. The nested path ends in a feed of entries for a collection
      // and in a single entry otherwise.
      if ( !StringUtil.UV( PushOnNavigation ) ) {
        if ( parentType.Equals( "EntitySet" ) ) {
          if ( navigationType.Equals( "Collection" ) )
            nestedPaths.Add( "/feed/entry/link/inline/feed/entry" );
          else
            nestedPaths.Add( "/feed/entry/link/inline/entry" );
          rootPaths.Add( "/feed/entry" );
        } else if ( parentType.Equals( "Singleton" ) ) {
          if ( navigationType.Equals( "Collection" ) )
            nestedPaths.Add( "/entry/link/inline/feed/entry" );
          else
            nestedPaths.Add( "/entry/link/inline/entry" );
          rootPaths.Add( "/entry" );
        } else if ( parentType.Equals( "NavigationCollection" ) ) {
          if ( navigationType.Equals( "Collection" ) )
            nestedPaths.Add( "/inline/feed/entry/link/inline/feed/entry" );
          else
            nestedPaths.Add( "/inline/feed/entry/link/inline/entry" );
          rootPaths.Add( "/inline/feed/entry" );
        } else if ( parentType.Equals( "NavigationEntity" ) ) {
          if ( navigationType.Equals( "Collection" ) )
            nestedPaths.Add( "/inline/entry/link/inline/feed/entry" );
          else
            nestedPaths.Add( "/inline/entry/link/inline/entry" );
          rootPaths.Add( "/inline/entry" );
        }
      } else {
        // Without a navigation property, entity sets and singletons share both the feed and the
        // single-entry roots.
        if ( parentType.Equals( "EntitySet" ) || parentType.Equals( "Singleton" ) ) {
          rootPaths.Add( "/feed/entry" );
          rootPaths.Add( "/entry" );
        } else if ( parentType.Equals( "NavigationCollection" ) )
          rootPaths.Add( "/inline/feed/entry" );
        else if ( parentType.Equals( "NavigationEntity" ) )
          rootPaths.Add( "/inline/entry" );
      }

      AddXmlCollectionMappings( rootPaths, nestedPaths, collectionMappings, collections );

      // Counts are mapped at every feed and inline level used above, plus a bare "/count".
      mappings.E( "/feed/count", "odata:count" );
      mappings.E( "/inline/count", "odata:count" );
      mappings.E( "/inline/feed/count", "odata:count" );
      mappings.E( "/count", "odata:count" );

      xmlReader.x( collectionMappings );
      xmlReader.W( nestedPaths );
      xmlReader.H( mappings, rootPaths, true );
    }

    /// <summary>
    /// When reloadHeaders is set, headers are loaded once from templateSource. On the first call
    /// for a context without "fullurl", that key is set to urls.u(), evaluated before fullUrl is
    /// appended to urls. rX() is called even when there are no headers.
    /// </summary>
    public void WriteHeaders( OperationContext context ) {
      if ( reloadHeaders ) {
        headers = templateSource.j();
        reloadHeaders = false;
      }

      if ( headers != null ) {
        NameValueList attributes = ( NameValueList ) context.rC().JI();
        ObjectList urls = ( ObjectList ) context.rC().Jv();
        if ( !attributes.ContainsKey( "fullurl" ) ) {
          attributes.E( "fullurl", urls.u() );
          urls.Add( fullUrl );
        }

        // The index is incremented before use, so header name and value pairs are numbered from 1.
        int index = 0;
        FieldEnumerator names = headers.W();
        string name;
        while ( names.JS() ) {
          index++;
          name = ( string ) names.JK();

          context.rC().Ie( "odata:header_name", name, index );
          context.rC().Ie( "odata:header_value", ( string ) headers.rp( name ), index );
        }
      }
      context.rX();
    }

    /// <summary>
    /// Has an empty body, so element sets passed here are ignored.
    /// </summary>
    public void ProcessElements( EntryCollection<ParameterSet> elements ) {
    }
  }
  /// <summary>
  /// Holds one table of translated message texts, created once through the static Instance.
  /// </summary>
  internal class ResourceStrings : LocalizedResourceBase {
    private KeyedTypeMap<string, string> translations = null;

    protected internal ResourceStrings() {
      translations = new KeyedTypeMap<string, string>();
      // Keys are the exact English texts, including placeholders such as {0}, so a caller's text
      // must match character for character to be translated.
      translations.u( "Invalid parameter. Use the syntax paramname=value.", "無効なパラメーターです。構文paramname=valueを使用してください。" );
      translations.u( "An error occurred while reading the metadata. There is a mismatch in the number of ReferentialConstraint properties for the table.", "メタデータの読み取り中にエラーが発生しました。テーブルのReferentialConstraintプロパティの数に不一致があります。" );
      translations.u( "Unable to find the table {0}.", "テーブル{0}が見つかりません。" );
      translations.u( "The Complex Type is invalid.", "複合型は無効です。" );
      translations.u( "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", "型{0}は、認められた型ではありません。使用できる型は、http://msdn.microsoft.com/en-us/library/gg309461.aspxにリストされています。" );
      translations.u( "Unable to determine the name of the temporary table used to perform the bulk operation.", "一括操作の実行に使用する一時テーブルの名前を特定できません。" );
      translations.u( "Unable to find a table that matches {0}.", "{0}と一致するテーブルが見つかりません。" );
      translations.u( "The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.", "NavigateFromUrlに指定されたIDは無効でした。この値は、ODataソースにあるエンティティのIDと一致している必要があります。" );
      translations.u( "Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.", "{0}テーブルと提供されたデータURLとの関係が見つかりません。関連するテーブルからデータを選択するか、接続からデータURLを削除してください。" );
      translations.u( "{0} cannot be joined to {1}. There is no navigation property in the OData structure that navigates from {0} to {1}.", "{0}を{1}に結合できません。{0}から{1}に移動するOData構造体にNavigationプロパティがありません。" );
      translations.u( "Unable to perform the requested join. There are too many child tables of {0} with a one-to-many relationship.", "要求された結合を実行できません。1対多の関係を持つ{0}の子テーブルが多すぎます。" );
      translations.u( "The function {0} has too many inputs. Input a maximum of {1} inputs.", "関数{0}の入力が多すぎます。入力は最大{1}個です。" );
      translations.u( "The function {0} is not a recognized OData function.", "関数{0}は、認められたOData関数ではありません。" );
      translations.u( "The format of the name '{0}' is incorrect. Column references in join queries should be of the form [Schema].(Table|Alias).ColumnName.", "名前'{0}'の形式が正しくありません。Joinクエリーの列参照は、[Schema].(Table|Alias).ColumnNameの形式でなければなりません。" );
      translations.u( "Unrecognized response from the server.", "サーバーから認識できない応答がありました。" );
      translations.u( "The server did not return any tables.", "サーバーはテーブルを返しませんでした。" );
      translations.u( "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", "OAuthバージョン1.0を使用する場合は、OAuthRequestTokenURLを指定する必要があります。" );
      translations.u( "The OAuthAccessTokenURL must be specified.", "OAuthAccessTokenURLを指定する必要があります。" );
      translations.u( "The OAuthClientId and OAuthClientSecret values must be specified.", "OAuthClientIdとOAuthClientSecretの値を指定する必要があります。" );
    }

    /// <summary>
    /// Returns the translation only when language equals Localization.B and the key is found; in
    /// every other case the input text is returned unchanged.
    /// </summary>
    public override string Localize( string language, string text ) {
      string result = text;
      if ( language.Equals( Localization.B ) ) {
        string translated = translations.c( text );
        if ( translated != null )
          result = translated;
      }
      string localized = result;
      return localized;
    }

    /// <summary>
    /// Passes the shared Instance with the code, message and format arguments to Localization.p and
    /// returns the exception it builds; nothing is thrown here.
    /// </summary>
    public static ODataException CreateError( string code, string message, params object[] args ) {
      ODataException error = Localization.p( Instance, code, message, args );
      return error;
    }

    /// <summary>
    /// Created when the class is first used; CreateError always passes this instance.
    /// </summary>
    public static ResourceStrings Instance = new ResourceStrings();
  }
}
