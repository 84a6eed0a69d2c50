/*
 * Drives OData service calls for a host operation context. Settings fetched through Context.TU
 * become request URLs and headers, a BatchReader sends them, and responses go to readers or
 * writers that report results back through Context. Most operations follow one path: SetCharset, a
 * new BatchReader built from Context.rl() and GetConnectionId, URL building with BuildUrl or
 * ValidateUrl, accept and version headers, then SendGet or SendRequest, with request.G() called in
 * a finally block unless request.D() is true. Instance fields carry state between calls: BaseUrl
 * and PayloadFormat, once filled by one operation, steer later ones; ODataVersion picks header
 * names and query syntax; and ParseProperties fills EntityTypes before an entry body is built.
 */
using System;
using System.Globalization;

namespace ODataClient
{
	internal class ODataService
	{
		/// <summary>
		/// Every TU lookup and every bY or rX call in this class goes through this field; only the
		/// second constructor assigns it, so an instance made with the parameterless constructor
		/// has it null.
		/// </summary>
		protected internal OperationContext Context;
		/// <summary>
		/// Property descriptors keyed by column name. ParseProperties fills them and Insert and
		/// Update hand them to ODataFormatter; nested properties hang off the Children of a
		/// top-level descriptor rather than sitting here directly.
		/// </summary>
		protected internal KeyedTypeMap<string, ColumnDescriptor> EntityTypes = new KeyedTypeMap<string, ColumnDescriptor>();
		/// <summary>
		/// Replaced by SetCharset at the start of most operations and given to every
		/// BatchResponseParser created in SendGet and SendRequest.
		/// </summary>
		protected internal string Charset = "utf-8";
		/// <summary>
		/// Starts empty. LoadTables fills it with the resolved service URL when UV flags it, and
		/// Execute may take the baseurl setting and then forces a trailing '/', so later calls on
		/// the same instance build URLs from it instead of the url setting.
		/// </summary>
		protected internal string BaseUrl = "";
		/// <summary>
		/// Empty until set. Insert and Update fall back to ATOM while it is still empty,
		/// LoadMetadata forces ATOM, and SetFormat accepts only JSON or ATOM, in any letter case.
		/// </summary>
		protected internal string PayloadFormat = "";
		/// <summary>
		/// These three patterns are defaults that the context constructor can override; Insert and
		/// Update pass all three to ODataFormatter when building entry bodies.
		/// </summary>
		protected internal string DateFormat = "yyyy-MM-dd";
		protected internal string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss";
		protected internal string DateTimeOffsetFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
		/// <summary>
		/// With DefaultVersion of -1 the version means auto: AddVersionHeaders then sends no
		/// version headers, GetVersionString returns auto, and version tests such as &gt;= 4.0 take
		/// their pre-4.0 branches.
		/// </summary>
		protected internal double ODataVersion = DefaultVersion;
		protected internal DateTimeValue Options = new DateTimeValue();
		/// <summary>
		/// When true, AddAcceptHeader asks for ;odata.metadata=full on version 4 JSON and
		/// ;odata=verbose on older JSON; otherwise plain application/json is requested.
		/// </summary>
		protected internal bool UseIdUrl = false;

		public ODataService()
		{
		}

		/// <summary>
		/// Each format setting replaces its default only when UV does not flag the fetched value,
		/// so a missing setting keeps the patterns above. For useidurl, the current UseIdUrl value
		/// (false) is the second argument to StringUtil.UC.
		/// </summary>
		public ODataService(OperationContext context)
		{
			Context = context;
			bool flag = StringUtil.UV(Context.TU("DateTimeFormat"));
			if (!flag)
			{
				DateTimeFormat = Context.TU("DateTimeFormat");
			}
			flag = StringUtil.UV(Context.TU("DateFormat"));
			if (!flag)
			{
				DateFormat = Context.TU("DateFormat");
			}
			flag = StringUtil.UV(Context.TU("DateTimeOffsetFormat"));
			if (!flag)
			{
				DateTimeOffsetFormat = Context.TU("DateTimeOffsetFormat");
			}
			flag = StringUtil.UV(Context.TU("useidurl"));
			if (!flag)
			{
				UseIdUrl = StringUtil.UC(Context.TU("useidurl"), UseIdUrl);
			}
		}

		/// <summary>
		/// Runs a query-type operation: builds the URL, configures an ODataReader from settings,
		/// then sends with GET, POST or a tunnelled verb, or skips the network and writes supplied
		/// data straight into the reader.
		/// </summary>
		public void Execute(string url, string operation, string method)
		{
			this.SetCharset(Context.TU("charset"));
			BatchReader request = new BatchReader(Context.rl(), GetConnectionId(Context));
			try
			{
				string data = Context.TU("data");
				// An unset method defaults to GET; any given method is upper-cased so the
				// comparisons below are exact.
				bool flag = StringUtil.UV(method);
				if (flag)
				{
					method = "GET";
				}
				else
				{
					method = method.ToUpper();
				}
				string count = Context.TU("count");
				// Only search, id and entityhref go through BuildUrl, which adds query options and
				// uses BaseUrl ahead of url when UV does not flag BaseUrl; any other operation
				// keeps the passed url after ValidateUrl has checked it.
				flag = (operation.Equals("search") || operation.Equals("id") || operation.Equals("entityhref"));
				if (!flag)
				{
					url = this.ValidateUrl(url);
				}
				else
				{
					flag = StringUtil.UV(this.BaseUrl);
					if (!flag)
					{
						url = this.BuildUrl(this.BaseUrl, operation);
					}
					else
					{
						url = this.BuildUrl(url, operation);
					}
				}
				ODataReader reader = new ODataReader(Context);
				// The baseurl setting is adopted only after the request URL above is built, so it
				// affects later calls on this instance; the trailing '/' is forced either way.
				flag = (StringUtil.UV(this.BaseUrl) && !StringUtil.UV(Context.TU("baseurl")));
				if (flag)
				{
					this.BaseUrl = Context.TU("baseurl");
				}
				flag = !this.BaseUrl.EndsWith("/");
				if (flag)
				{
					this.BaseUrl += "/";
				}
				// Reader flags follow the operation and settings: id enables the reader, a
				// Singleton kind marks it embedded, and collectionformat is lower-cased before
				// being stored.
				flag = operation.Equals("id");
				if (flag)
				{
					reader.Enabled = true;
				}
				flag = "Singleton".Equals(Context.TU("kind"));
				if (flag)
				{
					reader.Embedded = true;
				}
				flag = !StringUtil.UV(Context.TU("collectionformat"));
				if (flag)
				{
					reader.CollectionFormat = Context.TU("collectionformat").ToLower();
				}
				flag = !StringUtil.UV(Context.TU("pushOnNavigation"));
				if (flag)
				{
					reader.PushOnNavigation = Context.TU("pushOnNavigation");
				}
				// When UV flags data, a request goes to the service; otherwise nothing is sent and
				// the data text goes straight to reader.WriteValue.
				flag = StringUtil.UV(data);
				if (flag)
				{
					// The accept header is left off only when count is countonly in any case, the
					// setting BuildUrl turns into a /$count request.
					flag = StringUtil.UV(count) || !count.ToLower().Equals("countonly");
					if (flag)
					{
						this.AddAcceptHeader(request);
					}
					this.AddVersionHeaders(request);
					url = StringUtil.i(url, "&apos;", "'");
					// With addHeadersToOutput true, the reader is primed with LoadMetadata(true),
					// the request object and the final URL before anything is sent.
					flag = StringUtil.UC(Context.TU("addHeadersToOutput"), false);
					if (flag)
					{
						reader.LoadMetadata(true);
						reader.SetTemplateSource(request);
						reader.SetFullUrl(url);
					}
					// GET and POST are sent directly; any other verb, such as PUT or MERGE, goes
					// out as POST with the verb carried in x-http-method.
					flag = method.Equals("POST");
					if (flag)
					{
						this.SendRequest(url, "", request, reader, "POST");
					}
					else
					{
						flag = method.Equals("GET");
						if (flag)
						{
							this.SendGet(url, request, reader);
						}
						else
						{
							request.s("x-http-method", method);
							this.SendRequest(url, "", request, reader, "POST");
						}
					}
				}
				else
				{
					reader.WriteValue(data);
				}
				// For countonly, request.M() is stored under odata:count in Context.rC() and one
				// Context.rX() call follows.
				flag = (!StringUtil.UV(count) && count.ToLower().Equals("countonly"));
				if (flag)
				{
					Context.rC().Yv("odata:count", request.M());
					Context.rX();
				}
			}
			finally
			{
				// Runs whether or not the body threw; request.G() is skipped only when request.D()
				// is true.
				bool flag = !request.D();
				if (flag)
				{
					request.G();
				}
			}
		}

