/*
 * Builds the request parameters for writing OData entities and turns the service's responses into
 * tabular output rows. Initialize must run first. It stores the context, creates the shared
 * Payload parameter set, copies the inputs into it and reads connection settings such as date
 * formats, Url, and the ID-URL and ETag flags, which most later methods rely on. WriteSingleton is
 * the main write path. It fills Payload with a property triple per supplied input or a rendered
 * link block per navigation column, resolves the entity URL and id, executes the operation,
 * recovers key values from the returned id and passes each result row to WriteEntryProperties.
 * Navigation values go through WriteLinks, which emits reference links, or loads the target set's
 * columns, merges row values and renders nested Atom XML or JSON entries.
 */
using System;
using System.Globalization;
using System.Data;

namespace ODataClient
{
    /// <summary>
    /// Context, Payload and Connection stay null until Initialize runs, so almost every instance
    /// method other than the date-format getters depends on Initialize having been called first.
    /// </summary>
    internal class ODataPayloadWriter
    {
        /// <summary>
        /// Order matters here: Payload must exist before the date-format setters run, because each
        /// setter also writes into Payload, and Connection must be assigned before any connection
        /// property is read.
        /// </summary>
        protected internal void Initialize(OperationContext context)
        {
            Context = context;
            Payload = context.CreateParameters();
            StringUtil.CopyParameters(context.GetInputs(), Payload, false);
            StringUtil.SetErrorPaths(Payload, ErrorPaths.MessagePaths, ErrorPaths.CodePaths);
            // The cast throws InvalidCastException if the "connection" item has another type; a
            // null item gives a null Connection, and the GetProperty call on the next lines then
            // throws NullReferenceException.
            Connection = (ConnectionCore)context.GetItem("connection");
            ConnectionSettingsMapper.MapConnectionParameters(context, Payload, Connection);
            // A connection format overrides the field default only when non-empty; for example, an
            // empty DateFormat leaves dateFormat at yyyy-MM-dd.
            bool isEmpty = StringUtil.IsNullOrEmpty(Connection.GetProperty("DateTimeFormat"));
            if (!isEmpty)
            {
                this.SetDateTimeFormat(Connection.GetProperty("DateTimeFormat"));
            }
            isEmpty = StringUtil.IsNullOrEmpty(Connection.GetProperty("DateFormat"));
            if (!isEmpty)
            {
                SetDateFormat(Connection.GetProperty("DateFormat"));
            }
            isEmpty = StringUtil.IsNullOrEmpty(Connection.GetProperty("DateTimeOffsetFormat"));
            if (!isEmpty)
            {
                this.SetDateTimeOffsetFormat(Connection.GetProperty("DateTimeOffsetFormat"));
            }
            // These three entries are written unconditionally so Payload carries the formats even
            // when no connection override called a setter above; where a setter did run, the same
            // value is written again.
            Payload.Set("datetimeoffsetformat", dateTimeOffsetFormat);
            Payload.Set("datetimeformat", dateTimeFormat);
            Payload.Set("dateformat", dateFormat);
            isEmpty = !StringUtil.IsNullOrEmpty(ServiceUrl);
            if (!isEmpty)
            {
                ServiceUrl = Connection.GetProperty("Url");
                isEmpty = ServiceUrl == null || ServiceUrl.LastIndexOf("/") == ServiceUrl.Length - 1;
                if (!isEmpty)
                {
                    ServiceUrl += "/";
                }
            }
            // The current field values, true by default, are passed as the second argument of
            // GetBool for these two settings.
            UseIdUrl = Connection.GetBool("useidurl", UseIdUrl);
            UseETags = Connection.GetBool("useetags", UseETags);
            // The connection setting is inverted: ExcludeSelect true makes IncludeSelect false,
            // and an absent setting reads as false, so IncludeSelect stays true.
            IncludeSelect = !Connection.GetBool("ExcludeSelect", false);
        }
        /// <summary>
        /// Return the formats currently in use: the field defaults unless Initialize or one of the
        /// setters replaced them.
        /// </summary>
        public string GetDateTimeFormat()
        {
            string format = dateTimeFormat;
            return format;
        }
        public string GetDateFormat()
        {
            string format = dateFormat;
            return format;
        }
        public string GetDateTimeOffsetFormat()
        {
            string format = dateTimeOffsetFormat;
            return format;
        }
        /// <summary>
        /// Keeps the field and Payload's matching entry in step, so later formatting and the
        /// outgoing payload agree; it must run after Initialize, since Payload is null before then.
        /// </summary>
        public void SetDateTimeOffsetFormat(string format)
        {
            dateTimeOffsetFormat = format;
            Payload.Set("datetimeoffsetformat", format);
        }
        public void SetDateTimeFormat(string format)
        {
            dateTimeFormat = format;
            Payload.Set("datetimeformat", format);
        }
        public void SetDateFormat(string format)
        {
            dateFormat = format;
            Payload.Set("dateformat", format);
        }
        /// <summary>
        /// Appends value to a comma-separated list unless seen already holds it; a null seen turns
        /// off the duplicate check, so every value is appended. Example: with an empty builder and
        /// seen, "a" gives "a", then "b" gives "a,b", and a second "a" is skipped.
        /// </summary>
        public static void AppendUniqueValue(string value, InfoBuilder builder, EntryCollection<string> seen)
        {
            bool skip = seen != null && seen.Contains(value);
            if (!skip)
            {
                skip = seen == null;
                if (!skip)
                {
                    seen.Add(value);
                }
                // The comma is written before every value except the first, judged by whether
                // builder already holds text.
                skip = builder.Length() <= 0;
                if (!skip)
                {
                    builder.Append(",");
                }
                builder.Append(value);
            }
        }
        /// <summary>
        /// An explicitly set OdataVersion wins, then the version detected earlier on the
        /// connection; when both are empty, "odataversion" is left unset in parameters.
        /// </summary>
        protected internal void WriteODataVersion(ParameterSet parameters)
        {
            bool isEmpty = StringUtil.IsNullOrEmpty(OdataVersion);
            if (!isEmpty)
            {
                parameters.Set("odataversion", OdataVersion);
            }
            else
            {
                isEmpty = StringUtil.IsNullOrEmpty(Connection.GetProperty("_DetectedODataVersion"));
                if (!isEmpty)
                {
                    parameters.Set("odataversion", Connection.GetProperty("_DetectedODataVersion"));
                }
            }
        }
        /// <summary>
        /// An explicit ContentType wins, then the table's own "other:ContentType"; when both are
        /// empty, "format" is left unset.
        /// </summary>
        protected internal void WriteContentType(ParameterSet parameters, EntityRecord table)
        {
            bool isEmpty = StringUtil.IsNullOrEmpty(ContentType);
            if (!isEmpty)
            {
                parameters.Set("format", ContentType);
            }
            else
            {
                isEmpty = StringUtil.IsNullOrEmpty(table.GetProperty("other:ContentType"));
                if (!isEmpty)
                {
                    parameters.Set("format", table.GetProperty("other:ContentType"));
                }
            }
        }
        /// <summary>
        /// Resolves the version string in fixed precedence: the OdataVersion field; then the
        /// connection's ODataVersion unless it is empty or AUTO; then _DetectedODataVersion; then
        /// metadata read from HTTPTestFile, else from Url; finally "3.0". For example, ODataVersion
        /// "auto" with a detected "4.0" yields "4.0".
        /// </summary>
        protected internal string GetODataVersion()
        {
            string version = "3.0";
            ActionDefinition definition;
            string result;
            bool isEmpty = StringUtil.IsNullOrEmpty(OdataVersion);
            if (!isEmpty)
            {
                version = OdataVersion;
            }
            else
            {
                // ToUpper makes the AUTO check case-insensitive, so "auto" and "Auto" also fall
                // through to detection.
                isEmpty = StringUtil.IsNullOrEmpty(Connection.GetProperty("ODataVersion")) || Connection.GetProperty("ODataVersion").ToUpper().Equals("AUTO");
                if (!isEmpty)
                {
                    version = Connection.GetProperty("ODataVersion");
                }
                else
                {
                    isEmpty = StringUtil.IsNullOrEmpty(Connection.GetProperty("_DetectedODataVersion"));
                    if (!isEmpty)
                    {
                        version = Connection.GetProperty("_DetectedODataVersion");
                    }
                    else
                    {
                        // HTTPTestFile takes precedence over Url: when it is set, Url is never
                        // consulted, even if reading the file returns null and the "3.0" default
                        // survives.
                        isEmpty = StringUtil.IsNullOrEmpty(Connection.GetProperty("HTTPTestFile"));
                        if (!isEmpty)
                        {
                            definition = EdmxMetadataReader.SetFormat(Connection.GetProperty("HTTPTestFile"));
                            isEmpty = definition == null;
                            if (!isEmpty)
                            {
                                // The definition's Priority is concatenated with an empty string
                                // to become the version text.
                                version = definition.Priority + "";
                            }
                        }
                        else
                        {
                            isEmpty = StringUtil.IsNullOrEmpty(Connection.GetProperty("Url"));
                            if (!isEmpty)
                            {
                                definition = EdmxMetadataReader.SetFormat(Connection.GetProperty("Url"));
                                isEmpty = definition == null;
                                if (!isEmpty)
                                {
                                    version = definition.Priority + "";
                                }
                            }
                        }
                    }
                }
            }
            result = version;
            return result;
        }
        /// <summary>
        /// Wraps one column in a map so that BuildKeyPredicate's column branch formats keyValue as
        /// that column's key. The result has the form href(name=formatted value). It is empty when
        /// the column's IsHidden flag is false or keyValue is empty.
        /// </summary>
        protected internal string BuildEntityId(ColumnDescriptor column, string entitySet, double version, string keyValue)
        {
            KeyedTypeMap<string, ColumnDescriptor> columns = new KeyedTypeMap<string, ColumnDescriptor>();
            columns.Put(column.Name, column);
            string id = this.ResolveIdUrl(columns, entitySet, version, false, null, keyValue);
            return id;
        }
        /// <summary>
        /// Fetches the table record for entitySet so that BuildKeyPredicate can read its
        /// "other:TableHref" as the predicate prefix.
        /// </summary>
        protected internal string ResolveIdUrl(KeyedTypeMap<string, ColumnDescriptor> columns, string entitySet, double version, bool fromResult, ParameterSet values, string keyValue)
        {
            EntityRecord table = ConnectionHelper.GetTable(Context, entitySet, true);
            string id = BuildKeyPredicate(columns, table, version, fromResult, values, keyValue);
            return id;
        }
        /// <summary>
        /// Picks one of three sources in order. With UseIdUrl, a caller-built row (fromResult
        /// false) and non-null values, the row's "id" is used verbatim. Otherwise, given columns,
        /// the hidden columns among them are formatted as keys. Otherwise, given values, the
        /// table's key columns are read from the row. With columns and values both null, the result
        /// is an empty string.
        /// </summary>
        protected internal string BuildKeyPredicate(KeyedTypeMap<string, ColumnDescriptor> columns, EntityRecord table, double version, bool fromResult, ParameterSet values, string keyValue)
        {
            InfoBuilder builder = new InfoBuilder();
            string tableHref = table.GetProperty("other:TableHref");
            if (UseIdUrl && !fromResult && values != null)
            {
                builder.Append(values.Get("id"));
            }
            else if (columns != null)
            {
                FieldEnumerator keys = columns.GetKeys();
                while (keys.MoveNext())
                {
                    ColumnDescriptor column = columns.Get((string)keys.GetCurrent());
                    // IsHidden acts as the key flag here; LoadEntitySet copies ColumnInfo.IsKey
                    // into it.
                    if (column.IsHidden)
                    {
                        string name = column.ColumnName;
                        if (StringUtil.IsNullOrEmpty(name))
                        {
                            name = column.Name;
                        }
                        string dataType = column.DataType;
                        if (StringUtil.IsNullOrEmpty(dataType))
                        {
                            // Without a stored Edm type, the numeric type code kept in Ordinal is
                            // mapped to an Edm type name.
                            dataType = GetEdmTypeName(column.Ordinal);
                        }
                        // The value is looked up in values by ColumnName first, then by Name if
                        // that lookup gave null; without values, the single keyValue is used for
                        // every key column.
                        string value = "";
                        if (values != null)
                        {
                            if (!StringUtil.IsNullOrEmpty(column.ColumnName))
                            {
                                value = values.Get(column.ColumnName);
                            }
                            if (value == null)
                            {
                                value = values.Get(column.Name);
                            }
                        }
                        else
                        {
                            value = keyValue;
                        }
                        // Columns under the "EvdeFen." prefix and empty values never take part in
                        // the predicate.
                        if (!name.StartsWith("EvdeFen.") && !StringUtil.IsNullOrEmpty(value))
                        {
                            value = ODataFormatter.FormatValue(dataType, value, version, "", false, dateFormat, dateTimeFormat, dateTimeOffsetFormat, true);
                            // The first key written opens the predicate with the table href and
                            // later ones are comma-separated, so two keys give something like
                            // Href(A=1,B=2) after formatting.
                            if (builder.Length() == 0)
                            {
                                builder.Append(tableHref + "(");
                            }
                            else
                            {
                                builder.Append(",");
                            }
                            builder.Append(StringUtil.EncodeName(name) + "=" + value);
                        }
                    }
                }
                // The closing parenthesis is added only if a key was written, so no usable key
                // yields "" rather than a dangling "Href(".
                if (builder.Length() > 0)
                {
                    builder.Append(")");
                }
            }
            else if (values != null)
            {
                version = StringUtil.ToDouble(Connection.GetProperty("_DetectedODataVersion"), DefaultVersion);
                ColumnInfo[] tableColumns = ConnectionHelper.GetColumns(Context, table.GetName());
                for (int i = 0; i < tableColumns.Length; i++)
                {
                    ColumnInfo column = tableColumns[i];
                    // Key membership comes from the "other:internalkey" property here, not from
                    // ColumnInfo.IsKey; a missing property counts as false.
                    bool isKey = StringUtil.ParseBool(column.GetProperty("other:internalkey"), false);
                    string name = column.GetProperty("other:internalcolumnname");
                    if (StringUtil.IsNullOrEmpty(name))
                    {
                        name = column.GetName();
                    }
                    string dataType = column.GetProperty("other:internaldatatype");
                    if (StringUtil.IsNullOrEmpty(dataType))
                    {
                        dataType = GetEdmTypeName(column.GetDataType());
                    }
                    string value = values.Get(name);
                    if (fromResult)
                    {
                        value = values.Get(name);
                    }
                    // Only key columns with a non-empty value enter the predicate; non-key columns
                    // present in the row are ignored.
                    if (isKey && !StringUtil.IsNullOrEmpty(value))
                    {
                        value = ODataFormatter.FormatValue(dataType, value, version, "", false, dateFormat, dateTimeFormat, dateTimeOffsetFormat, true);
                        if (builder.Length() == 0)
                        {
                            builder.Append(tableHref + "(");
                        }
                        else
                        {
                            builder.Append(",");
                        }
                        builder.Append(StringUtil.EncodeName(name) + "=" + value);
                    }
                }
                if (builder.Length() > 0)
                {
                    builder.Append(")");
                }
            }
            string result = builder.ToString();
            return result;
        }
        private void ApplyKeyValues(ParameterSet row, OperationContext context, string id, ColumnSet columns)
        {
            if (!StringUtil.IsNullOrEmpty(id) && id.ToLower().StartsWith("http") && id.IndexOf('(') > -1)
            {
                // Takes the text after the first '(' up to but excluding the final character,
                // which is expected to be the closing ')'; for Orders(5) this gives "5".
                string keyText = StringSlicer.Substring(id, id.IndexOf('(') + 1, id.Length - 1);
                string[] keyParts = StringUtil.Split(keyText, true, ',');
                // A single part without '=' is the short form for one key: it is assigned to the
                // first key column that has an internal data type, and the loop stops there.
                if (keyParts.Length == 1 && keyParts[0].IndexOf('=') == -1)
                {
                    for (int i = 0; i < columns.GetCount(); i++)
                    {
                        if (columns.IsKey(i))
                        {
                            string dataType = columns.GetProperty(i, "other:internaldatatype");
                            if (StringUtil.IsNullOrEmpty(dataType))
                            {
                                // Key columns without an internal type are passed over, so a later
                                // key column can still receive the value.
                                continue;
                            }
                            string typeNamespace = this.GetTypeNamespace(dataType, columns.GetColumn(i));
                            string value = ODataFormatter.ParseLiteral(dataType, keyParts[0], this.GetODataVersionNumber(), typeNamespace);
                            context.SetOutput(StringUtil.NormalizeName(columns.GetName(i)), value);
                            break;
                        }
                    }
                }
                else
                {
                    // The named form is handled part by part, each split at its first '='; parts
                    // without '=' are ignored.
                    string[] parts = keyParts;
                    int partIndex = 0;
                    while (partIndex < parts.Length)
                    {
                        string part = parts[partIndex];
                        if (part.IndexOf('=') > -1)
                        {
                            string name = StringSlicer.Substring(part, 0, part.IndexOf('='));
                            string value = StringSlicer.Substring(part, part.IndexOf('=') + 1, part.Length);
                            ColumnInfo column = null;
                            // A name not found directly is matched against internal column names
                            // as a prefix, taking the first column whose internal name starts with
                            // it.
                            if (columns.Contains(name))
                            {
                                column = columns.Find(name);
                            }
                            else
                            {
                                for (int i = 0; i < columns.GetCount(); i++)
                                {
                                    string internalName = columns.GetProperty(i, "other:internalcolumnname");
                                    if (!StringUtil.IsNullOrEmpty(internalName) && internalName.IndexOf(name) == 0)
                                    {
                                        column = columns.GetColumn(i);
                                        break;
                                    }
                                }
                            }
                            // Parts that name no known column, or a column without an internal
                            // type, produce no output.
                            if (column != null && !StringUtil.IsNullOrEmpty(column.GetProperty("other:internaldatatype")))
                            {
                                string dataType = column.GetProperty("other:internaldatatype");
                                string typeNamespace = this.GetTypeNamespace(dataType, column);
                                value = ODataFormatter.ParseLiteral(dataType, value, this.GetODataVersionNumber(), typeNamespace);
                                context.SetOutput(StringUtil.NormalizeName(column.GetName()), value);
                            }
                        }
                        partIndex++;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the prefix before ".Edm." for types such as "My.Ns.Edm.Int32", giving "My.Ns",
        /// but only when the column has "other:values". In every other case it returns "",
        /// including a type that starts with ".Edm.", because IndexOf must be above zero.
        /// </summary>
        private string GetTypeNamespace(string dataType, ColumnInfo column)
        {
            string typeNamespace = "";
            if (dataType.IndexOf(".Edm.") > 0 && !StringUtil.IsNullOrEmpty(column.GetProperty("other:values")))
            {
                typeNamespace = StringSlicer.Substring(dataType, 0, dataType.IndexOf(".Edm."));
            }
            string result = typeNamespace;
            return result;
        }
        /// <summary>
        /// Shorthand for WriteEntryArray with an empty id, so no "id" column is added to the rows.
        /// </summary>
        public void WriteEntries(ParameterSet[] rows)
        {
            this.WriteEntryArray(rows, 0, 0, "");
        }
        /// <summary>
        /// Writes rows as tabular output that share one column index. Column names are taken from
        /// the first row only, and every later row is read by those same names, so names present
        /// only in later rows are not written. Positions are registered only while processing row 0
        /// (see AddColumnValue), so every row adds its values in the same order.
        /// </summary>
        public void WriteEntryArray(ParameterSet[] rows, int offset, int count, string id)
        {
            NameValueList columnIndex = new NameValueList();
            Context.Output().SetTabular(true);
            Context.Output().SetColumnIndex(columnIndex);
            string[] names = null;
            for (int i = 0; i < rows.Length; i++)
            {
                ParameterSet row = rows[i];
                ObjectList values = new ObjectList();
                // Each row gets a fresh value list attached to the output before its values are
                // added; EndRow then closes the row.
                Context.Output().SetRowValues(values);
                if (i == 0)
                {
                    names = row.GetNames("*");
                }
                string[] rowNames = names;
                int nameIndex = 0;
                while (nameIndex < rowNames.Length)
                {
                    string name = rowNames[nameIndex];
                    AddColumnValue(i, columnIndex, values, name, row.GetAt(name, 0));
                    nameIndex++;
                }
                // The "count" and "id" columns are appended after the named columns, so on row 0
                // their positions follow the last regular column.
                if (!StringUtil.IsNullOrEmpty(row.Get("odata:count")))
                {
                    AddColumnValue(i, columnIndex, values, "count", row.Get("odata:count"));
                }
                if (!StringUtil.IsNullOrEmpty(id))
                {
                    AddColumnValue(i, columnIndex, values, "id", id);
                }
                Context.EndRow();
            }
        }
        /// <summary>
        /// Attaches a result row's table to the output and, on the first row, adds alias entries to
        /// its column index so the columns can be read by friendly names. It then writes the extra
        /// outputs and the next-page marker, and ends the row.
        /// </summary>
        protected internal void WriteEntryProperties(ParameterSet result, bool firstRow, KeyedTypeMap<string, string> nameMap, string entityName, EntryCollection<string> countColumns, string nextLink, int rowCount, bool partial, string token, int maxRows, KeyedTypeMap<string, string> extraOutputs)
        {
            if (result.HasTable())
            {
                Context.Output().SetTabular(true);
                Context.Output().SetRowValues(result.GetRowValues());
                Context.Output().SetColumnIndex(result.GetColumnIndex());
            }
            if (firstRow)
            {
                if (result.HasTable())
                {
                    NameValueList columnIndex = (NameValueList)result.GetColumnIndex();
                    string prefix = !StringUtil.IsNullOrEmpty(entityName) ? entityName.ToLower() : "";
                    // For each mapped key, a column stored as "content_properties_" + key or as
                    // the key itself gets an alias under the mapped name, unless that name already
                    // exists. For example, the entry "_@etag" mapped to "etag" adds "etag"
                    // pointing at the "_@etag" position.
                    FieldEnumerator keys = nameMap.GetKeys();
                    while (keys.MoveNext())
                    {
                        string key = (string)keys.GetCurrent();
                        if (columnIndex.ContainsKey("content_properties_" + key) && !columnIndex.ContainsKey(nameMap.Get(key)))
                        {
                            columnIndex.Set(nameMap.Get(key), columnIndex.Get("content_properties_" + key));
                        }
                        else if (columnIndex.ContainsKey(key) && !columnIndex.ContainsKey(nameMap.Get(key)))
                        {
                            columnIndex.Set(nameMap.Get(key), columnIndex.Get(key));
                        }
                    }
                    // Every requested count column becomes an alias of the odata:count position,
                    // so each can be read as the row count.
                    if (columnIndex.ContainsKey("odata:count") && countColumns != null)
                    {
                        ColumnEnumerator<string> countEnumerator = countColumns.Enumerate();
                        // Disposing in finally releases the enumerator even if Set throws, as a
                        // foreach would.
                        try
                        {
                            while (countEnumerator.MoveNext())
                            {
                                string countColumn = countEnumerator.Current;
                                columnIndex.Set(countColumn, columnIndex.Get("odata:count"));
                            }
                        }
                        finally
                        {
                            if (countEnumerator != null)
                            {
                                ((System.IDisposable)countEnumerator).Dispose();
                            }
                        }
                    }
                    // With an entity name, these prefixes are tried in order, and the remainder
                    // after the first match becomes an alias. For example, entity "Orders" maps
                    // "orders_results_Total" to "Total". Since the name is lower-cased, only
                    // column names using the lower-case prefix match.
                    string[] prefixes = new string[6];
                    prefixes[0] = prefix + "_results_";
                    prefixes[1] = prefix + "_";
                    prefixes[2] = "link_inline_feed_entry_content_properties_";
                    prefixes[3] = "link_inline_entry_content_properties_";
                    prefixes[4] = "link_inline_feed_entry_content_properties_";
                    prefixes[5] = "link_inline_entry_content_properties_";
                    string[] entityPrefixes = prefixes;
                    prefixes = new string[3];
                    prefixes[0] = "d_results_";
                    prefixes[1] = "d_";
                    prefixes[2] = "content_properties_";
                    string[] defaultPrefixes = prefixes;
                    string[] allNames = result.GetAllNames();
                    string[] names = allNames;
                    int nameIndex = 0;
                    while (nameIndex < names.Length)
                    {
                        string name = names[nameIndex];
                        if (!StringUtil.IsNullOrEmpty(entityName))
                        {
                            string[] candidates = entityPrefixes;
                            for (int i = 0; i < candidates.Length; i++)
                            {
                                string candidate = candidates[i];
                                if (name.StartsWith(candidate))
                                {
                                    columnIndex.Set(StringSlicer.Substring(name, candidate.Length), columnIndex.Get(name));
                                    break;
                                }
                            }
                        }
                        else if (!UseIdUrl || !name.Equals("content_properties_id"))
                        {
                            string[] candidates = defaultPrefixes;
                            for (int i = 0; i < candidates.Length; i++)
                            {
                                string candidate = candidates[i];
                                if (name.StartsWith(candidate))
                                {
                                    columnIndex.Set(StringSlicer.Substring(name, candidate.Length), columnIndex.Get(name));
                                    break;
                                }
                            }
                        }
                        nameIndex++;
                    }
                }
                // Results without a table get their row count from the odata:count parameter
                // instead of from a column alias.
                if (!result.HasTable())
                {
                    ConnectionHelper.SetRowCount(countColumns, result.Get("odata:count"), Context.Output());
                }
                firstRow = false;
            }
            // Extras and the "rows@next" marker are written only while rowCount is below maxRows,
            // or always when maxRows is zero or negative. The marker has the form count|link, for
            // example "50|" followed by the next-page URL.
            if (rowCount < maxRows || maxRows <= 0)
            {
                FieldEnumerator keys = extraOutputs.GetKeys();
                while (keys.MoveNext())
                {
                    string name = (string)keys.GetCurrent();
                    Context.SetOutput(name, extraOutputs.Get(name));
                }
                if (!StringUtil.IsNullOrEmpty(nextLink))
                {
                    Context.SetOutput("rows@next", rowCount + "|" + nextLink);
                }
            }
            // The row is ended on every call, whether or not it was the first row or the row limit
            // was reached.
            Context.EndRow();
        }
        /// <summary>
        /// Turns response headers into query parameters for the next request. For each response
        /// header whose value matches a requested header name, ignoring case, the requested value
        /// is appended as name=value, joined by '&amp;'. A match with an empty requested value
        /// clears everything built so far and ends only the inner loop, so later response headers
        /// may still add pairs.
        /// </summary>
        protected internal static string BuildHeaderQuery(ParameterSet request, ParameterSet response)
        {
            InfoBuilder query = new InfoBuilder();
            string nameKey = "responseheader:name";
            string valueKey = "responseheader:value";
            string headerNameKey = "odata:header_name";
            string headerValueKey = "odata:header_value";
            string url = "";
            for (int i = 0; i < response.Count(nameKey); i++)
            {
                string headerValue = response.GetAt(valueKey, i);
                for (int j = 0; j < request.Count(headerNameKey); j++)
                {
                    if (StringUtil.EqualsIgnoreCase(headerValue, request.GetAt(headerNameKey, j)))
                    {
                        string value = request.GetAt(headerValueKey, j);
                        if (!StringUtil.IsNullOrEmpty(value))
                        {
                            query.Append(query.Length() > 0 ? "&" : "");
                            query.Append(response.GetAt(nameKey, i));
                            query.Append("=");
                            query.Append(value);
                        }
                        else
                        {
                            query.SetLength(0);
                            break;
                        }
                    }
                }
            }
            if (query.Length() > 0)
            {
                url = request.Get("fullurl");
                if (url.Contains(response.GetAt(nameKey, 0)))
                {
                    url = StringSlicer.Substring(url, 0, url.IndexOf(response.GetAt(nameKey, 0)));
                }
                if (!url.EndsWith("?") && !url.EndsWith("&"))
                {
                    // If the cut URL does not already end in a separator, '&' is added when a
                    // query string exists and '?' otherwise.
                    url += url.Contains("?") ? "&" : "?";
                }
                url += query.ToString();
            }
            string result = url;
            return result;
        }
        /// <summary>
        /// On row 0 the column's position is recorded before the value is appended, so it equals
        /// the current value count. Names starting with "d_results_" or "d_" also get a shortened
        /// alias at the same position; "d_results_Name" at position 2 also registers "Name" as 2.
        /// Later rows only append values.
        /// </summary>
        private static void AddColumnValue(int rowIndex, NameValueList columnIndex, ObjectList values, string name, string value)
        {
            if (rowIndex == 0)
            {
                columnIndex.Set(name, values.GetCount());
                if (name.StartsWith("d_results_"))
                {
                    columnIndex.Set(StringSlicer.Substring(name, 10), values.GetCount());
                }
                else if (name.StartsWith("d_"))
                {
                    columnIndex.Set(StringSlicer.Substring(name, 2), values.GetCount());
                }
            }
            values.Add(value);
        }
        /// <summary>
        /// Thin wrappers over EdmTypeMapper that turn a numeric data type code into its Edm type
        /// name or its data type name.
        /// </summary>
        public static string GetEdmTypeName(int dataType)
        {
            string name = EdmTypeMapper.GetEdmTypeName(dataType);
            return name;
        }
        public static string GetEdmTypeAlias(int dataType)
        {
            string name = EdmTypeMapper.GetDataTypeName(dataType);
            return name;
        }
        /// <summary>
        /// GetEntitiesToWrite removes navigation columns from columns before the entry body is
        /// built, so they appear only in the rendered link text, not as plain properties. Nested
        /// links always use a two-space indent, whatever the entry's indent is.
        /// </summary>
        protected internal string BuildJsonPayload(KeyedTypeMap<string, ColumnDescriptor> columns, double version, string schemaNamespace, string entityName, string entryId, string indent, string linkContext)
        {
            string links = WriteEntityPayloads(GetEntitiesToWrite(columns), "json", "  ", linkContext);
            string payload = ODataFormatter.BuildJsonEntry(entryId, links, indent, schemaNamespace, entityName, columns, version, dateFormat, dateTimeFormat, dateTimeOffsetFormat, ExcludeType);
            return payload;
        }
        /// <summary>
        /// Same flow as the JSON path, but with the exact format string "application/atom+xml",
        /// which WriteLinks compares literally, and without passing ExcludeType.
        /// </summary>
        protected internal string BuildAtomPayload(KeyedTypeMap<string, ColumnDescriptor> columns, double version, string schemaNamespace, string entityName, string entryId, string indent, string linkContext)
        {
            string links = WriteEntityPayloads(GetEntitiesToWrite(columns), "application/atom+xml", "  ", linkContext);
            string payload = ODataFormatter.BuildEntryXml(entryId, links, indent, schemaNamespace, entityName, columns, version, dateFormat, dateTimeFormat, dateTimeOffsetFormat);
            return payload;
        }
        /// <summary>
        /// Mutates columns: each navigation column with a value in SortOrder is moved into the
        /// returned list, and navigation columns without a value stay in the map. SortOrder holds
        /// the row's value for the column here, as set by MergeEntityRows.
        /// </summary>
        protected internal ItemList<ColumnDescriptor> GetEntitiesToWrite(KeyedTypeMap<string, ColumnDescriptor> columns)
        {
            ItemList<ColumnDescriptor> entities = new ItemList<ColumnDescriptor>();
            FieldEnumerator keys = columns.GetKeys();
            while (keys.MoveNext())
            {
                string key = (string)keys.GetCurrent();
                ColumnDescriptor column = columns.Get(key);
                if (column.IsNavigation)
                {
                    if (!StringUtil.IsNullOrEmpty(column.SortOrder))
                    {
                        entities.Add(column);
                        columns.Remove(key);
                    }
                }
            }
            ItemList<ColumnDescriptor> result = entities;
            return result;
        }
        /// <summary>
        /// Renders each navigation column's value as links and joins the blocks: JSON blocks are
        /// separated by a comma and line break, and each XML block ends with a line break.
        /// </summary>
        protected internal string WriteEntityPayloads(ItemList<ColumnDescriptor> navigations, string format, string indent, string linkContext)
        {
            InfoBuilder builder = new InfoBuilder();
            for (int i = 0; i < navigations.GetCount(); i++)
            {
                ColumnDescriptor navigation = navigations.Get(i);
                ParameterSet[] entries = new ParameterSet[1];
                // A value containing "#temp" after its first character, or starting with '<', '['
                // or '{', is treated as inline data. ResourceLoader loads it as rows and then
                // releases it, and any failure is rethrown wrapped in ProviderException.
                if (navigation.SortOrder.ToLower().IndexOf("#temp") > 0 || navigation.SortOrder.IndexOf('<') == 0 || navigation.SortOrder.IndexOf('[') == 0 || navigation.SortOrder.IndexOf('{') == 0)
                {
                    try
                    {
                        entries = ResourceLoader.Load(Connection.GetSession(), navigation.SortOrder, navigation.Name, navigation.ColumnName, true, true);
                        ResourceLoader.Release(Connection.GetSession(), navigation.SortOrder);
                    }
                    catch (System.Exception ex)
                    {
                        throw new ProviderException(ex);
                    }
                }
                else if (UseIdUrl)
                {
                    ParameterSet entry = Context.CreateParameters();
                    entries[0] = entry;
                    if (!(navigation.SortOrder.ToLower().IndexOf("http://") == 0) && !(navigation.SortOrder.ToLower().IndexOf("https://") == 0))
                    {
                        KeyedTypeMap<string, ColumnInfo> navigationKeys = new KeyedTypeMap<string, ColumnInfo>();
                        this.AddPrimaryKey(navigationKeys, navigation.Name, navigation.NavigationEntitySet);
                        ColumnDescriptor keyColumn = new ColumnDescriptor(navigationKeys.Get(navigation.Name));
                        navigation.SortOrder = this.BuildEntityId(keyColumn, navigation.NavigationEntitySet, this.GetODataVersionNumber(), navigation.SortOrder);
                    }
                    entry.Set("id", navigation.SortOrder);
                }
                else
                {
                    // Without ID URLs, odata_bind entries are built instead; BuildBindValue throws
                    // unless AllowBinding is set and both the target set and the value are
                    // non-empty.
                    entries = BuildBindEntries(navigation, navigation.SortOrder, this.GetODataVersionNumber());
                }
                // The navigation property name in ExtraInfo is preferred over the column name as
                // the JSON or Atom property name.
                string propertyName = navigation.ColumnName;
                if (!StringUtil.IsNullOrEmpty(navigation.ExtraInfo))
                {
                    propertyName = navigation.ExtraInfo;
                }
                string links = WriteLinks(navigation.NavigationEntitySet, Context, entries, propertyName, StringUtil.ParseBool(navigation.NavigationIsCollection, false), format, indent, linkContext);
                if (builder.Length() > 0 && format.ToLower().Contains("json"))
                {
                    builder.Append(",\r\n");
                }
                builder.Append(links + (format.ToLower().Contains("xml") ? "\r\n" : ""));
            }
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Both overloads adapt their source, ColumnInfo properties or ColumnDescriptor fields, to
        /// BuildBindValue's arguments.
        /// </summary>
        protected internal ParameterSet[] BuildNavigationEntries(ColumnInfo column, string value, double version)
        {
            ParameterSet[] entries = BuildBindValue(StringUtil.ParseBool(column.GetProperty("other:naviscollection"), false), column.GetProperty("other:navigationentityset"), value, column.GetProperty("other:internaldatatype"), version);
            return entries;
        }
        protected internal ParameterSet[] BuildBindEntries(ColumnDescriptor column, string value, double version)
        {
            ParameterSet[] entries = BuildBindValue(StringUtil.ParseBool(column.NavigationIsCollection, false), column.NavigationEntitySet, value, column.DataType, version);
            return entries;
        }
        /// <summary>
        /// Produces one "odata_bind" entry per target key. A collection value is split on commas,
        /// so "1,2" for set Orders gives "/Orders(1)" and "/Orders(2)" after formatting; a single
        /// value gives one entry. In the collection case the formatted literal also goes through
        /// EncodeValue.
        /// </summary>
        protected internal ParameterSet[] BuildBindValue(bool isCollection, string entitySet, string value, string dataType, double version)
        {
            if (!UseIdUrl && AllowBinding && !StringUtil.IsNullOrEmpty(entitySet) && !StringUtil.IsNullOrEmpty(value))
            {
                ParameterSet[] entries = null;
                if (isCollection)
                {
                    string[] values = StringUtil.Split(value, true, ',');
                    entries = new ParameterSet[values.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        entries[i] = Context.CreateParameters();
                        string literal = ODataFormatter.FormatDate(dataType, values[i], version, "", false);
                        entries[i].Set("odata_bind", "/" + entitySet + "(" + StringUtil.EncodeValue(literal, false) + ")");
                    }
                }
                else
                {
                    entries = new ParameterSet[1];
                    entries[0] = Context.CreateParameters();
                    entries[0].Set("odata_bind", "/" + entitySet + "(" + ODataFormatter.FormatDate(dataType, value, version, "", false) + ")");
                }
                ParameterSet[] result = entries;
                return result;
            }
            // Reached when ID URLs are on, AllowBinding is off, or the target set or the value is
            // empty.
            throw ResourceStrings.CreateError("InsertUpdate", "UseIdUrl must be set to true in order to link to an existing record on insert or update.", new object[0]);
        }
        /// <summary>
        /// Builds descriptors carrying one row's values, copied from the templates that
        /// LoadEntitySet keyed by lower-cased name. Row values that are null, or have no template,
        /// are skipped. Each copy stores the value in SortOrder and is placed into result by one of
        /// the four cases below.
        /// </summary>
        protected internal void MergeEntityRows(KeyedTypeMap<string, ColumnDescriptor> result, ParameterSet row, KeyedTypeMap<string, ColumnDescriptor> columns, string[] names)
        {
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                string value = row.GetAt(name, 0);
                if (value != null)
                {
                    if (!columns.ContainsKey(name.ToLower()))
                    {
                        continue;
                    }
                    ColumnDescriptor template = columns.Get(name.ToLower());
                    ColumnDescriptor copy = new ColumnDescriptor();
                    template.CopyTo(copy);
                    copy.SortOrder = value;
                    string dataType = copy.DataType;
                    string columnName = copy.ColumnName;
                    // Collection properties are stored as they are, keyed by ColumnName.
                    if (copy.IsCollection)
                    {
                        result.Put(copy.ColumnName, copy);
                    }
                    else if (!(dataType.IndexOf("Edm.") == 0) && columnName.IndexOf(".") > 0)
                    {
                        // typeNamespace keeps the trailing dot; for "NS.Edm.String" it is "NS.",
                        // so a column named "NS.Address.City" loses the "NS." first.
                        string typeNamespace = StringSlicer.Substring(dataType, 0, dataType.IndexOf("Edm."));
                        ColumnDescriptor parent = new ColumnDescriptor();
                        if (columnName.StartsWith(typeNamespace))
                        {
                            string localName = StringSlicer.Substring(columnName, typeNamespace.Length);
                            copy.ColumnName = StringSlicer.Substring(localName, localName.IndexOf(".") + 1);
                            parent.ColumnName = StringSlicer.Substring(localName, 0, localName.IndexOf("."));
                        }
                        else
                        {
                            copy.ColumnName = StringSlicer.Substring(columnName, columnName.IndexOf(".") + 1);
                            parent.ColumnName = StringSlicer.Substring(columnName, 0, columnName.IndexOf("."));
                        }
                        if (result.ContainsKey(parent.ColumnName))
                        {
                            parent = result.Get(parent.ColumnName);
                            parent.Children.Put(copy.ColumnName, copy);
                        }
                        else
                        {
                            // A new parent takes the namespace without its trailing dot as its
                            // type, for example "NS".
                            parent.DataType = StringSlicer.Substring(dataType, 0, dataType.IndexOf("Edm.") - 1);
                            parent.Children.Put(copy.ColumnName, copy);
                            result.Put(parent.ColumnName, parent);
                        }
                    }
                    else if (dataType.IndexOf("Edm.") > 0)
                    {
                        copy.ColumnName = columnName;
                        copy.DataType = StringSlicer.Substring(dataType, 0, dataType.IndexOf(".Edm."));
                        result.Put(copy.ColumnName, copy);
                    }
                    else
                    {
                        result.Put(copy.ColumnName, copy);
                    }
                }
            }
        }
        /// <summary>
        /// Turns the entity set's column metadata into descriptors keyed by lower-cased Name. It
        /// records each key column's internal name mapped to its name in keyNames, and the schema
        /// namespace and entity name from the first column in state. Element 0 is read
        /// unconditionally, so an empty column array throws IndexOutOfRangeException.
        /// </summary>
        protected internal void LoadEntitySet(string entitySet, OperationContext context, KeyedTypeMap<string, ColumnDescriptor> columns, KeyedTypeMap<string, string> keyNames, ContextState state)
        {
            ColumnInfo[] tableColumns = ConnectionHelper.GetColumns(Context, entitySet);
            state.SchemaNamespace = tableColumns[0].GetProperty("other:schemanamespace");
            state.EntityName = tableColumns[0].GetProperty("other:entityname");
            ColumnInfo[] list = tableColumns;
            for (int i = 0; i < list.Length; i++)
            {
                ColumnInfo info = list[i];
                ColumnDescriptor column = new ColumnDescriptor();
                column.Name = info.GetName();
                column.ColumnName = info.GetProperty("other:internalcolumnname");
                column.Constraints = info.GetTableName();
                // "EvdeFen." columns are skipped before any type or key data is read.
                if (column.ColumnName.StartsWith("EvdeFen."))
                {
                    continue;
                }
                column.Ordinal = info.GetDataType();
                column.DataType = info.GetProperty("other:internaldatatype");
                column.SchemaNamespace = info.GetProperty("other:schemanamespace");
                if (!StringUtil.IsNullOrEmpty(info.GetProperty("other:iscollection")))
                {
                    column.IsCollection = StringUtil.ParseBool(info.GetProperty("other:iscollection"), false);
                }
                // The key flag is kept in IsHidden, which BuildKeyPredicate later reads to select
                // key columns.
                column.IsHidden = info.IsKey();
                if (column.IsHidden)
                {
                    keyNames.Put(column.ColumnName, column.Name);
                }
                column.IsNavigation = StringUtil.ParseBool(info.GetProperty("other:isnavigation"), false);
                // A column counts as navigation when flagged so, or, with UseNavProperties on,
                // when it names a navigation property. Either way its target set, collection flag
                // and property name are copied for WriteEntityPayloads.
                if (column.IsNavigation || (!StringUtil.IsNullOrEmpty(info.GetProperty("other:navproperty")) && this.UseNavProperties))
                {
                    column.IsNavigation = true;
                    column.NavigationEntitySet = info.GetProperty("other:navigationentityset");
                    column.NavigationIsCollection = info.GetProperty("other:naviscollection");
                    column.ExtraInfo = info.GetProperty("other:navproperty");
                }
                columns.Put(column.Name.ToLower(), column);
            }
        }
        /// <summary>
        /// Renders one navigation property's rows as reference links or inline entries. With ID
        /// URLs, a row with an "id" becomes a link. Without them, a row with "odata_bind", or
        /// holding exactly the target's key columns, becomes a link. Every other row is written
        /// inline. Inline entries come first in a wrapper, then the reference links.
        /// </summary>
        protected internal string WriteLinks(string entitySet, OperationContext context, ParameterSet[] rows, string propertyName, bool isCollection, string format, string indent, string linkContext)
        {
            double version = this.GetODataVersionNumber();
            InfoBuilder builder = new InfoBuilder();
            ContextState state = new ContextState();
            KeyedTypeMap<string, ColumnDescriptor> columns = new KeyedTypeMap<string, ColumnDescriptor>();
            KeyedTypeMap<string, string> keyNames = new KeyedTypeMap<string, string>();
            bool loaded = false;
            ItemList<string> links = new ItemList<string>();
            // Atom relation URIs use the OData 4 namespace unless the version is below 4.
            string relationNamespace = "http://docs.oasis-open.org/odata/ns";
            if (version < 4d)
            {
                relationNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
            }
            for (int i = 0; i < rows.Length; i++)
            {
                if (UseIdUrl && !StringUtil.IsNullOrEmpty(rows[i].GetAt("id", 0)))
                {
                    links.Add(rows[i].GetAt("id", 0));
                }
                else if (!UseIdUrl && !StringUtil.IsNullOrEmpty(rows[i].GetAt("odata_bind", 0)))
                {
                    links.Add(rows[i].GetAt("odata_bind", 0));
                }
                else if (!UseIdUrl && CanBindNavigation(entitySet, rows[i]))
                {
                    string link = this.ResolveIdUrl(null, entitySet, this.GetODataVersionNumber(), false, rows[i], "");
                    links.Add(link);
                }
                else
                {
                    // The target set's column metadata is loaded once, on the first row that needs
                    // inline writing, and reused for later rows.
                    if (!loaded)
                    {
                        this.LoadEntitySet(entitySet, context, columns, keyNames, state);
                    }
                    loaded = true;
                    string[] names = rows[i].GetAllNames();
                    // Atom entries are indented six spaces deeper than the link so they sit inside
                    // the <m:inline><feed> wrapper; JSON entries go two spaces deeper.
                    string entry = WriteEntry(rows[i], format, version, state, columns, keyNames, names, "", format.Equals("application/atom+xml") ? indent + "      " : indent + "  ");
                    if (builder.Length() > 0 && !StringUtil.IsNullOrEmpty(entry))
                    {
                        if (format.ToLower().Contains("json"))
                        {
                            builder.Append(",\r\n");
                        }
                        else
                        {
                            builder.Append("\r\n");
                        }
                    }
                    builder.Append(entry);
                }
            }
            bool hasEntries = false;
            if (!StringUtil.IsNullOrEmpty(builder.ToString()))
            {
                hasEntries = true;
                // The format is compared exactly; any string other than "application/atom+xml",
                // such as "application/json", is written as JSON.
                if (format.Equals("application/atom+xml"))
                {
                    builder.Insert(0, indent + "<link rel=\"" + relationNamespace + "/related/" + propertyName + "\" type=\"application/atom+xml;type=" + (isCollection ? "feed" : "entry") + "\" title=\"" + propertyName + "\">\r\n" + indent + "  <m:inline>\r\n" + indent + "    <feed>\r\n");
                    builder.Append("\r\n" + indent + "    </feed>\r\n" + indent + "  </m:inline>\r\n" + indent + "</link>");
                }
                else
                {
                    // In JSON a collection opens "[" after the property name and closes it on its
                    // own line, while a single entity is written directly as the object.
                    builder.Insert(0, indent + "\"" + propertyName + "\": " + (isCollection ? "[" : "") + "\r\n");
                    builder.Append(isCollection ? "\r\n" + indent + "]" : "");
                }
            }
            for (int i = 0; i < links.GetCount(); i++)
            {
                if (format.Equals("application/atom+xml"))
                {
                    // In Atom each href link goes on its own line, with a line break before the
                    // first one only if inline entries precede it.
                    if ((i == 0 && hasEntries) || i > 0)
                    {
                        builder.Append("\r\n");
                    }
                    builder.Append(indent + "<link rel=\"" + relationNamespace + "/related/" + propertyName + "\" type=\"application/atom+xml;type=entry\" href=\"" + links.Get(i) + "\" title=\"" + propertyName + "\"/>");
                }
                else
                {
                    // In JSON the "@odata.bind" property is opened once, preceded by a comma when
                    // inline entries come first, and later links are comma-separated.
                    if (i == 0)
                    {
                        if (hasEntries)
                        {
                            builder.Append(",\r\n");
                        }
                        builder.Append(indent + "\"" + propertyName + "@odata.bind\": " + (isCollection ? "[\r\n" : ""));
                    }
                    else
                    {
                        builder.Append(",\r\n");
                    }
                    builder.Append(indent + "  \"" + links.Get(i) + "\"");
                    // A collection's array closes after the last link, while a single-valued bind
                    // is one bare string. For example, links "a" and "b" on a collection give the
                    // property name followed by an array holding both.
                    if (i == links.GetCount() - 1 && isCollection)
                    {
                        builder.Append("\r\n  ]");
                    }
                }
            }
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// True only when the row has exactly one value for each key column of the target set and
        /// none for any non-key column, so it identifies an entity without carrying data;
        /// WriteLinks then emits a reference. A set with no columns yields true.
        /// </summary>
        protected internal bool CanBindNavigation(string entitySet, ParameterSet row)
        {
            bool canBind = true;
            ColumnInfo[] columns = ConnectionHelper.GetTableColumns(Connection, entitySet);
            for (int i = 0; i < columns.Length; i++)
            {
                ColumnInfo column = columns[i];
                if (column.IsKey() && row.Count(column.GetName()) != 1)
                {
                    canBind = false;
                    break;
                }
                if (!column.IsKey() && row.Count(column.GetName()) >= 1)
                {
                    canBind = false;
                    break;
                }
            }
            bool result = canBind;
            return result;
        }
        /// <summary>
        /// Delegates with an empty entry id, so nested inline entries are written without one.
        /// </summary>
        protected internal string WriteEntry(ParameterSet row, string format, double version, ContextState state, KeyedTypeMap<string, ColumnDescriptor> columns, KeyedTypeMap<string, string> keyNames, string[] names, string indent, string linkContext)
        {
            string entry = WriteEntryBody(row, format, version, state, columns, keyNames, names, "", indent, linkContext);
            return entry;
        }
        /// <summary>
        /// Merges the row into fresh descriptors and renders Atom when format is exactly
        /// "application/atom+xml", and JSON otherwise. Navigation values in the row go through the
        /// payload builders into WriteEntityPayloads and back into WriteLinks, so inline rows that
        /// carry their own navigation values are written recursively.
        /// </summary>
        protected internal string WriteEntryBody(ParameterSet row, string format, double version, ContextState state, KeyedTypeMap<string, ColumnDescriptor> columns, KeyedTypeMap<string, string> keyNames, string[] names, string entryId, string indent, string linkContext)
        {
            string body = "";
            KeyedTypeMap<string, ColumnDescriptor> merged = new KeyedTypeMap<string, ColumnDescriptor>();
            MergeEntityRows(merged, row, columns, names);
            if (format.Equals("application/atom+xml"))
            {
                body = BuildAtomPayload(merged, version, state.SchemaNamespace, state.EntityName, entryId, indent, linkContext);
            }
            else
            {
                body = BuildJsonPayload(merged, version, state.SchemaNamespace, state.EntityName, entryId, indent, linkContext);
            }
            string result = body;
            return result;
        }
        protected internal double GetODataVersionNumber()
        {
            // The invariant culture makes "4.0" parse as 4 whatever the thread locale; 3 is passed
            // alongside as the default.
            double version = StringUtil.ParseDouble(this.GetODataVersion(), 3d, CultureInfo.InvariantCulture);
            return version;
        }
        /// <summary>
        /// Defaults to Atom. An explicit ContentType wins; otherwise JSON is chosen when the
        /// table's content type or the connection's DataFormat contains JSON in any case. Unlike
        /// WriteContentType, this always returns a MIME type.
        /// </summary>
        protected internal string GetContentType(EntityRecord table)
        {
            string contentType = "application/atom+xml";
            string tableType;
            string dataFormat;
            if (!ContentType.Equals(""))
            {
                contentType = ContentType;
            }
            else
            {
                tableType = table.GetProperty("other:ContentType");
                dataFormat = Connection.GetProperty("DataFormat");
                if ((!StringUtil.IsNullOrEmpty(tableType) && StringSlicer.ContainsIgnoreCase(tableType, "JSON")) || (!StringUtil.IsNullOrEmpty(dataFormat) && StringSlicer.ContainsIgnoreCase(dataFormat, "JSON")))
                {
                    contentType = "application/json";
                }
            }
            string result = contentType;
            return result;
        }
        /// <summary>
        /// Finds the single key column of entitySet and stores it under columnName; an entry
        /// already present is reused without another lookup. The id column with ID URLs and the
        /// etag column with ETags are skipped by internal name. It throws when more than one key
        /// remains, since a single value cannot address a compound key, or when none does.
        /// </summary>
        protected internal void AddPrimaryKey(KeyedTypeMap<string, ColumnInfo> keys, string columnName, string entitySet)
        {
            if (keys.Contains(columnName))
            {
                return;
            }
            ColumnInfo key = null;
            ColumnInfo[] columns = ConnectionHelper.GetColumns(Context, entitySet);
            int keyCount = 0;
            ColumnInfo[] list = columns;
            for (int i = 0; i < list.Length; i++)
            {
                ColumnInfo column = list[i];
                string name = column.GetProperty("other:internalcolumnname");
                if (name.ToLower().Equals("id") && UseIdUrl)
                {
                    continue;
                }
                if (name.ToLower().Equals("etag") && UseETags)
                {
                    continue;
                }
                if (column.IsKey())
                {
                    keyCount++;
                    if (keyCount > 1)
                    {
                        string area = "InsertUpdate";
                        string message = "You must use ID Urls and specify the ID Url if you want to reference an entity with multiple primary keys.";
                        object[] args = new object[0];
                        throw ResourceStrings.CreateError(area, message, args);
                    }
                    key = column;
                }
            }
            if (key == null)
            {
                string area = "InsertUpdate";
                string message = "Unable to resolve a primary key for the column {0}. There may be a problem with the definition of the {1} table.";
                object[] args = new object[2];
                args[0] = columnName;
                args[1] = entitySet;
                throw ResourceStrings.CreateError(area, message, args);
            }
            keys.Put(columnName, key);
        }
        /// <summary>
        /// Writes one entity from the context's inputs and emits the response as output rows.
        /// Columns and table come from the "query" item's parsed table, while entitySet only names
        /// the set when TableHref gives none. Each column with a non-empty input adds a name, value
        /// and type triple, or, for a navigation column, a rendered link block under "link#".
        /// </summary>
        protected internal void WriteSingleton(OperationContext context, KeyedTypeMap<string, ColumnInfo> keys, IOperation operation, string entitySet, string url, string id, string linkContext)
        {
            SqlParser query = (SqlParser)context.GetItem("query");
            ColumnInfo[] columns = ConnectionHelper.GetColumns(context, query.GetTable().GetName());
            EntityRecord table = ConnectionHelper.GetTable(context, query.GetTable().GetName(), true);
            Payload.Set("entityname", columns[0].GetProperty("other:entityname"));
            Payload.Set("schemanamespace", columns[0].GetProperty("other:schemanamespace"));
            Payload.Set("parentType", "Singleton");
            for (int i = 0; i < columns.Length; i++)
            {
                string dataType = columns[i].GetProperty("other:internaldatatype");
                if (StringUtil.IsNullOrEmpty(dataType))
                {
                    dataType = GetEdmTypeName(columns[i].GetDataType());
                }
                string propertyName = columns[i].GetProperty("other:internalcolumnname");
                bool isCollection = false;
                if (!StringUtil.IsNullOrEmpty(columns[i].GetProperty("other:iscollection")))
                {
                    isCollection = StringUtil.ParseBool(columns[i].GetProperty("other:iscollection"), false);
                }
                if (isCollection)
                {
                    // Collection properties get their type wrapped, so "Edm.String" becomes
                    // "#Collection(Edm.String)".
                    dataType = "#Collection(" + dataType + ")";
                }
                string columnName = columns[i].GetName();
                if (!StringUtil.IsNullOrEmpty(propertyName) && propertyName.StartsWith("EvdeFen."))
                {
                    continue;
                }
                // The id and etag checks apply only when there is no internal name, so a column
                // whose internal name is id is still written.
                if (StringUtil.IsNullOrEmpty(propertyName))
                {
                    propertyName = columnName;
                    if (propertyName.ToLower().Equals("id") && UseIdUrl)
                    {
                        continue;
                    }
                    if (propertyName.ToLower().Equals("etag") && UseETags)
                    {
                        continue;
                    }
                }
                // Only columns the caller supplied a value for are written; an empty input leaves
                // the property out of the payload entirely.
                if (StringUtil.IsNullOrEmpty(Context.GetInput(columns[i].GetName())))
                {
                    continue;
                }
                bool isNavigation = StringUtil.ParseBool(columns[i].GetProperty("other:isnavigation"), false);
                // With UseNavProperties, a column naming both a navigation property and a target
                // set is treated as navigation and written under the navigation property's name.
                if (!isNavigation && !StringUtil.IsNullOrEmpty(columns[i].GetProperty("other:navproperty")) && !StringUtil.IsNullOrEmpty(columns[i].GetProperty("other:navigationentityset")) && this.UseNavProperties)
                {
                    isNavigation = true;
                    propertyName = columns[i].GetProperty("other:navproperty");
                }
                if (isNavigation)
                {
                    string value = Context.GetInput(columnName);
                    ParameterSet[] entries = new ParameterSet[1];
                    // Same inline-data test as in WriteEntityPayloads: "#temp" after the first
                    // character, or a leading '<', '[' or '{'.
                    if (value.ToLower().IndexOf("#temp") > 0 || value.IndexOf('<') == 0 || value.IndexOf('[') == 0 || value.IndexOf('{') == 0)
                    {
                        try
                        {
                            entries = ResourceLoader.Load(Connection.GetSession(), value, columnName, propertyName, true, true);
                            ResourceLoader.Release(Connection.GetSession(), value);
                        }
                        catch (System.Exception ex)
                        {
                            throw new ProviderException(ex);
                        }
                    }
                    else if (UseIdUrl)
                    {
                        ParameterSet entry = Context.CreateParameters();
                        entries[0] = entry;
                        if (!(value.ToLower().IndexOf("http://") == 0) && !(value.ToLower().IndexOf("https://") == 0))
                        {
                            // keys is shared across the loop, so AddPrimaryKey resolves the target
                            // set's key once per column name.
                            this.AddPrimaryKey(keys, columnName, columns[i].GetProperty("other:navigationentityset"));
                            ColumnDescriptor keyColumn = new ColumnDescriptor(keys.Get(columnName));
                            value = this.BuildEntityId(keyColumn, columns[i].GetProperty("other:navigationentityset"), this.GetODataVersionNumber(), value);
                        }
                        entry.Set("id", value);
                    }
                    else
                    {
                        entries = this.BuildNavigationEntries(columns[i], value, this.GetODataVersionNumber());
                    }
                    bool navIsCollection = StringUtil.ParseBool(columns[i].GetProperty("other:naviscollection"), false);
                    string contentType = GetContentType(table);
                    // Link blocks use the table's MIME type from GetContentType, so Atom or JSON
                    // matches the entry being written.
                    string links = WriteLinks(columns[i].GetProperty("other:navigationentityset"), context, entries, propertyName, navIsCollection, contentType, "  ", linkContext);
                    if (!StringUtil.IsNullOrEmpty(links))
                    {
                        Payload.Set("link#", links);
                    }
                }
                else
                {
                    Payload.Set("propertyname#", propertyName);
                    Payload.Set("propertyvalue#", Context.GetInput(columns[i].GetName()));
                    Payload.Set("propertytype#", dataType);
                }
            }
            string tableHref = table.GetProperty("other:TableHref");
            string entitySetName = "";
            if (!StringUtil.IsNullOrEmpty(url))
            {
                Payload.Set("url", url);
            }
            else if (!StringUtil.IsNullOrEmpty(tableHref) && tableHref.StartsWith("http"))
            {
                if (tableHref.EndsWith("/"))
                {
                    tableHref = StringSlicer.Substring(tableHref, 0, tableHref.Length - 1);
                }
                Payload.Set("url", StringSlicer.Substring(tableHref, 0, tableHref.LastIndexOf("/")));
                entitySetName = StringSlicer.Substring(tableHref, tableHref.LastIndexOf("/") + 1);
            }
            // Without a set name from TableHref, the entitySet argument is used, or failing that
            // the table name.
            if (StringUtil.IsNullOrEmpty(entitySetName))
            {
                entitySetName = !StringUtil.IsNullOrEmpty(entitySet) ? entitySet : table.GetName();
            }
            Payload.Set("entityset", entitySetName);
            // A caller-supplied id is used as given. Otherwise one is built from Payload: with
            // UseIdUrl it is Payload's current "id" entry, and without it the table's key columns
            // are formatted from Payload values found under their internal names.
            Payload.Set("id", !id.Equals("") ? id : this.ResolveIdUrl(null, table.GetName(), this.GetODataVersionNumber(), false, Payload, ""));
            WriteODataVersion(Payload);
            WriteContentType(Payload, table);
            Payload.Set("excludetype", ExcludeType + "");
            Payload.Set("useidurl", UseIdUrl + "");
            // Overwrites the version that WriteODataVersion set with the resolved numeric form,
            // for example "4" for "4.0".
            Payload.Set("odataversion", this.GetODataVersionNumber() + "");
            ParameterSet[] results = context.Execute(operation, Payload);
            string resultId = "";
            if (results.Length > 0)
            {
                // With ID URLs and no returned id, an id is rebuilt from the key columns in the
                // first result row. Without ID URLs, a returned id URL is parsed back into per-key
                // outputs.
                if (UseIdUrl && StringUtil.IsNullOrEmpty(results[0].Get("id")))
                {
                    resultId = BuildKeyPredicate(null, table, this.GetODataVersionNumber(), true, results[0], "");
                }
                else if (!UseIdUrl && !StringUtil.IsNullOrEmpty(results[0].Get("id")))
                {
                    this.ApplyKeyValues(results[0], context, results[0].Get("id"), new ColumnSet(columns));
                }
            }
            KeyedTypeMap<string, string> outputs = new KeyedTypeMap<string, string>();
            if (UseIdUrl && !StringUtil.IsNullOrEmpty(resultId))
            {
                outputs.Put("id", resultId);
            }
            ParameterSet[] rows = results;
            for (int i = 0; i < rows.Length; i++)
            {
                ParameterSet row = rows[i];
                // Each result row is written as a first row with an empty name map and maxRows 0,
                // so the limit never applies and the id output, when present, is attached to every
                // row.
                WriteEntryProperties(row, true, new KeyedTypeMap<string, string>(), "", null, "", 1, false, "", 0, outputs);
            }
        }
        /// <summary>
        /// Maps lower-cased service property names, with dots turned into underscores, to
        /// lower-cased column names wherever the two differ, so WriteEntryProperties can alias
        /// result columns. With UseETags the three ETag carriers map to "etag". Example: internal
        /// name "Address.City" on column "AddressCity" maps "address_city" to "addresscity".
        /// Navigation columns, reserved-prefix columns and columns without an internal name are
        /// omitted.
        /// </summary>
        public KeyedTypeMap<string, string> GetPropertyNameMap(ColumnInfo[] columns, bool includeETags)
        {
            KeyedTypeMap<string, string> map = new KeyedTypeMap<string, string>();
            if (UseETags)
            {
                map.Put("_@etag", "etag");
                map.Put("entry:entry_etag", "etag");
                map.Put("odata.etag", "etag");
            }
            ColumnInfo[] list = columns;
            for (int i = 0; i < list.Length; i++)
            {
                ColumnInfo column = list[i];
                string name = column.GetProperty("other:internalcolumnname");
                if (!StringUtil.IsNullOrEmpty(name) && !name.IndexOf("EvdeFen.").Equals(0) && !StringUtil.ParseBool(column.GetProperty("other:isnavigation"), false))
                {
                    name = name.Replace(".", "_");
                    if (!StringUtil.EqualsIgnoreCase(name, column.GetName()))
                    {
                        name = name.ToLower();
                        // When includeETags is false and ETags are on, internal names "etag",
                        // "etag1", "etag2" and so on are left out of the map.
                        if (!includeETags && UseETags && name.IndexOf("etag").Equals(0) && (name.Length == 4 || StringUtil.IsNumeric(StringSlicer.Substring(name, 4))))
                        {
                            continue;
                        }
                        map.Put(name.ToLower(), column.GetName().ToLower());
                    }
                }
            }
            KeyedTypeMap<string, string> result = map;
            return result;
        }
        /// <summary>
        /// True only for key columns whose "other:reflectvalue" property is non-empty and parses as
        /// true.
        /// </summary>
        public static bool IsDirectProperty(ColumnInfo column)
        {
            if (column.IsKey() && !StringUtil.IsNullOrEmpty(column.GetProperty("other:reflectvalue")) && StringUtil.ParseBool(column.GetProperty("other:reflectvalue"), false))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Prefers the internal column name and falls back to the plain name; a null column gives
        /// "".
        /// </summary>
        public static string GetColumnName(ColumnInfo column)
        {
            string name = "";
            if (column != null)
            {
                name = column.GetProperty("other:internalcolumnname");
                if (StringUtil.IsNullOrEmpty(name))
                {
                    name = column.GetName();
                }
            }
            string result = name;
            return result;
        }
        /// <summary>
        /// Keeps at most the first 127 characters: a 200-character value is cut to 127, and shorter
        /// values pass unchanged.
        /// </summary>
        protected internal static string TruncateForUrl(string value)
        {
            if (value.Length > 127)
            {
                return StringSlicer.Substring(value, 0, 127);
            }
            else
            {
                return value;
            }
        }
        /// <summary>
        /// .NET custom format strings: the quoted 'T' is a literal separator, fff is milliseconds
        /// and zzz is the UTC offset in hours and minutes.
        /// </summary>
        private string dateTimeOffsetFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
        private string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss";
        private string dateFormat = "yyyy-MM-dd";
        protected internal OperationContext Context = null;
        protected internal ParameterSet Payload = null;
        /// <summary>
        /// Filled by Initialize from the connection's Url, with a trailing slash ensured, and only
        /// while it is still empty.
        /// </summary>
        protected internal string ServiceUrl = "";
        protected internal bool SkipHeaders = false;
        /// <summary>
        /// Both flags default to true, and Initialize passes these defaults to the connection's
        /// GetBool lookups.
        /// </summary>
        protected internal bool UseIdUrl = true;
        protected internal bool UseETags = true;
        /// <summary>
        /// Passed to the JSON entry builder and sent in the singleton payload as "excludetype".
        /// </summary>
        protected internal bool ExcludeType = false;
        protected internal ConnectionCore Connection = null;
        protected internal string OdataVersion = "";
        /// <summary>
        /// Empty means automatic: GetContentType and WriteContentType then fall back to the table
        /// and connection settings.
        /// </summary>
        protected internal string ContentType = "";
        protected internal bool IncludeSelect = true;
        /// <summary>
        /// Both default to false. BuildBindValue throws while AllowBinding is false, and columns
        /// that only name a navigation property are not treated as navigation while
        /// UseNavProperties is false.
        /// </summary>
        protected internal bool AllowBinding = false;
        protected internal bool UseNavProperties = false;
        public ODataPayloadWriter()
        {
        }
        public static readonly int DefaultVersion = 3;
    }
}
