/*
 * Builds and issues an OData query for a table, then turns the returned rows into output through a
 * per-row callback. ExecuteQuery configures PagingOptions from connection settings and decides how
 * the request is addressed. It fills in the top, skip, select, orderby, filter and count values,
 * and passes itself as IQueryCallback to context.IS with a SearchEntityCommand. HandleNextPage
 * then relies on the state ExecuteQuery left in the private fields to find the next-page link and
 * write each row. Subclasses may preset the addressing fields and paging switches before
 * ExecuteQuery runs.
 */
using System;

namespace ODataClient { 
    internal class QueryEntitiesBase : ODataPayloadWriter, IOperation, IQueryCallback {
        /// <summary>
        /// Created on first use in ExecuteQuery when null, so a subclass may supply its own builder
        /// beforehand.
        /// </summary>
        protected internal QueryOptionsBuilder PagingOptions = null;
        protected internal string RequestUrl = "";
        protected internal string UrlType = "";
        protected internal string TableHref = "";
        protected internal string EntitySetName = "";
        protected internal string ParentType = "";
        /// <summary>
        /// HasOrderBy gates the orderby value and SupportsPaging gates use of the query's row
        /// limit; MaxTop, when positive, caps top.
        /// </summary>
        protected internal bool HasOrderBy = true;
        protected internal bool SupportsPaging = true;
        protected internal int MaxTop = 0;
        protected internal bool UseServerPaging = false;

        /// <summary>
        /// Either preset here or turned on by the UseClientSidePaging setting; ExecuteQuery never
        /// sets it back to false.
        /// </summary>
        protected internal bool UseClientPaging = false;

        /// <summary>
        /// State shared with HandleNextPage: rowCount counts the rows seen, maxResults is the limit
        /// passed on (0 for none), and isFirstRow stays true until the first row is written.
        /// </summary>
        private int rowCount;
        private int maxResults;
        private bool isFirstRow = true;
        /// <summary>
        /// nextPageUrl is fixed by the first row that supplies one; offsetQuery holds the
        /// client-side offset token for the following page.
        /// </summary>
        private string nextPageUrl = "";
        private string navigationName = "";
        private string offsetQuery = "";
        private KeyedTypeMap<string, string> propertyMap = new KeyedTypeMap<string, string>();
        private EntryCollection<string> countColumns = new EntryCollection<string>();
        private KeyedTypeMap<string, string> reflectedValues = new KeyedTypeMap<string, string>();
        public void Execute(OperationContext context) {
            Initialize(context);
            ExecuteQuery(context);
        }