		/// <summary>
		/// Loads service metadata into an EdmxMetadataReader, either from the _metadatafile
		/// setting, with no request at all, or from a $metadata URL fetched with GET.
		/// </summary>
		public void LoadMetadata(bool batchMode)
		{
			// PayloadFormat stays ATOM on this instance afterwards, so a later Insert or Update
			// here also builds ATOM bodies.
			this.PayloadFormat = "ATOM";
			this.SetCharset(Context.TU("charset"));
			EdmxMetadataReader metadataReader = new EdmxMetadataReader(Context);
			metadataReader.SetVersion(this.ODataVersion + "");
			((ODataService)metadataReader).SetFormat(this.PayloadFormat);
			metadataReader.SetBatchMode(batchMode);
			bool flag = !StringUtil.UV(Context.TU("_metadatafile"));
			if (flag)
			{
				metadataReader.ApplyUrl(Context.TU("_metadatafile"));
				metadataReader.ResolveSchemas();
			}
			else
			{
				string metadataUrl = "";
				// The metadata base is chosen in this order: the _odataserviceurl setting, then
				// BaseUrl, then the url setting; BuildUrl appends $metadata and any
				// customurlparams.
				flag = !StringUtil.UV(Context.TU("_odataserviceurl"));
				if (flag)
				{
					metadataUrl = this.BuildUrl(Context.TU("_odataserviceurl"), "metadata");
				}
				else
				{
					flag = !StringUtil.UV(this.BaseUrl);
					if (flag)
					{
						metadataUrl = this.BuildUrl(this.BaseUrl, "metadata");
					}
					else
					{
						metadataUrl = this.BuildUrl(Context.TU("url"), "metadata");
					}
				}
				BatchReader request = new BatchReader(Context.rl(), GetConnectionId(Context));
				try
				{
					this.AddVersionHeaders(request);
					// An accept entry, when request.i() holds one after the version headers, is
					// dropped before the metadata GET.
					flag = request.i().Contains("accept");
					if (flag)
					{
						request.i().rf("accept");
					}
					string serviceUrl = Context.TU("url");
					flag = !StringUtil.UV(Context.TU(""));
					if (flag)
					{
						serviceUrl = Context.TU("");
					}
					// The ActionDefinition returned for the service URL decides whether to fetch:
					// with none, the GET is sent; with one whose IsVisible is false, the GET is
					// sent under that object's lock; when IsVisible is true, nothing is sent.
					ActionDefinition cached = EdmxMetadataReader.SetFormat(serviceUrl);
					flag = (cached == null);
					if (flag)
					{
						this.SendGet(metadataUrl, request, metadataReader);
					}
					else
					{
						flag = !cached.IsVisible;
						if (flag)
						{
							lock (cached)
							{
								// IsVisible is tested again inside the lock, so a caller that
								// waited while IsVisible became true sends no second GET.
								flag = !cached.IsVisible;
								if (flag)
								{
									this.SendGet(metadataUrl, request, metadataReader);
								}
							}
						}
					}
					// ResolveSchemas runs whether or not a GET was sent.
					metadataReader.ResolveSchemas();
				}
				finally
				{
					flag = !request.D();
					if (flag)
					{
						request.G();
					}
				}
			}
		}

		/// <summary>
		/// Reads the service document and table feed with entry emission turned on.
		/// </summary>
		public void ReadFeed()
		{
			this.LoadTables(true);
		}

