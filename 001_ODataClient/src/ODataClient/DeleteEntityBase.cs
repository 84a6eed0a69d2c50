/*
 * Deletes entities over OData, either one entity addressed by a key predicate or many rows at once
 * in a multipart batch. ExecuteRequest picks the path from the parsed SQL query. Without the
 * nested query from JV().Q() it sends a DeleteEntityCommand. With it, each row fetched through the
 * service client becomes one DELETE inside a single changeset. The batch path records what it sent
 * for each row, so each batch result can be paired by position with its keys and passed to
 * LastResultInfo. UseIdUrl and UseETags, set before the call, shape both the request and the
 * output columns.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace ODataClient { 
    internal class DeleteEntityBase : ODataPayloadWriter, IOperation {

        public void Execute(OperationContext context) {
            Initialize(context);
            ExecuteRequest(context);
        }
        /// <summary>
        /// Id that can be sent in place of the built key predicate; only the single-entity path
        /// consults it.
        /// </summary>
        protected internal string PresetId = "";

        
        public void ExecuteRequest(OperationContext context) 
        {
            Payload.Yv("useidurl", UseIdUrl.ToString());

            SqlParser query = (SqlParser)context.To("query");

            EntityRecord tableInfo = ConnectionHelper.C(context, query.t().j(), true);
            // The batch path runs only when JV() and its Q() are both non-null; the same Q() later
            // supplies restUrl.
            bool restDelete = query.JV() != null && query.JV().Q() != null;
            if (!restDelete)
            {
                string id = BuildKeyPredicate(null, tableInfo, GetODataVersionNumber(), false, Payload, "");
                // Either PresetId or the built predicate is sent, but the context below always
                // receives the built id.
                Payload.Yv("id", StringUtil.UV(PresetId) ? id : PresetId);

                WriteODataVersion(Payload);
                WriteContentType(Payload, tableInfo);

                context.bw(new DeleteEntityCommand(), Payload);

                context.bY("id", id);
                context.rX();
            }
            else
            {
                // Depending on the HTTPTestFile setting, both boundaries are either the literal
                // 'guid', which gives a repeatable body, or fresh GUIDs.
                bool testMode = !StringUtil.UV(Connection.hb("HTTPTestFile"));
                string batchId = testMode ? "guid" : Guid.NewGuid().ToString();
                InfoBuilder postData = new InfoBuilder();
                postData.rp("--batch_" + batchId + "\r\n");
                string changesetId = testMode ? "guid" : Guid.NewGuid().ToString();
                postData.rp("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");

                string tableName = tableInfo.D();
                string tableHref = tableInfo.i("other:TableHref");
                string restUrl = query.JV().Q().gd().y();
                // The Host header value is taken from TableHref starting just past '://' and, when
                // a '/' follows, ending before that '/'.
                string host = StringSlicer.F(tableHref, tableHref.IndexOf("://") + 3);
                if (host.IndexOf("/") > -1)
                {
                    host = StringSlicer.A(host, 0, host.IndexOf("/"));
                }

                // Only columns flagged by ls() become key columns, mapped from internal name to
                // column name. These drive both the values echoed for each row and the output
                // columns.
                KeyedTypeMap<string, ColumnDescriptor> columns = new KeyedTypeMap<string, ColumnDescriptor>();
                NameValueList keyColumns = new NameValueList();
                ColumnInfo[] tableColumns = ConnectionHelper.c(context, tableName);
                for (int i = 0; i < tableColumns.Length; i++)
                {
                    ColumnDescriptor column = new ColumnDescriptor();
                    column.Name = tableColumns[i].D();
                    column.ColumnName = tableColumns[i].k("other:internalcolumnname");
                    // Columns whose internal name starts with "EvdeFen." take no part in keys or
                    // output.
                    if (column.ColumnName.StartsWith("EvdeFen."))
                    {
                        continue;
                    }
                    column.Ordinal = tableColumns[i].R();
                    column.DataType = tableColumns[i].k("other:internaldatatype");
                    column.SchemaNamespace = tableColumns[i].k("other:schemanamespace");
                    column.IsHidden = tableColumns[i].ls();
                    if (column.IsHidden)
                    {
                        keyColumns.E(column.ColumnName, column.Name);
                    }
                    // BuildKeyPredicate receives this map for every input row, keyed by the
                    // lowercased column name.
                    columns.u(column.Name.ToLower(), column);
                }

                IServiceClient client = Connection.k();
                ParameterSet[] inputRows;
                try
                {
                    // Source rows come from client.j(restUrl); any failure there is rethrown as a
                    // ProviderException built from ExceptionHelper.N.
                    inputRows = StringUtil.UV(restUrl) ? null : client.j(restUrl);
                }
                catch (Exception ex)
                {
                    throw new ProviderException(ExceptionHelper.N(ex));
                }

                ObjectList sentRows = new ObjectList();
                if (inputRows != null && inputRows.Length > 0)
                {
                    for (int rowI = 0; rowI < inputRows.Length; rowI++)
                    {
                        ParameterSet inputRow = inputRows[rowI];
                        string id = BuildKeyPredicate(columns, tableInfo, GetODataVersionNumber(), false, inputRow, "");
                        string etag = inputRow.rY("etag");
                        postData.rp("--changeset_" + changesetId + "\r\n");
                        postData.rp("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                        // Each row becomes one DELETE part in the shared changeset. Content-ID
                        // counts from 1, so three rows get IDs 1, 2 and 3.
                        postData.rp("DELETE " + id + " HTTP/1.1\r\nHost: " + host + "\r\nAccept-Encoding: gzip, deflate\r\nContent-ID: " + (rowI + 1) + "\r\n");
                        // When UseETags is set, an If-Match header is added with either the row's
                        // etag or the wildcard '*', depending on the etag value.
                        if (UseETags)
                        {
                            postData.rp(!StringUtil.UV(etag) ? "If-Match: " + etag + "\r\n" : "If-Match: *\r\n");
                        }

                        // sentRow keeps what this request identified, either the built id under
                        // 'Id' or each key column's input value, so it can be paired with the
                        // batch result at the same index.
                        NameValueList sentRow = new NameValueList();
                        if (UseIdUrl)
                        {
                            sentRow.E("Id", id);
                        }
                        else
                        {
                            FieldEnumerator keys = keyColumns.W();
                            while (keys.JS())
                            {
                                string key = (string)keys.JK();
                                string name = (string)keyColumns.rp(key);
                                sentRow.E(name, inputRow.rY(name));
                            }
                        }
                        sentRows.Add(sentRow);
                        postData.rp("\r\n\r\n");
                    }
                }

                // The changeset and the batch are closed with the '--' suffix after all parts,
                // including when no rows were read, which leaves an empty changeset.
                postData.rp("--changeset_" + changesetId + "--\r\n\r\n");
                postData.rp("--batch_" + batchId + "--\r\n");

                Payload.Yv("batchid", batchId);
                Payload.Yv("postdata", postData.ToString());
                Payload.Yv("continueonerror", Connection.hb("ContinueOnError"));
                WriteODataVersion(Payload);
                Payload.Yv("parentType", "Singleton");

                // Results are read back by index, so result row i is matched with sentRows entry i
                // built in the loop above.
                ParameterSet[] result = context.bT(new ExecuteBatchCommand(), Payload);

                ColumnInfo[] outCols = null;
                string[] outNames = null;
                // Output columns mirror sentRow: one Id column in id-URL mode, otherwise one
                // column per key column in keyColumns order.
                if (UseIdUrl)
                {
                    outCols = new ColumnInfo[1];
                    outNames = new string[1];
                    outCols[0] = new ColumnInfo("Id", 16, 2000);
                    outNames[0] = "id";
                }
                else
                {
                    outCols = new ColumnInfo[keyColumns.E()];
                    outNames = new string[keyColumns.E()];
                    FieldEnumerator keys = keyColumns.W();
                    int i = 0;
                    while (keys.JS())
                    {
                        string key = (string)keys.JK();
                        outNames[i] = (string)keyColumns.rp(key);
                        outCols[i++] = new ColumnInfo((string)keyColumns.rp(key), 16, 255);
                    }
                }

                try
                {
                    // LastResultInfo is passed to client.y and given outCols before any result row
                    // is handed to client.x.
                    client.y("LastResultInfo");
                    client.V(outCols);
                }
                catch (Exception ex)
                {
                    throw new ProviderException(ExceptionHelper.N(ex));
                }

                for (int rowI = 0; rowI < result.Length; rowI++)
                {
                    NameValueList sentRow = (NameValueList)sentRows.y(rowI);
                    ParameterSet outputRow = Context.re();
                    string error = result[rowI].rY("error_message");

                    outputRow.Yv("ErrorMessage", error);
                    // Success is 'True' or 'False' according to the UV test of the row's
                    // error_message, which is also copied to ErrorMessage.
                    outputRow.Yv("Success", StringUtil.UV(error) ? "True" : "False");

                    for (int j = 0; j < outNames.Length; j++)
                    {
                        if (!StringUtil.UV(outNames[j]))
                        {
                            outputRow.Yv(outNames[j], (string)sentRow.rp(outNames[j]));
                        }
                    }

                    try
                    {
                        client.x("LastResultInfo", outputRow);
                    }
                    catch (Exception ex)
                    {
                        throw new ODataException("", ExceptionHelper.N(ex));
                    }
                }

                try
                {
                    // restUrl is passed to client.y only after every result row has been written.
                    client.y(restUrl);
                }
                catch (Exception ex)
                {
                    throw new ODataException("", ExceptionHelper.N(ex));
                }
            }
        }

        public string GetDescription() 
        {
            InfoBuilder info = new InfoBuilder();info.rp("<rsb:info                     desc='Searches for an entity given an object type and entity name.'>");
            info.rp("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.rp("<output name='id'             desc='Id of the returned entity.' />");
            info.rp("<output name='*'              desc='Entities may be returned with many values.' />");info.rp("</rsb:info>");
            string text = info.ToString();
            return text;
        }
    }
}