        public void ExecuteQuery(OperationContext context) 
        {
            if (this.PagingOptions == null) { this.PagingOptions = new QueryOptionsBuilder(); }
            this.PagingOptions.SetLowerCaseNames(Connection.Q("UseGMT", false));
            this.PagingOptions.SetEscapeStrings(Connection.Q("ConvertToGMT", false));
            this.PagingOptions.SetDateFormat(GetDateFormat());
            this.PagingOptions.SetDateTimeFormat(GetDateTimeFormat());
            this.PagingOptions.SetDateTimeOffsetFormat(GetDateTimeOffsetFormat());

            bool useKind = false;
            SqlParser query = (SqlParser)context.To("query");
            EntityRecord tableInfo = ConnectionHelper.C(context, ((EntityType)query.JJ()).j(), true);
            
            if (StringUtil.UV(this.EntitySetName))
            {
                Payload.Yv("entityset", tableInfo.D());
            }
            else
            {
                Payload.Yv("entityset", this.EntitySetName);
            }
            ColumnInfo[] tableColumns = ConnectionHelper.c(context, ((EntityType)query.JJ()).j());

            // Navigation tables, of kind navigation_set or navigation_single, are addressed
            // through their parent, so id URLs are turned off for them.
            if (StringUtil.UK(tableInfo.i("other:TableKind"), "navigation_set") || StringUtil.UK(tableInfo.i("other:TableKind"), "navigation_single"))
            {
                useKind = true;
                UseIdUrl = false;
            }
            Payload.Yv("useidurl", UseIdUrl.ToString());

            this.rowCount = 0;
            // The query's limit is kept only when paging is supported, the whole filter can be
            // sent and the limit is not negative; a limit of 50 gives maxResults 50, otherwise it
            // is 0.
            maxResults = SupportsPaging && this.PagingOptions.IsFilterSupported() && query.JJ().H() > -1 ? query.JJ().H() : 0;
            int pageSize = -1;
            int skip = -1;
            if (!UseClientPaging) { UseClientPaging = Connection.Q("UseClientSidePaging", false); }
            // Client paging starts at skip 0, with the PageSize setting as the page size and
            // defaultPageSize, 1000, passed alongside it.
            if (UseClientPaging) 
            {
                pageSize = Connection.L("PageSize", defaultPageSize);
                skip = 0;
            }

            if (!useKind) 
            {
                // For plain tables, parentType is EntitySet when TableKind is EntitySet or passes
                // the UV test, otherwise Singleton.
                Payload.Yv("parentType", (StringUtil.UV(tableInfo.i("other:TableKind")) || "EntitySet".Equals(tableInfo.i("other:TableKind"))) ? "EntitySet" : "Singleton");
            }

            bool isEntityQuery = false;
            bool isExpandedQuery = false;

            Payload.Yv("urltype", "search");

            // urltype starts as search and may be replaced by each addressing mode below; later
            // checks read it to decide whether the table href becomes the URL.
            if (!StringUtil.UV(context.TU("id")) && UseIdUrl)
            {
                Payload.Yv("url", context.TU("id"));
                Payload.Yv("urltype", "id");
                isEntityQuery = true;
            } 
            else if (useKind) 
            {
                this.PagingOptions.SetFlattenPaths(true);
                this.PagingOptions.SetResourceKind(tableInfo.i("other:TableKind"));
                Payload.Yv("navigationType", "navigation_set".Equals(tableInfo.i("other:TableKind")) ? "Collection" : "Entity");
                Payload.Yv("parentType", StringUtil.UC(tableInfo.i("other:ParentIsSingle"), false) ? "Singleton" : "EntitySet");
                // For navigation tables, parent expansion is tried first; only if it fails are the
                // parent path and the parent id columns written instead.
                isEntityQuery = isExpandedQuery = TryExpandParent(context, Payload, tableInfo, tableColumns);
                if (!(isExpandedQuery)) {
                    string th3 = tableInfo.i("other:TableHref");
                    this.PagingOptions.SetBasePath(StringSlicer.F(th3, (th3.LastIndexOf('/') + 1)));
                    AddParentIds(tableColumns, Payload);
                }
            }

            if (!StringUtil.UV(context.TU("inlinedata")))
            {
                Payload.Yv("data", context.TU("inlinedata"));
            }

            // A directurl in the context overrides the URL, with its own urltype if one is given,
            // and prevents the query options below from being built.
            if (!StringUtil.UV(context.TU("directurl"))) {
                Payload.Yv("directurl", context.TU("directurl"));
                Payload.Yv("url", context.TU("directurl"));
                Payload.Yv("urltype", "direct");
                if (!StringUtil.UV(context.TU("urltype"))) {
                    Payload.Yv("urltype", context.TU("urltype"));
                }
                isEntityQuery = true;
            }

            // rows@next resumes a paged read. When it contains '|', rowCount and nextUrl are
            // rederived from the text on each side of the first '|'. A value holding cdataoffset=
            // sets skip for client paging; anything else is used as a direct URL.
            if (!StringUtil.UV(context.TU("rows@next"))) {
                string nextUrl = context.TU("rows@next");
                this.rowCount = 0;
                if (maxResults > 0) { SkipHeaders = true; }

                if (nextUrl.IndexOf("|") > -1) {
                    this.rowCount = StringUtil.Uw(StringSlicer.A(nextUrl, 0, nextUrl.IndexOf("|")));
                    nextUrl = StringSlicer.F(nextUrl, (nextUrl.IndexOf("|") + 1));
                }

                if (nextUrl.IndexOf("cdataoffset=") > -1) 
                {
                    skip = StringUtil.F(StringSlicer.F(nextUrl, ("cdataoffset=").Length), 0);
                    // A short previous page means there are no more rows. With page size 1000, a
                    // rowCount of 750 returns here without a request, while 1000 or 2000 goes on.
                    // Navigation tables and a rowCount of 0 or less always go on.
                    if (!(useKind || this.rowCount <= 0 || ((this.rowCount % pageSize) == 0))) {
                        return;
                    }
                }
                else
                {
                    Payload.Yv("url", nextUrl);
                    Payload.Yv("directurl", nextUrl);
                    Payload.Yv("urltype", "direct");
                    isEntityQuery = true;
                }
            }

            // The offset token names where the next page starts; with skip 0 and page size 1000 it
            // is cdataoffset=1000.
            offsetQuery = "cdataoffset=" + (skip + pageSize);

            EntryCollection<ColumnInfo> select_cols = new EntryCollection<ColumnInfo>();
            // Without id URLs, useidurl is forced to false, and the key columns gathered here
            // later fill out the select list; keys OrderId and LineNo give keynames
            // 'OrderId,LineNo'.
            if (!UseIdUrl) 
            {
                InfoBuilder keynames = new InfoBuilder();
                InfoBuilder keytypes = new InfoBuilder();
                foreach (ColumnInfo v in tableColumns) 
                {
                    string name = ODataPayloadWriter.GetColumnName(v);
                    // Key columns other than EvdeFen.Id go into keynames and keytypes as comma
                    // lists at the same positions. They are also kept for the select list.
                    if (v.ls() && !name.Equals("EvdeFen.Id")) 
                    {
                        if (keynames.j() > 0) 
                        { 
                            keynames.rp(","); 
                            keytypes.rp(",");
                        }
                        keynames.rp(name);
                        keytypes.rp(ODataPayloadWriter.GetEdmTypeAlias(v.R()));
                        select_cols.Add(v);
                    }
                }
                Payload.Yv("useidurl", "false");
                Payload.Yv("keynames", keynames.ToString());
                Payload.Yv("keytypes", keytypes.ToString());
            }

            this.PagingOptions.SetAnyKeyword(Connection.hb("CollectioFilterMode"));
            this.PagingOptions.SetEdmModel(ConnectionHelper.O(context, ((EntityType)query.JJ()).j()));
            this.PagingOptions.SetExcludedProperties(StringUtil.UI(Payload.rY("PseudoColumns"), ','));
            this.PagingOptions.SetOdataVersion("" + GetODataVersionNumber());
            // Analyze runs after all settings are applied; IsFilterSupported, checked next, and
            // the getters below are read only after it.
            this.PagingOptions.Analyze(query.JJ());
            // The limit is left to the caller when part of the WHERE must be checked locally.
            if (!this.PagingOptions.IsFilterSupported()) { maxResults = 0; }

            WriteElementMap(Payload, tableColumns, useKind);

            if (StringUtil.UV(Payload.rY("directurl")))
            {
                string fields = this.PagingOptions.GetExpandClause();
                if (maxResults > 0) {
                    // top is the limit capped by a positive MaxTop: a limit of 50 with MaxTop 20
                    // gives 20, and with MaxTop 0 gives 50. Client paging then replaces it with
                    // the page size.
                    Payload.Yv("top", "" + ((maxResults > this.MaxTop && this.MaxTop > 0) ? this.MaxTop : maxResults));
                    SkipHeaders = true;
                }
                if (pageSize > -1) {
                    Payload.Yv("top", "" + pageSize);
                }

                // skip comes from client paging when it is active, otherwise from the query's
                // offset, or is empty when that offset is not above -1.
                if (skip > -1) {
                    Payload.Yv("skip", "" + skip);
                }
                else
                {
                    Payload.Yv("skip", "" + (query.JJ().O() > -1 ? query.JJ().O().ToString() : ""));
                }

                // When an explicit field list without '*' is present, missing key columns are
                // appended: always for plain tables, only direct properties for unexpanded
                // navigation, and only non-direct ones for expanded navigation.
                if (!StringUtil.UV(fields) && fields.IndexOf('*') == -1) 
                {
                    using (ColumnEnumerator<ColumnInfo> selected = select_cols.Q())
                    {
                        while (selected.MoveNext())
                        {
                            ColumnInfo col = selected.Current;
                            string colName = ODataPayloadWriter.GetColumnName(col);
                            if (fields.IndexOf(colName) == -1 && (!useKind || (!isExpandedQuery && ODataPayloadWriter.IsDirectProperty(col)) || (isExpandedQuery && !ODataPayloadWriter.IsDirectProperty(col)))) 
                            {
                                fields = fields + "," + colName;
                            }
                        }
                    }
                }

                // IncludeSelect and HasOrderBy can blank these two values; count and filter are
                // always written on this path.
                Payload.Yv("select", IncludeSelect ? fields : "");
                Payload.Yv("orderby", HasOrderBy ? this.PagingOptions.GetOrderBy() : "");
                Payload.Yv("count", this.PagingOptions.GetInlineCountOption());
                Payload.Yv("filter", this.PagingOptions.GetFilter());
            }
            if (!StringUtil.UV(context.TU("QueryOptions")))
            {
                Payload.Yv("customqueryoptions", context.TU("QueryOptions"));
            }

            // The preset TableHref, RequestUrl and UrlType are used only for a non-entity query
            // whose TableHref passes the UV check; otherwise the address comes from the table
            // metadata.
            if (!(isEntityQuery || StringUtil.UV(TableHref))) 
            {
                Payload.Yv("tablehref", TableHref);
                Payload.Yv("url", RequestUrl);
                Payload.Yv("urltype", UrlType);
            }
            else 
            {
                string tableHref = tableInfo.i("other:TableHref");
                if (useKind)
                {
                    if (StringUtil.UK(tableInfo.i("other:TableKind"), "navigation_set")) {
                        Payload.Yv("kind", "EntitySet");
                    }
                    else
                    {
                        Payload.Yv("kind", "Singleton");
                    }

                    // For an unexpanded navigation read, the part of the table href after its last
                    // '/' is pushed as navigationName, which HandleNextPage also uses; the href is
                    // then cut back to before that '/'.
                    if (!isExpandedQuery)
                    {
                        Payload.Yv("expand", this.PagingOptions.GetResourcePath());
                        navigationName = StringSlicer.F(tableHref, (tableHref.LastIndexOf('/') + 1));
                        Payload.Yv("pushonnavigation", navigationName);
                    }
                    else
                    {
                        Payload.Yv("parentType", ("navigation_set".Equals(tableInfo.i("other:TableKind")) ? "EntitySet" : "Singleton"));
                    }
                    tableHref = StringSlicer.A(tableHref, 0, tableHref.LastIndexOf('/'));
                }
                else
                {
                    Payload.Yv("kind", tableInfo.i("other:TableKind"));
                }

                // If no href is found, the context's tablehref and then ServiceUrl plus the table
                // name are tried in turn.
                if (StringUtil.UV(tableHref)) 
                { 
                    tableHref = context.TU("tablehref");
                    if (StringUtil.UV(tableHref)) 
                    {
                        tableHref = ServiceUrl + ((EntityType)query.JJ()).j();
                    }
                }
                // An expanded read keeps the parent URL set by TryExpandParent; otherwise a
                // urltype still at search switches to entityhref on the table href.
                if (!isExpandedQuery) {
                    if (Payload.rY("urltype").Equals("search"))
                    {
                        Payload.Yv("url", tableHref);
                        Payload.Yv("urltype", "entityhref");
                        Payload.Yv("tablename", ((EntityType)query.JJ()).j());
                    }
                    Payload.Yv("tablehref", tableHref);
                }
            }
            if (!StringUtil.UV(ParentType)) {
                Payload.Yv("parenttype", ParentType);
            }

            WriteODataVersion(Payload);
            WriteContentType(Payload, tableInfo);
            // These lookups are stored in fields for HandleNextPage, so they are done before
            // context.IS is called.
            reflectedValues = GetReflectedValues(tableColumns, "other:reflectvalue", context);

            countColumns = ConnectionHelper.F("count", query.t());

            propertyMap = GetPropertyNameMap(tableColumns, useKind);

            Payload.Yv("useidurl", UseIdUrl.ToString());
            context.IS(new SearchEntityCommand(), Payload, this);
        }