		/// <summary>
		/// Fetches the service or feed URL through a TablesReader, can follow one level up when
		/// allowresourceurl is set and the response is a feed, and stores the collected content in
		/// Context under _odatatablefeeddata.
		/// </summary>
		private void LoadTables(bool emitEntries)
		{
			this.SetCharset(Context.TU("charset"));
			BatchReader request = new BatchReader(Context.rl(), GetConnectionId(Context));
			try
			{
				string serviceUrl = "";
				// The service URL is picked in this order: _odataserviceurl, then BaseUrl, then
				// the url setting; the last two must pass ValidateUrl.
				bool flag = !StringUtil.UV(Context.TU("_odataserviceurl"));
				if (flag)
				{
					serviceUrl = Context.TU("_odataserviceurl");
				}
				else
				{
					flag = !StringUtil.UV(this.BaseUrl);
					if (flag)
					{
						serviceUrl = this.ValidateUrl(this.BaseUrl);
					}
					else
					{
						serviceUrl = this.ValidateUrl(Context.TU("url"));
					}
				}
				flag = StringUtil.UV(this.BaseUrl);
				if (flag)
				{
					this.BaseUrl = serviceUrl;
				}
				// ATOM and XML ask for the Atom, service and XML media types, while JSON asks for
				// application/json; any other PayloadFormat, including empty, adds no accept entry
				// here.
				flag = (this.PayloadFormat.Equals("ATOM") || this.PayloadFormat.Equals("XML"));
				if (flag)
				{
					request.s("accept", "application/atom+xml,application/atomsvc+xml,application/xml");
				}
				else
				{
					flag = this.PayloadFormat.Equals("JSON");
					if (flag)
					{
						request.i().E("accept", "application/json");
					}
				}
				this.AddVersionHeaders(request);
				bool allowResourceUrl = StringUtil.UC(Context.TU("allowresourceurl"), false);
				TablesReader tablesReader = new TablesReader(Context);
				tablesReader.SetEmitEntries(emitEntries);
				tablesReader.BaseUrl = serviceUrl;
				flag = !tablesReader.BaseUrl.EndsWith("/");
				if (flag)
				{
					tablesReader.BaseUrl += "/";
				}
				string feedData = "";
				// Feed data stored by an earlier call is read first, with the url setting as base;
				// the GET below still runs afterwards.
				flag = !StringUtil.UV(Context.TU("_odatatablefeeddata"));
				if (flag)
				{
					feedData = Context.TU("_odatatablefeeddata");
					tablesReader.BaseUrl = this.ValidateUrl(Context.TU("url"));
					tablesReader.ReadFeed(feedData, request.N());
					tablesReader.FlushEntries();
				}
				this.SendGet(serviceUrl, request, tablesReader);
				bool isFeed = false;
				// With allowresourceurl, a response that IsFeed reports as a feed is read as
				// entries, and serviceUrl is then cut by StringSlicer.A at LastIndexOf('/') + 1
				// for a second GET.
				flag = allowResourceUrl;
				if (flag)
				{
					isFeed = tablesReader.IsFeed();
					flag = isFeed;
					if (flag)
					{
						tablesReader.ReadFeed(tablesReader.GetPayload(), request.N());
						tablesReader.FlushEntries();
						serviceUrl = StringSlicer.A(serviceUrl, 0, serviceUrl.LastIndexOf('/') + 1);
						try
						{
							tablesReader.BaseUrl = serviceUrl;
							flag = !tablesReader.BaseUrl.EndsWith("/");
							if (flag)
							{
								tablesReader.BaseUrl += "/";
							}
							// The reader is reset before the second GET. The URL used is recorded
							// as _odataserviceurl, which the next LoadTables or LoadMetadata call
							// prefers; any exception here is swallowed, so entries from the first
							// read stay.
							tablesReader.Reset();
							this.SendGet(serviceUrl, request, tablesReader);
							Context.bY("_odataserviceurl", serviceUrl);
						}
						catch (Exception)
						{
						}
					}
				}
				tablesReader.FlushEntries();
				// Content is stored and rX called only when the reader collected any; an empty
				// result writes nothing to Context.
				flag = (tablesReader.GetContent().Length > 0);
				if (flag)
				{
					Context.bY("_odatatablefeeddata", tablesReader.GetContent());
					Context.rX();
				}
			}
			finally
			{
				bool flag = !request.D();
				if (flag)
				{
					request.G();
				}
			}
		}

		/// <summary>
		/// Creates an entity: POSTs to the entity set URL, or tunnels another verb, with a body
		/// taken from postdata or built from the property lists and links, then reports the etag
		/// and, for a 204 reply, the new entity id.
		/// </summary>
		public void Insert(string method)
		{
			this.SetCharset(Context.TU("charset"));
			BatchReader request = new BatchReader(Context.rl(), GetConnectionId(Context));
			try
			{
				bool flag = this.PayloadFormat.Equals("");
				if (flag)
				{
					this.PayloadFormat = "ATOM";
				}
				// An unset method defaults to POST.
				flag = StringUtil.UV(method);
				if (flag)
				{
					method = "POST";
				}
				else
				{
					method = method.ToUpper();
				}
				string url = "";
				flag = !StringUtil.UV(this.BaseUrl);
				if (flag)
				{
					url = this.BuildUrl(this.BaseUrl, "insert");
				}
				else
				{
					url = this.BuildUrl(Context.TU("url"), "insert");
				}
				// The SharePoint request digest, when it applies, is fetched before the properties
				// are parsed, so a digest failure happens before any body is built.
				this.AddRequestDigest(request, url);
				this.ParseProperties();
				string postData = Context.TU("postdata");
				flag = (postData == null);
				if (flag)
				{
					postData = "";
				}
				this.AddAcceptHeader(request);
				this.AddVersionHeaders(request);
				string links = this.BuildLinks(Context, this.PayloadFormat);
				flag = this.PayloadFormat.Equals("ATOM");
				if (flag)
				{
					request.R("application/atom+xml");
				}
				else
				{
					request.R("application/json");
				}
				// When UV flags postdata, the body is generated from EntityTypes and links: an XML
				// entry for ATOM, otherwise a JSON entry that honours excludeType.
				flag = StringUtil.UV(postData);
				if (flag)
				{
					flag = this.PayloadFormat.Equals("ATOM");
					if (flag)
					{
						postData = ODataFormatter.BuildEntryXml("", links, "", Context.TU("schemanamespace"), Context.TU("entityname"), this.EntityTypes, this.ODataVersion, this.DateFormat, this.DateTimeFormat, this.DateTimeOffsetFormat);
					}
					else
					{
						postData = ODataFormatter.BuildJsonEntry("", links, "", Context.TU("schemanamespace"), Context.TU("entityname"), this.EntityTypes, this.ODataVersion, this.DateFormat, this.DateTimeFormat, this.DateTimeOffsetFormat, StringUtil.UC(Context.TU("excludeType"), false));
					}
				}
				ODataReader reader = new ODataReader(Context);
				reader.Enabled = true;
				flag = !StringUtil.UV(Context.TU("collectionformat"));
				if (flag)
				{
					reader.CollectionFormat = Context.TU("collectionformat").ToLower();
				}
				flag = method.Equals("POST");
				if (flag)
				{
					this.SendRequest(url, postData, request, reader, "POST");
				}
				else
				{
					request.s("x-http-method", method);
					this.SendRequest(url, postData, request, reader, "POST");
				}
				// An etag response header is copied to entry:entry_etag before the status check,
				// so it is stored even when the reply is later treated as an error.
				flag = request.j().ContainsKey("etag");
				if (flag)
				{
					Context.bY("entry:entry_etag", (string)request.j().rp("etag"));
				}
				// A 204 No Content reply carries no body, so the id comes from the odata-entityid
				// header when present. For any other status, a null or empty request.M() raises
				// ProviderException with the url passed through StringUtil.Um.
				flag = request.V().EndsWith("204 No Content");
				if (flag)
				{
					flag = request.j().ContainsKey("odata-entityid");
					if (flag)
					{
						Context.bY("id", (string)request.j().rp("odata-entityid"));
					}
					Context.rX();
				}
				else
				{
					flag = (request.M() != null && !request.M().Equals(""));
					if (!flag)
					{
						throw new ProviderException("Unable to post data to " + StringUtil.Um(url) + "\r\n" + request.M());
					}
				}
			}
			finally
			{
				bool flag = !request.D();
				if (flag)
				{
					request.G();
				}
			}
		}

