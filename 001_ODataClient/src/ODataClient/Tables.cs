/*
 * Lists the service's entity sets and singletons as table rows. LoadTables reads AllowResourceUrl
 * and UseSimpleNames from the connection, then queries ListEntitySetsCommand with this object as
 * the callback, so HandleNextPage runs for each returned row. That handler keeps the first content
 * type seen, writes each new EntitySet or Singleton once, and copies service URL and feed data
 * values into the connection. ApiServerTablesCommand runs the same listing with ETags and Id URLs
 * off and ContextInitializer applied first.
 */
using System;
using System.Linq;
using System.Text;

namespace ODataClient {
    internal class TablesCommand : ODataPayloadWriter, IOperation, IQueryCallback {
        public void Execute(OperationContext context) {
            Initialize(context);
            LoadTables(context);
        }

        public void LoadTables(OperationContext context) {
            AllowResourceUrl = Connection.GetBool("AllowResourceUrl", AllowResourceUrl);
            Payload.Set("allowresourceurl", AllowResourceUrl + "");
            UseSimpleNames = Connection.GetBool("UseSimpleNames", false);
            context.Query(new ListEntitySetsCommand(), Payload, this);
        }

        public string GetHelpText() {
            InfoBuilder d = new InfoBuilder();
                d.Append("<rsb:info                     desc='Lists the entities in OData.'>");
                d.Append("<input name='*'               desc='There may be several inputs.' />");
                d.Append("<output name='TableName'     desc='The name of the item.' />");
                d.Append("<output name='other:TableHref'     desc='The URL to the item.' />");
                d.Append("<output name='other:TableKind'     desc='The kind of item.' />");
                d.Append("</rsb:info>");
                return d.ToString();
                
        }

        /// <summary>
        /// ContentType2 is captured once, from the first row with a contenttype, and only when
        /// DataFormat is unset or AUTO; every later row is written with that value.
        /// </summary>
        public void HandleNextPage(ParameterSet row) {
            if (StringUtil.IsNullOrEmpty(ContentType2) && !StringUtil.IsNullOrEmpty(row.Get("contenttype"))
                && (StringUtil.IsNullOrEmpty(Connection.GetString("DataFormat")) || StringUtil.EqualsIgnoreCase(Connection.GetString("DataFormat"), "AUTO"))) {
                ContentType2 = row.Get("contenttype");
            }

            var kindVal = row.Get("kind");
            var obj = row.Get("name");

            // A row is written only if its kind is EntitySet or Singleton and its name was not
            // written before; skipped rows still reach the connection updates below.
            if (!(SeenTables.Contains(obj) || StringUtil.IsNullOrEmpty(kindVal) || !(kindVal.Equals("EntitySet") || kindVal.Equals("Singleton")))) {
                // TableName is the raw name, passed through ToSimpleName when that option is on
                // and then truncated; other:TableRealName keeps the raw name.
                if (UseSimpleNames) {
                    row.Set("TableName", TruncateForUrl(StringUtil.ToSimpleName(obj)));
                } else {
                    row.Set("TableName", TruncateForUrl(obj));
                }

                Context.Write("other:TableRealName", obj);
                Context.Write("other:TableHref", row.Get("href"));
                Context.Write("other:TableKind", row.Get("kind"));
                Context.Write("other:ContentType", ContentType2);

                // A table counts as the resource URL table when the connection's Url contains its
                // href as a substring.
                if (AllowResourceUrl && Connection.GetString("Url").Contains(row.Get("href"))) {
                    Context.Write("other:IsResourceURL", "true");
                    Context.Write("Description", "The ResourceUrl table.");
                } else {
                    Context.Write("other:IsResourceURL", "false");
                }

                SeenTables.Add(obj);
                Context.Flush();
            }

            // Copied for every row, written or not; ColumnMetadataCommand later reads both keys
            // from the connection.
            if (!StringUtil.IsNullOrEmpty(row.Get("_odataserviceurl"))) {
                Connection.Set("_odataserviceurl", row.Get("_odataserviceurl"));
            }
            if (!StringUtil.IsNullOrEmpty(row.Get("_odatatablefeeddata"))) {
                Connection.Set("_odatatablefeeddata" , row.Get("_odatatablefeeddata"));
            }
        }

        /// <summary>
        /// Raw names already written, keeping duplicates out across every row this instance
        /// handles.
        /// </summary>
        protected internal EntryCollection<string> SeenTables = new EntryCollection<string>();
        internal bool UseSimpleNames = false;
        internal bool AllowResourceUrl = false;
        internal string ContentType2 = "";
    }

    internal class ApiServerTablesCommand : TablesCommand, IOperation {
        /// <summary>
        /// Hides the base Execute; because IOperation is listed again, interface calls are routed
        /// here.
        /// </summary>
        public new void Execute(OperationContext context) {
            Initialize(context);
            UseETags = false;
            UseIdUrl = false;
            ContextInitializer.Apply(context, Payload);
            LoadTables(context);
        }
        public new string GetHelpText() {
            InfoBuilder d = new InfoBuilder();
                d.Append("<rsb:info                     desc='Lists the entities in the API Server.'>");
                d.Append("<input name='*'               desc='There may be several inputs.' />");
                d.Append("<output name='name'     desc='The name of the item.' />");
                d.Append("<output name='href'     desc='The URL to the item.' />");
                d.Append("<output name='kind'     desc='The kind of item.' />");
                d.Append("</rsb:info>");
                return d.ToString();
                
        }
    }
    
}