        /// <summary>
        /// Writes elementmap entries for navigation key columns that have both an internal name and
        /// a parent entity set, at indexes continuing from payload.rg. Collection columns are
        /// listed as a comma list by internal name, or by column name when the internal name passes
        /// UV. Key columns of navigation tables never count as collections.
        /// </summary>
        private static void WriteElementMap(ParameterSet payload, ColumnInfo[] columns, bool useKind) {
            InfoBuilder collections = new InfoBuilder();
            int index = payload.rg("elementmap:path");
            foreach (ColumnInfo r in columns) 
            {
                if (useKind && r.ls()) 
                {
                    if (!(StringUtil.UV(r.k("other:internalcolumnname")) || StringUtil.UV(r.k("other:parententityset")))) 
                    {
                        payload.Ie("elementmap:path", r.k("other:internalcolumnname"), index);
                        payload.Ie("elementmap:name", r.D(), index);
                        index++;
                    }
                    continue;
                }

                if (StringUtil.UC(r.k("other:iscollection"), false)) 
                {
                    String colName = r.D();
                    if (!StringUtil.UV(r.k("other:internalcolumnname"))) {
                        colName = r.k("other:internalcolumnname");
                    }
                    collections.rp((collections.j() > 0 ? "," : "") + colName);
                }
            }
            payload.Yv("collections", collections.ToString());
        }