		/// <summary>
		/// Updates the entity named by the id setting, using optimistic concurrency through
		/// If-Match unless useetags turns it off, then echoes success and the id.
		/// </summary>
		public void Update(string method)
		{
			this.SetCharset(Context.TU("charset"));
			BatchReader request = new BatchReader(Context.rl(), GetConnectionId(Context));
			try
			{
				bool flag = this.PayloadFormat.Equals("");
				if (flag)
				{
					this.PayloadFormat = "ATOM";
				}
				flag = StringUtil.UV(method);
				if (flag)
				{
					// The default verb depends on version: 4.0 gives PATCH, while 3.0 or auto (-1)
					// gives MERGE.
					flag = (this.ODataVersion >= 4.0);
					if (flag)
					{
						method = "PATCH";
					}
					else
					{
						method = "MERGE";
					}
				}
				else
				{
					method = method.ToUpper();
				}
				string url = "";
				// Without an id setting, the update fails before any request is sent.
				flag = !StringUtil.UV(Context.TU("id"));
				if (flag)
				{
					url = this.ValidateUrl(Context.TU("id"));
				}
				else
				{
					throw new ProviderException("You must specify the id in order to perform an update operation.");
				}
				flag = !StringUtil.UV(Context.TU("customurlparams"));
				if (flag)
				{
					url = url + "?" + Context.TU("customurlparams");
				}
				this.AddRequestDigest(request, url);
				this.AddAcceptHeader(request);
				this.AddVersionHeaders(request);
				flag = this.PayloadFormat.Equals("JSON");
				if (flag)
				{
					request.R("application/json");
				}
				else
				{
					request.R("application/xml");
				}
				// Etags are on by default; when the useetags setting is present, EtagOptions.j
				// decides. If-Match carries the etag setting or, failing that, *, which in HTTP
				// matches any current version of the resource.
				bool useEtags = true;
				flag = !StringUtil.UV(Context.TU("useetags"));
				if (flag)
				{
					useEtags = EtagOptions.j(Context.TU("useetags"));
				}
				flag = useEtags;
				if (flag)
				{
					flag = !StringUtil.UV(Context.TU("etag"));
					if (flag)
					{
						request.s("If-Match", Context.TU("etag"));
					}
					else
					{
						request.s("If-Match", "*");
					}
				}
				this.ParseProperties();
				string postData = Context.TU("postdata");
				flag = (postData == null);
				if (flag)
				{
					postData = "";
				}
				string links = this.BuildLinks(Context, this.PayloadFormat);
				flag = this.PayloadFormat.Equals("ATOM");
				if (flag)
				{
					request.R("application/atom+xml");
				}
				else
				{
					request.R("application/json");
				}
				flag = StringUtil.UV(postData);
				if (flag)
				{
					flag = this.PayloadFormat.Equals("ATOM");
					if (flag)
					{
						postData = ODataFormatter.BuildEntryXml(url, links, "", Context.TU("schemanamespace"), Context.TU("entityname"), this.EntityTypes, this.ODataVersion, this.DateFormat, this.DateTimeFormat, this.DateTimeOffsetFormat);
					}
					else
					{
						postData = ODataFormatter.BuildJsonEntry("", links, "", Context.TU("schemanamespace"), Context.TU("entityname"), this.EntityTypes, this.ODataVersion, this.DateFormat, this.DateTimeFormat, this.DateTimeOffsetFormat, StringUtil.UC(Context.TU("excludeType"), false));
					}
				}
				// POST and PATCH go out directly, and other verbs are tunnelled through POST. No
				// handler is given, so the response is not parsed; success is reported whenever
				// SendRequest returns.
				flag = method.Equals("POST");
				if (flag)
				{
					this.SendRequest(url, postData, request, null, "POST");
				}
				else
				{
					flag = method.Equals("PATCH");
					if (flag)
					{
						this.SendRequest(url, postData, request, null, "PATCH");
					}
					else
					{
						request.s("x-http-method", method);
						this.SendRequest(url, postData, request, null, "POST");
					}
				}
				Context.bY("success", "true");
				Context.bY("id", Context.TU("id"));
				Context.rX();
			}
			finally
			{
				bool flag = !request.D();
				if (flag)
				{
					request.G();
				}
			}
		}

		/// <summary>
		/// Deletes the entity at the id setting, with the same id check, customurlparams and
		/// If-Match rules as Update; DELETE is the default verb, and other verbs apart from POST
		/// are tunnelled through POST.
		/// </summary>
		public void Delete(string method)
		{
			this.SetCharset(Context.TU("charset"));
			BatchReader request = new BatchReader(Context.rl(), GetConnectionId(Context));
			try
			{
				string url = "";
				bool flag = StringUtil.UV(method);
				if (flag)
				{
					method = "DELETE";
				}
				else
				{
					method = method.ToUpper();
				}
				flag = !StringUtil.UV(Context.TU("id"));
				if (flag)
				{
					url = this.ValidateUrl(Context.TU("id"));
				}
				else
				{
					throw new ProviderException("You must specify the id in order to perform a delete operation.");
				}
				flag = !StringUtil.UV(Context.TU("customurlparams"));
				if (flag)
				{
					url = url + "?" + Context.TU("customurlparams");
				}
				this.AddRequestDigest(request, url);
				this.AddVersionHeaders(request);
				bool useEtags = true;
				flag = !StringUtil.UV(Context.TU("useetags"));
				if (flag)
				{
					useEtags = EtagOptions.j(Context.TU("useetags"));
				}
				flag = useEtags;
				if (flag)
				{
					flag = !StringUtil.UV(Context.TU("etag"));
					if (flag)
					{
						request.s("If-Match", Context.TU("etag"));
					}
					else
					{
						request.s("If-Match", "*");
					}
				}
				flag = method.Equals("POST");
				if (flag)
				{
					this.SendRequest(url, "", request, null, "POST");
				}
				else
				{
					flag = method.Equals("DELETE");
					if (flag)
					{
						this.SendRequest(url, "", request, null, "DELETE");
					}
					else
					{
						request.s("x-http-method", method);
						this.SendRequest(url, "", request, null, "POST");
					}
				}
				Context.bY("success", "true");
				Context.bY("id", Context.TU("id"));
				Context.rX();
			}
			finally
			{
				bool flag = !request.D();
				if (flag)
				{
					request.G();
				}
			}
		}

		/// <summary>
		/// Sends a multipart $batch request built from postdata, splits the reply into parts,
		/// detects one payload format, and reports each part body as an error, a success or parsed
		/// entries.
		/// </summary>
		public void ExecuteBatch()
		{
			BatchReader request = new BatchReader(Context.rl(), GetConnectionId(Context));
			try
			{
				string url = "";
				bool flag = !StringUtil.UV(this.BaseUrl);
				if (flag)
				{
					url = this.BaseUrl + (this.BaseUrl.EndsWith("/") ? "" : "/") + "$batch";
				}
				else
				{
					url = Context.TU("url") + (Context.TU("url").EndsWith("/") ? "" : "/") + "$batch";
				}
				flag = !StringUtil.UV(Context.TU("customurlparams"));
				if (flag)
				{
					url = url + "?" + Context.TU("customurlparams");
				}
				bool continueOnError = false;
				flag = !StringUtil.UV(Context.TU("continueonerror"));
				if (flag)
				{
					continueOnError = StringUtil.UC(Context.TU("continueonerror"), false);
				}
				this.AddVersionHeaders(request);
				// The continue-on-error Prefer header is sent only for version 4 or later with
				// continueonerror true; for older versions, continueOnError still changes how part
				// errors are handled below.
				flag = (this.ODataVersion >= 4.0 && continueOnError);
				if (flag)
				{
					request.s("Prefer", "odata.continue-on-error=\"true\"");
				}
				string postData = Context.TU("postdata");
				string batchId = Context.TU("batchid");
				// The batch_ plus batchid boundary must match the boundaries written in postdata,
				// as multipart/mixed requires.
				request.R("multipart/mixed; boundary=batch_" + batchId);
				this.SendRequest(url, postData, request, null, "POST");
				string response = request.M();
				// When a charset setting is present, the response text is replaced by
				// StringUtil.dd applied to request.u() with that charset.
				flag = !StringUtil.UV(Context.TU("charset"));
				if (flag)
				{
					response = StringUtil.dd(request.u(), Context.TU("charset"));
				}
				MultipartReader parts = new MultipartReader();
				parts.E(response);
				parts.y();
				string format = "";
				ObjectList bodies = new ObjectList();
				for (int i = 0; i < parts.c(); i++)
				{
					string part = StringUtil.dm(parts.x(i));
					string[] lines = StringUtil.Ut(part, "\r\n");
					for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
					{
						// The format is taken from the first Content-Type line found in any part
						// and then applied to every body; a line naming both xml and json ends up
						// JSON because json is tested second.
						flag = (format.Equals("") && lines[lineIndex].StartsWith("Content-Type:"));
						if (flag)
						{
							flag = (lines[lineIndex].IndexOf("atom") > 0 || lines[lineIndex].IndexOf("xml") > 0);
							if (flag)
							{
								format = "XML";
							}
							flag = (lines[lineIndex].IndexOf("json") > 0);
							if (flag)
							{
								format = "JSON";
							}
						}
					}
					// A part with no blank line between headers and content adds no body, so later
					// indexes in bodies need not match part indexes.
					flag = (part.IndexOf("\r\n\r\n") > -1);
					if (flag)
					{
						bodies.Add(StringSlicer.F(part, part.IndexOf("\r\n\r\n") + 2));
					}
				}
				for (int j = 0; j < bodies.u(); j++)
				{
					ODataReader reader = new ODataReader(Context);
					reader.SetFormat(format);
					string body = (string)bodies.y(j);
					// With continueOnError, each part error is written as error_message and the
					// loop goes on; without it, the first error throws. Empty bodies, or bodies
					// that are exactly \r\n, are reported as success.
					string error = ErrorMessageParser.m(body, format, "", "", StringUtil.dI(ErrorPaths.MessagePaths), StringUtil.dI(ErrorPaths.CodePaths), null);
					flag = (!StringUtil.UV(error) && continueOnError);
					if (flag)
					{
						Context.bY("error_message", error);
						Context.rX();
					}
					else
					{
						flag = !StringUtil.UV(error);
						if (flag)
						{
							throw new ProviderException(error);
						}
						flag = (StringUtil.UV(body) || body.Equals("\r\n"));
						if (flag)
						{
							Context.bY("success", "true");
							Context.rX();
						}
						else
						{
							reader.Embedded = true;
							reader.WriteValue(body);
							reader.Flush();
						}
					}
				}
			}
			finally
			{
				bool flag = !request.D();
				if (flag)
				{
					request.G();
				}
			}
		}

		public void GetLink(string entityUrl, string navigationProperty)
		{
			BatchReader request = new BatchReader(Context.rl(), GetConnectionId(Context));
			try
			{
				bool flag = !entityUrl.EndsWith("/");
				if (flag)
				{
					entityUrl += "/";
				}
				string url = entityUrl + "$links/" + navigationProperty;
				ResponseWriter writer = new ResponseWriter(Context);
				this.SendGet(url, request, writer);
				writer.EndDocument();
			}
			finally
			{
				bool flag = !request.D();
				if (flag)
				{
					request.G();
				}
			}
		}

		/// <summary>
		/// POSTs a link to a $links URL as a uri element whose namespace is the OASIS one from
		/// version 4 and the older data services one below 4, including auto (-1).
		/// </summary>
		public void AddLink(string entityUrl, string link, string navigationProperty)
		{
			this.SetCharset(Context.TU("charset"));
			BatchReader request = new BatchReader(Context.rl(), GetConnectionId(Context));
			try
			{
				request.R("application/xml");
				bool flag = !entityUrl.EndsWith("/");
				if (flag)
				{
					entityUrl += "/";
				}
				string url = entityUrl + "$links/" + navigationProperty;
				string xmlNamespace = "http://docs.oasis-open.org/odata/ns";
				flag = !(this.ODataVersion >= 4.0);
				if (flag)
				{
					xmlNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
				}
				string data = string.Concat(new string[]
				{
					"<uri xmlns=\"",
					xmlNamespace,
					"\">",
					link,
					"</uri>"
				});
				this.SendRequest(url, data, request, null, "POST");
				Context.bY("success", "true");
				Context.rX();
			}
			finally
			{
				bool flag = !request.D();
				if (flag)
				{
					request.G();
				}
			}
		}

		/// <summary>
		/// Builds the $links URL for a single link and passes it to request.L. A trailing '/' on
		/// link is cut first, and a link starting with http is then cut to the part after its last
		/// '/'.
		/// </summary>
		public void RemoveLink(string entityUrl, string link)
		{
			this.SetCharset(Context.TU("charset"));
			BatchReader request = new BatchReader(Context.rl(), GetConnectionId(Context));
			request.R("application/xml");
			bool flag = !entityUrl.EndsWith("/");
			if (flag)
			{
				entityUrl += "/";
			}
			string url;
			url = entityUrl + "$links/";
			flag = link.EndsWith("/");
			if (flag)
			{
				link = StringSlicer.A(link, 0, link.Length - 1);
			}
			flag = link.StartsWith("http");
			if (flag)
			{
				link = StringSlicer.A(link, link.LastIndexOf('/') + 1, link.Length);
			}
			url += link;
			request.L(url);
			Context.bY("success", "true");
			Context.rX();
		}

		private string ValidateUrl(string url)
		{
			bool flag = (url.ToLower().IndexOf("https://") != -1 || url.ToLower().IndexOf("http://") != -1);
			if (!flag)
			{
				throw new ProviderException("The url must be a valid http or https url.");
			}
			return url;
		}