        /// <summary>
        /// Tries to address a navigation table through its parent: the last segment of TableHref
        /// names the entity set, and the segment before it the parent set. Every column with a
        /// parent entity set needs a value in the context. A missing value throws when
        /// SupportsExpand is off, and otherwise makes the method return false.
        /// </summary>
        private bool TryExpandParent(OperationContext context, ParameterSet payload, EntityRecord tableInfo, ColumnInfo[] columns) {
            KeyedTypeMap<string, ColumnDescriptor> parentColumns = new KeyedTypeMap<string, ColumnDescriptor>();

            string href = tableInfo.i("other:TableHref");
            string entitySet = StringSlicer.F(href, (href.LastIndexOf('/') + 1));
            string parentSet = StringSlicer.A(href, 0, href.LastIndexOf('/'));
            parentSet = StringSlicer.F(parentSet, (parentSet.LastIndexOf('/') + 1));

            bool supportsExpand = Connection.Q("SupportsExpand", true);

            bool canExpand = true;
            foreach (ColumnInfo ai in columns) 
            {
                if (!StringUtil.UV(ai.k("other:parententityset")))
                {
                    ColumnDescriptor column = new ColumnDescriptor(ai);
                    column.IsHidden = true;
                    parentColumns.u(column.Name, column);
                    if (StringUtil.UV(context.TU(column.Name))) {
                        if (!supportsExpand) {
                            throw ResourceStrings.CreateError("ODataQuery", "A value for {0} must be specified in the query.", new object[] { column.Name });
                        }
                        canExpand = false;
                        break;
                    }
                }
            }
            
            if (canExpand) 
            {
                // UseIdUrl is off only during BuildKeyPredicate, so the parent key is built as a
                // predicate; it is restored right after.
                bool useIdUrl = UseIdUrl;
                UseIdUrl = false;

                string url = BuildKeyPredicate(parentColumns, ConnectionHelper.C(context, parentSet, false), GetODataVersionNumber(), false, context.rl(), "");
                UseIdUrl = useIdUrl;
                Payload.Yv("url", url);
                Payload.Yv("tablehref", url);
                Payload.Yv("entityset", entitySet);
                Payload.Yv("urltype", "search");
                return true;
            }

            return false;
        }
        public string GetDescription() 
        {
            InfoBuilder info = new InfoBuilder();info.rp("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            info.rp("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.rp("<output name='id'             desc='Id of the returned entity.' />");
            info.rp("<output name='*'              desc='Entities may be returned with many values.' />");info.rp("</rsb:info>");
            string text = info.ToString();
            return text;
        }
        private static int defaultPageSize = 1000;

        /// <summary>
        /// Each direct-property column is sent as parentid: plus its internal name, with the column
        /// name as the value.
        /// </summary>
        private static void AddParentIds(ColumnInfo[] columns, ParameterSet payload) 
        {
            foreach (ColumnInfo e in columns) 
            {
                if (ODataPayloadWriter.IsDirectProperty(e)) 
                {
                    payload.Yv("parentid:" + e.k("other:internalcolumnname"), e.D());
                }
            }
        }

        /// <summary>
        /// Collects context values for columns whose given attribute passes both the UV and UC
        /// checks, keyed by column name; columns without a context value are left out.
        /// </summary>
        private static KeyedTypeMap<string, string> GetReflectedValues(ColumnInfo[] columns, string attribute, OperationContext context) 
        {
	        KeyedTypeMap<string, string> values = new KeyedTypeMap<string, string>();
	        foreach (ColumnInfo l in columns) 
            {
                if (!StringUtil.UV(l.k(attribute)) && StringUtil.UC(l.k(attribute), false) && context.TU(l.D()) != null) 
                {
                    values.u(l.D(), context.TU(l.D()));
                }
            }
            return values;
        }

        /// <summary>
        /// Counts each row it receives, looks for a next-page link until one is found, and writes
        /// the row using the state ExecuteQuery prepared.
        /// </summary>
        public void HandleNextPage(ParameterSet row) 
        {
            this.rowCount++;
            string nextPage = nextPageUrl;
            if (StringUtil.UV(nextPageUrl) && row.Ja()) 
            {
                ObjectList values = (ObjectList)(object)row.Jv();
                // Server paging builds the link from the row's header query; otherwise the
                // meta:nextpage entry of JI() is cast to int and passed to values.E.
                if (UseServerPaging)
                {
                    nextPageUrl = ODataPayloadWriter.BuildHeaderQuery(row, Payload);
                }
                else if (row.Ja())
                {
                    if (row.JI().ContainsKey("meta:nextpage"))
                    {
                        nextPageUrl = (string)values.E((int)((NameValueList)(object)row.JI()).rp("meta:nextpage"));
                    }
                }
                // Relative links are joined to ServiceUrl with exactly one '/': base 'svc' and
                // 'Orders?$skip=5' give 'svc/Orders?$skip=5'.
                if (!(StringUtil.UV(nextPageUrl) || nextPageUrl.StartsWith("http")))
                {
                    nextPageUrl = (ServiceUrl.EndsWith("/") ? ServiceUrl : ServiceUrl + "/") + nextPageUrl;
                }
                nextPage = nextPageUrl;
            }

            // With no link and client paging on, the offset token stands in as the next page.
            if (StringUtil.UV(nextPage) && UseClientPaging) 
            {
                nextPage = offsetQuery;
            }
            WriteEntryProperties(row, isFirstRow, propertyMap, navigationName, countColumns, nextPage, this.rowCount, UseClientPaging, offsetQuery, maxResults, reflectedValues);
            isFirstRow = false;
        }

    }
}