		/// <summary>
		/// Builds the URL for metadata, insert, search, id and entityhref operations; any other
		/// operation yields an empty string.
		/// </summary>
		public string BuildUrl(string url, string operation)
		{
			string baseUrl = this.ValidateUrl(url);
			string result = "";
			// The '/' is not added for id and entityhref, so their query options attach straight
			// to the given entity URL.
			bool flag = (baseUrl.EndsWith("/") || operation.Equals("id") || operation.Equals("entityhref"));
			if (!flag)
			{
				baseUrl += "/";
			}
			flag = operation.Equals("metadata");
			if (flag)
			{
				result = baseUrl + "$metadata";
				flag = !StringUtil.UV(Context.TU("customurlparams"));
				if (flag)
				{
					result = result + "?" + Context.TU("customurlparams");
				}
			}
			else
			{
				flag = operation.Equals("insert");
				if (flag)
				{
					result = baseUrl + StringUtil.Uh(Context.TU("entityset"));
					flag = !StringUtil.UV(Context.TU("customurlparams"));
					if (flag)
					{
						result = result + "?" + Context.TU("customurlparams");
					}
				}
				else
				{
					flag = (operation.Equals("search") || operation.Equals("id") || operation.Equals("entityhref"));
					if (flag)
					{
						// A directurl setting replaces the whole query build and is returned after
						// ValidateUrl alone.
						flag = !StringUtil.UV(Context.TU("directurl"));
						if (flag)
						{
							return this.ValidateUrl(Context.TU("directurl"));
						}
						string query = "";
						string expand = "";
						flag = !StringUtil.UV(Context.TU("expand"));
						if (flag)
						{
							expand = Context.TU("expand");
							// An expand value starting with Inline has its first six characters,
							// the length of Inline, removed, and each ,Inline dropped, so
							// InlineOrders,InlineItems gives Orders,Items.
							flag = expand.StartsWith("Inline");
							if (flag)
							{
								expand = StringSlicer.A(expand, 6, expand.Length);
								expand = StringUtil.i(expand, ",Inline", "");
							}
						}
						string count = Context.TU("count");
						// An id operation adds only expand, custom options and skiptoken after the
						// '?'; the entity set, count, select, filter, orderby, skip and top
						// options below apply only to search and entityhref.
						flag = operation.Equals("id");
						if (flag)
						{
							query = baseUrl + "?";
						}
						else
						{
							flag = operation.Equals("entityhref");
							if (flag)
							{
								query = baseUrl;
							}
							else
							{
								flag = StringUtil.UV(Context.TU("entityset"));
								if (flag)
								{
									throw new ProviderException("Either specify a directurl, or enter the entityset and url to the Odata services file.");
								}
								query = baseUrl + StringUtil.Uh(Context.TU("entityset"));
							}
							// countonly turns the set URL into People/$count? and suppresses
							// orderby, skip, top and expand, keeping filter so the count matches
							// the filtered set.
							flag = (!StringUtil.UV(count) && count.ToLower().Equals("countonly"));
							if (flag)
							{
								query += "/$count?";
							}
							else
							{
								query += "?";
							}
							// An inline count uses $count=true from version 4 and
							// $inlinecount=allpages below it.
							flag = (!StringUtil.UV(count) && count.ToLower().Equals("inlinecount"));
							if (flag)
							{
								flag = (this.ODataVersion >= 4.0);
								if (flag)
								{
									query += "$count=true&";
								}
								else
								{
									query += "$inlinecount=allpages&";
								}
							}
							flag = !StringUtil.UV(Context.TU("select"));
							if (flag)
							{
								// A select value of 1000 characters or more is left out entirely
								// instead of being sent.
								flag = (Context.TU("select").Length < 1000);
								if (flag)
								{
									query = query + "$select=" + StringUtil.Uh(StringUtil.i(Context.TU("select"), " ", "")) + "&";
								}
							}
							flag = !StringUtil.UV(Context.TU("filter"));
							if (flag)
							{
								query = query + "$filter=" + StringUtil.Uh(Context.TU("filter")) + "&";
							}
							flag = !(StringUtil.UV(Context.TU("orderby")) || count.ToLower().Equals("countonly"));
							if (flag)
							{
								query = query + "$orderby=" + StringUtil.Uh(Context.TU("orderby")) + "&";
							}
							flag = !(StringUtil.UV(Context.TU("skip")) || count.ToLower().Equals("countonly"));
							if (flag)
							{
								query = query + "$skip=" + StringUtil.Uh(StringUtil.i(Context.TU("skip"), " ", "")) + "&";
							}
							flag = !(StringUtil.UV(Context.TU("top")) || count.ToLower().Equals("countonly"));
							if (flag)
							{
								query = query + "$top=" + StringUtil.Uh(StringUtil.i(Context.TU("top"), " ", "")) + "&";
							}
						}
						flag = !(StringUtil.UV(expand) || count.ToLower().Equals("countonly"));
						if (flag)
						{
							query = query + "$expand=" + StringUtil.Uh(expand) + "&";
						}
						// A leading & on customqueryoptions is dropped; customurlparams and
						// skiptoken are then appended as given, with no separator added before
						// them.
						flag = !StringUtil.UV(Context.TU("customqueryoptions"));
						if (flag)
						{
							string customOptions = Context.TU("customqueryoptions");
							flag = customOptions.StartsWith("&");
							if (flag)
							{
								customOptions = StringSlicer.A(customOptions, 1, customOptions.Length);
							}
							query += customOptions;
						}
						flag = !StringUtil.UV(Context.TU("customurlparams"));
						if (flag)
						{
							query += Context.TU("customurlparams");
						}
						flag = !StringUtil.UV(Context.TU("skiptoken"));
						if (flag)
						{
							query += Context.TU("skiptoken");
						}
						// Every option appends its own &, so one trailing & is cut: entityset
						// People with top 10 ends as People?$top= followed by the StringUtil.Uh
						// form of 10, not People?$top=...&.
						flag = query.EndsWith("&");
						if (flag)
						{
							query = StringSlicer.A(query, 0, query.Length - 1);
						}
						result = query;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Only with usesponlineauth true and /_api/ in the URL: the URL is cut after /_api/, where
		/// +6 is that segment's length, and contextinfo is requested there; any FormDigestValue
		/// found is then sent as X-RequestDigest.
		/// </summary>
		private void AddRequestDigest(BatchReader request, string url)
		{
			bool flag = !StringUtil.UC(Context.TU("usesponlineauth"), false) || url.IndexOf("/_api/") <= -1;
			if (!flag)
			{
				url = StringSlicer.A(url, 0, url.IndexOf("/_api/") + 6);
				request.s(url + "contextinfo");
				ContextInfoRequest contextInfo = new ContextInfoRequest();
				contextInfo.bQ(request.M());
				flag = contextInfo.z("/GetContextWebInformation/FormDigestValue");
				if (flag)
				{
					contextInfo.k("/GetContextWebInformation/FormDigestValue");
					request.s("X-RequestDigest", contextInfo.F());
				}
			}
		}

		/// <summary>
		/// Prepares and sends a GET: it forwards an SPOIDCRL cookie, adds an Authorization header
		/// when a token is set, and wires the handler through a BatchResponseParser before
		/// request.E() runs.
		/// </summary>
		private void SendGet(string url, BatchReader request, IAtomHandler handler)
		{
			request.W(url);
			try
			{
				string cookies = Context.TU("cookies");
				bool flag = !StringUtil.UV(cookies);
				if (flag)
				{
					// The offset 9 is the length of SPOIDCRL=, so the value passed on starts right
					// after the equals sign.
					int index = cookies.IndexOf("SPOIDCRL=");
					flag = (index > -1);
					if (flag)
					{
						request.R();
						request.O("SPOIDCRL", StringSlicer.F(cookies, index + 9));
					}
				}
				flag = (!StringUtil.UV(Context.TU("token")) || !StringUtil.UV(Context.TU("oauthaccesstoken")));
				if (flag)
				{
					ParameterSet parameters = Context.re();
					StringUtil.B(Context.rl(), parameters, false);
					AuthHeaderBuilder.L(parameters);
					AuthProvider provider = AuthProvider.vQ(parameters);
					bool lowerCaseBearer = StringUtil.UC(Context.TU("UseLowerCaseForBearerToken"), false);
					string authorization = AuthHeaderBuilder.F(provider, "GET", url);
					// With UseLowerCaseForBearerToken, only the first letter is changed, so Bearer
					// abc becomes bearer abc; other schemes are left alone.
					flag = (lowerCaseBearer && authorization.StartsWith("Bearer"));
					if (flag)
					{
						authorization = "b" + StringSlicer.F(authorization, 1);
					}
					request.s("Authorization", authorization);
				}
				flag = (handler != null);
				if (flag)
				{
					BatchResponseParser parser = new BatchResponseParser(handler, request);
					parser.SetCharset(this.Charset);
				}
				request.E();
			}
			catch (Exception ex)
			{
				// Every failure becomes a ProviderException carrying StringUtil.bf's message,
				// except the exact message Interrupted., which is swallowed so the caller
				// continues as if the GET finished.
				string message = StringUtil.bf(ex);
				bool flag = !message.Equals("Interrupted.");
				if (flag)
				{
					throw new ProviderException(message);
				}
			}
		}

		/// <summary>
		/// Sends a request with a body and method; the same token rule adds an Authorization header
		/// first, built with POST and the url, and failures are mapped as in SendGet.
		/// </summary>
		private void SendRequest(string url, string data, BatchReader request, IAtomHandler handler, string method)
		{
			try
			{
				bool flag = (!StringUtil.UV(Context.TU("token")) || !StringUtil.UV(Context.TU("oauthaccesstoken")));
				if (flag)
				{
					ParameterSet parameters = Context.re();
					parameters.rT(Context.rl());
					AuthHeaderBuilder.L(parameters);
					AuthProvider provider = AuthProvider.vQ(parameters);
					provider.vE(Context);
					request.s("Authorization", AuthHeaderBuilder.F(provider, "POST", url));
				}
				request.W(url);
				request.i(data);
				flag = (handler != null);
				if (flag)
				{
					BatchResponseParser parser = new BatchResponseParser(handler, request);
					parser.SetCharset(this.Charset);
				}
				request.W(url);
				request.F(method);
			}
			catch (Exception ex)
			{
				string message = StringUtil.bf(ex);
				bool flag = !message.Equals("Interrupted.");
				if (flag)
				{
					throw new ProviderException(message);
				}
			}
		}

		/// <summary>
		/// Keeps the current charset when UV flags the given value, so an unset charset setting
		/// never clears an earlier one.
		/// </summary>
		private void SetCharset(string charset)
		{
			bool flag = !StringUtil.UV(charset);
			if (flag)
			{
				this.Charset = charset;
			}
		}

		/// <summary>
		/// Joins every link entry, for each index below Context.TC("link"), in order; when
		/// builder.j() is above zero, ATOM places \r\n before the next entry and other formats
		/// place a comma and \r\n.
		/// </summary>
		private string BuildLinks(OperationContext context, string format)
		{
			InfoBuilder builder = new InfoBuilder();
			for (int i = 0; i < context.TC("link"); i++)
			{
				bool flag = (builder.j() > 0 && format.Equals("ATOM"));
				if (flag)
				{
					builder.rp("\r\n");
				}
				else
				{
					flag = (builder.j() > 0);
					if (flag)
					{
						builder.rp(",\r\n");
					}
				}
				builder.rp(context.bb("link", i));
			}
			return builder.ToString();
		}

		/// <summary>
		/// Turns the parallel propertyname, propertyvalue and propertytype lists into descriptors
		/// in EntityTypes; the three counts must be equal or ProviderException is thrown, and the
		/// value of each entry goes into SortOrder.
		/// </summary>
		protected internal void ParseProperties()
		{
			int nameCount = Context.TC("propertyname");
			int valueCount = Context.TC("propertyvalue");
			int typeCount = Context.TC("propertytype");
			bool flag = nameCount == valueCount && valueCount == typeCount;
			if (flag)
			{
				for (int i = 0; i < nameCount; i++)
				{
					ColumnDescriptor column = new ColumnDescriptor();
					string name = Context.bb("propertyname", i);
					string typeName = Context.bb("propertytype", i);
					column.SortOrder = Context.bb("propertyvalue", i);
					// Types starting with #Collection( are stored flat under the full property
					// name.
					flag = (typeName.IndexOf("#Collection(") == 0);
					if (flag)
					{
						column.ColumnName = name;
						column.DataType = typeName;
						this.EntityTypes.u(column.ColumnName, column);
					}
					else
					{
						// A dotted name with a non-Edm type is a path into nested properties. With
						// nameParts [Address, City] and typeParts [NS.Address, Edm.String], depth
						// is 2: Address is reused from EntityTypes or created with type
						// NS.Address, and City is then added to its Children.
						flag = (typeName.IndexOf("Edm.") != 0 && name.IndexOf('.') > 0);
						if (flag)
						{
							string[] typeParts = StringUtil.P(typeName, true, '|');
							string[] nameParts = StringUtil.P(name, true, '.');
							// Depth is the shorter of the two part lists; with a depth of 1 the
							// loop never runs, parent stays null, and the property is not stored.
							int depth = (typeParts.Length < nameParts.Length) ? typeParts.Length : nameParts.Length;
							ColumnDescriptor parent = null;
							for (int j = 0; j < depth - 1; j++)
							{
								string part = nameParts[j];
								flag = (parent == null && this.EntityTypes.ContainsKey(part));
								if (flag)
								{
									parent = this.EntityTypes.c(part);
								}
								else
								{
									flag = (parent == null);
									if (flag)
									{
										parent = new ColumnDescriptor();
										parent.ColumnName = part;
										parent.DataType = typeParts[j];
										this.EntityTypes.u(parent.ColumnName, parent);
									}
									else
									{
										flag = parent.Children.ContainsKey(part);
										if (flag)
										{
											parent = parent.Children.c(part);
										}
										else
										{
											ColumnDescriptor child = new ColumnDescriptor();
											child.ColumnName = part;
											child.DataType = typeParts[j];
											parent.Children.u(child.ColumnName, child);
											parent = child;
										}
									}
								}
							}
							flag = (parent != null);
							if (flag)
							{
								// The leaf type is taken from its Edm. position onward when it
								// contains one, otherwise kept whole.
								string lastType = typeParts[depth - 1];
								column.ColumnName = nameParts[depth - 1];
								flag = (lastType.IndexOf("Edm.") > -1);
								if (flag)
								{
									column.DataType = StringSlicer.F(lastType, lastType.IndexOf("Edm."));
								}
								else
								{
									column.DataType = lastType;
								}
								parent.Children.u(column.ColumnName, column);
							}
						}
						else
						{
							// A type containing Edm. somewhere after its start keeps only the text
							// before .Edm.; for example, NS.Color.Edm.Int32 is stored as NS.Color.
							flag = (typeName.IndexOf("Edm.") != 0 && typeName.IndexOf("Edm.") > -1);
							if (flag)
							{
								flag = this.PayloadFormat.Equals("JSON");
								if (flag)
								{
									column.SortOrder = Context.bb("propertyvalue", i);
								}
								column.ColumnName = name;
								column.DataType = StringSlicer.A(typeName, 0, typeName.IndexOf(".Edm."));
								column.Values = "foo";
								this.EntityTypes.u(column.ColumnName, column);
							}
							else
							{
								column.ColumnName = Context.bb("propertyname", i);
								column.DataType = Context.bb("propertytype", i);
								this.EntityTypes.u(column.ColumnName, column);
							}
						}
					}
				}
			}
			else
			{
				throw new ProviderException(string.Concat(new object[]
				{
					"The number of property names, values, and types are not equal. ",
					nameCount,
					valueCount,
					typeCount
				}));
			}
		}

		/// <summary>
		/// Adds an accept header only when appendAcceptHeader, true by default, allows it; a
		/// PayloadFormat other than ATOM, XML or JSON adds nothing.
		/// </summary>
		private void AddAcceptHeader(BatchReader request)
		{
			bool flag = StringUtil.UC(Context.TU("appendAcceptHeader"), true);
			if (flag)
			{
				flag = (this.PayloadFormat.Equals("ATOM") || this.PayloadFormat.Equals("XML"));
				if (flag)
				{
					request.s("accept", "application/atom+xml,application/atomsvc+xml,application/xml");
				}
				else
				{
					flag = (this.PayloadFormat.Equals("JSON") && this.ODataVersion >= 4.0);
					if (flag)
					{
						request.s("accept", "application/json" + (this.UseIdUrl ? ";odata.metadata=full" : ""));
					}
					else
					{
						flag = this.PayloadFormat.Equals("JSON");
						if (flag)
						{
							request.s("accept", "application/json" + (this.UseIdUrl ? ";odata=verbose" : ""));
						}
					}
				}
			}
		}

		/// <summary>
		/// Version 4 or later sends OData-MaxVersion 4.0; versions from 1.0 up to but not including
		/// 4.0 send both Max and MinDataServiceVersion, so 3.0 sends 3.0 twice; auto (-1) sends
		/// neither.
		/// </summary>
		private void AddVersionHeaders(BatchReader request)
		{
			bool flag = this.ODataVersion >= 4.0;
			if (flag)
			{
				request.s("OData-MaxVersion", "4.0");
			}
			else
			{
				flag = (this.ODataVersion >= 1.0 && this.ODataVersion < 4.0);
				if (flag)
				{
					request.s("MaxDataServiceVersion", this.GetVersionString(this.ODataVersion));
					request.s("MinDataServiceVersion", this.GetVersionString(this.ODataVersion));
				}
			}
		}

		/// <summary>
		/// A version argument of 4.0 or more gives 4.0; below that, the result follows the instance
		/// ODataVersion: 3.x gives 3.0, 2.x gives 2.0, 1.x gives 1.0, and anything lower, including
		/// auto (-1), gives auto.
		/// </summary>
		public string GetVersionString(double version)
		{
			string result = "4.0";
			bool flag = version >= 4.0;
			if (flag)
			{
				result = "4.0";
			}
			else
			{
				flag = (this.ODataVersion >= 3.0 && this.ODataVersion < 4.0);
				if (flag)
				{
					result = "3.0";
				}
				else
				{
					flag = (this.ODataVersion >= 2.0 && this.ODataVersion < 3.0);
					if (flag)
					{
						result = "2.0";
					}
					else
					{
						flag = (this.ODataVersion >= 1.0);
						if (flag)
						{
							result = "1.0";
						}
						else
						{
							result = "auto";
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Text after a ';' is cut off, so 4.0;odata=full becomes 4.0. auto in the sense of
		/// StringSlicer.Q sets -1; any other value goes to StringUtil.j with 3.0 and the en-US
		/// culture. The result is logged at level 8.
		/// </summary>
		public void SetVersion(string version)
		{
			bool flag = !StringUtil.UV(version);
			if (flag)
			{
				flag = (version.IndexOf(';') > 0);
				if (flag)
				{
					version = StringSlicer.A(version, 0, version.IndexOf(';'));
				}
				flag = StringSlicer.Q(version, "auto");
				if (flag)
				{
					this.ODataVersion = -1.0;
				}
				else
				{
					this.ODataVersion = StringUtil.j(version, 3.0, CultureInfo.GetCultureInfo("en-US"));
				}
				this.Log(8, "Detected ODataVersion set to: " + ((this.ODataVersion == -1.0) ? "Auto" : (this.ODataVersion + "")));
			}
		}

		/// <summary>
		/// Any other format text, including empty, leaves PayloadFormat unchanged; an accepted
		/// value is stored with its original letter case.
		/// </summary>
		public void SetFormat(string format)
		{
			bool flag = format.ToUpper().Equals("JSON") || format.ToUpper().Equals("ATOM");
			if (flag)
			{
				this.PayloadFormat = format;
			}
		}

		/// <summary>
		/// Returns null unless the StringUtil.UC check passes, in which case the connectionid
		/// setting is returned.
		/// </summary>
		protected internal static string GetConnectionId(OperationContext context)
		{
			string result = null;
			bool flag = !StringUtil.UC(context.TU(""), false);
			if (!flag)
			{
				result = context.TU("connectionid");
			}
			return result;
		}

		/// <summary>
		/// Writes only when both logfile and verbosity are set and the StringUtil.F reading of
		/// verbosity, with 1 as its second argument, is at least level, so level 8 messages need a
		/// verbosity of 8 or more.
		/// </summary>
		protected internal void Log(int level, string message)
		{
			bool flag = StringUtil.UV(Context.TU("logfile")) || StringUtil.UV(Context.TU("verbosity")) || StringUtil.F(Context.TU("verbosity"), 1) < level;
			if (!flag)
			{
				LogManager.H(Context.TU("logfile")).B(StringUtil.F(Context.TU("verbosity"), 1), message);
			}
		}

		/// <summary>
		/// Read by the ODataVersion field initializer of every new instance; a change affects only
		/// instances created afterwards.
		/// </summary>
		public static int DefaultVersion = -1;
	}
}
