/*
 * Inserts entities over OData, either one entity through WriteSingleton or many rows as POST parts
 * of one multipart batch. ExecuteInsert chooses the path from the parsed query. The batch path
 * reads source rows through the service client, serializes each with WriteEntry and sends the
 * batch through an ExecuteBatchCommand. It then writes one LastResultInfo row per result.
 */
using System;
using System.Text;

namespace ODataClient { 
    internal class InsertEntityBase : ODataPayloadWriter, IOperation {

        public void Execute(OperationContext context) {
            Initialize(context);
            ExecuteInsert(context);
        }

        /// <summary>
        /// Columns, ServicePath and BaseUrl are passed unchanged to WriteSingleton; the batch path
        /// builds its own column maps.
        /// </summary>
        internal KeyedTypeMap<string, ColumnInfo> Columns = new KeyedTypeMap<string, ColumnInfo>();
        protected internal string BaseUrl = "";
        protected internal string ServicePath = "";

        public void ExecuteInsert(OperationContext context) 
        {
            Payload.Yv("useidurl", UseIdUrl.ToString());

            SqlParser query = (SqlParser)context.To("query");
            // The batch path runs when query.JF() and its H() are both non-null; H() also supplies
            // the source restUrl.
            bool restInsert = !(query.JF() == null || query.JF().H() == null);
            if (!restInsert)
            {
                WriteSingleton(context, Columns, new InsertEntityCommand(), ServicePath, BaseUrl, "", "insert");
            }
            else
            {
                ExecuteBatchInsert(context);
            }
        }

        /// <summary>
        /// Builds the whole multipart body anew on each call; nothing carries over between calls.
        /// </summary>
        private void ExecuteBatchInsert(OperationContext context) 
        {
            SqlParser query = (SqlParser)context.To("query");
            
            // Depending on HTTPTestFile, the batch and changeset boundaries are either the literal
            // 'guid', for a repeatable body, or fresh GUIDs.
            bool boundary = !StringUtil.UV(Connection.hb("HTTPTestFile"));
            var batchid = boundary ? "guid" : Guid.NewGuid().ToString();
            InfoBuilder postdata = new InfoBuilder();
            postdata.rp("--batch_" + batchid + "\r\n");
            string csboundary = boundary ? "guid" : Guid.NewGuid().ToString();
            postdata.rp("Content-Type: multipart/mixed; boundary=changeset_" + csboundary + "\r\n\r\n");

            EntityRecord tableInfo = ConnectionHelper.C(context, query.t().j(), true);
            string restUrl = query.JF().H().gd().y();
            string tableName = tableInfo.D();

            string tableHref = tableInfo.i("other:TableHref");
            string host = StringSlicer.F(tableHref, tableHref.IndexOf("://") + 3);
            if (host.IndexOf("/") > -1)
            {
                host = StringSlicer.A(host, 0, host.IndexOf("/"));
            }

            // The OData version and content type are computed once and reused for every row part.
            double restVersion = GetODataVersionNumber();

            string contentType = GetContentType(tableInfo);

            KeyedTypeMap<string, ColumnDescriptor> columns = new KeyedTypeMap<string, ColumnDescriptor>();
            KeyedTypeMap<string, string> propMapping = new KeyedTypeMap<string, string>();
            ContextState pseudoElementNames = new ContextState();
            // LoadEntitySet fills columns, propMapping and pseudoElementNames; propMapping later
            // also decides the output columns.
            LoadEntitySet(tableName, context, columns, propMapping, pseudoElementNames);

            IServiceClient client = Connection.k();
            ParameterSet[] inputRows;
            try
            {
                var doQuery = !StringUtil.UV(restUrl);
                inputRows = doQuery ? client.j(restUrl) : null;
            }
            catch (Exception ex)
            {
                throw new ProviderException(ExceptionHelper.N(ex));
            }

            if (inputRows != null && inputRows.Length > 0) 
            {
                // The field names of the first row are passed to WriteEntry for every row.
                string[] rowK = inputRows[0].rZ();
                for (int rowI = 0; rowI < inputRows.Length; rowI++) 
                {
                    postdata.rp("--changeset_" + csboundary + "\r\n");
                    postdata.rp("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                    // Each row is a POST to TableHref with a trailing '/', numbered by Content-ID
                    // from 1. The accept header follows the content type: Atom types for
                    // application/atom+xml and JSON for anything else.
                    postdata.rp("POST " + tableHref + "/ HTTP/1.1\r\nHost: " + host + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + contentType + "\r\nContent-ID: " + (rowI + 1) + "\r\n");
                    if (contentType.Equals("application/atom+xml")) 
                    {
                        postdata.rp("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n\r\n");
                    } 
                    else 
                    {
                        postdata.rp("accept: application/json\r\n\r\n");
                    }

                    string s = WriteEntry(inputRows[rowI], contentType, restVersion, pseudoElementNames, columns, propMapping, rowK, "", "insert");
                    // XML bodies, subject to the UV check on s, get an XML declaration prefixed;
                    // the trailing blank line closes the part before the next boundary.
                    if (!StringUtil.UV(s) && contentType.Contains("xml"))
                    {
                        s = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + s;
                    }
                    postdata.rp(s + "\r\n\r\n");
                }
            }

            postdata.rp("--changeset_" + csboundary + "--\r\n\r\n");
            postdata.rp("--batch_" + batchid + "--\r\n");


            Payload.Yv("batchid", batchid);
            Payload.Yv("postdata", postdata.ToString());
            Payload.Yv("continueonerror", Connection.hb("ContinueOnError"));
            WriteODataVersion(Payload);
            Payload.Yv("parentType", "Singleton");

            ParameterSet[] result = context.bT(new ExecuteBatchCommand(), Payload);

            ColumnInfo[] outCols = null;
            string[] outNames = null;
            // In id-URL mode the single Id output reads 'entry:id' from each result. Otherwise
            // each propMapping key is read from the result as 'properties:' plus the key, into a
            // column created from propMapping.c(key).
            if (UseIdUrl)
            {
                outCols = new ColumnInfo[1];
                outNames = new string[1];
                outCols[0] = new ColumnInfo("Id", 16, 2000);
                outNames[0] = "entry:id";
            }
            else
            {
                outCols = new ColumnInfo[propMapping.y()];
                outNames = new string[propMapping.y()];
                FieldEnumerator etr = propMapping.s();
                int i = 0;
                while (etr.JS())
                {
                    string key = (String)etr.JK();
                    outNames[i] = "properties:" + key;
                    outCols[i++] = new ColumnInfo(propMapping.c(key), 16, 255);
                }
            }

            try
            {
                // Failures while preparing or writing LastResultInfo surface as ODataException
                // with an empty first argument and ExceptionHelper.N(ex) as the second.
                client.y("LastResultInfo");
                client.V(outCols);
            }
            catch (Exception ex)
            {
                throw new ODataException("", ExceptionHelper.N(ex));
            }

            // Unlike the delete path, output values come from the batch result itself rather than
            // from what was sent.
            for (int rowI = 0; rowI < result.Length; rowI++)
            {
                ParameterSet output_row = result[rowI];
                ParameterSet cd_output_row = Context.re();
                string od_err = output_row.rY("error_message");

                cd_output_row.Yv("ErrorMessage", od_err);
                // Success is 'True' or 'False' by the UV test of error_message, which is copied as
                // is to ErrorMessage.
                cd_output_row.Yv("Success", StringUtil.UV(od_err) ? "True" : "False");

                for (int j = 0; j < outNames.Length; j++) 
                {
                    if (!StringUtil.UV(outNames[j])) 
                    {
                        cd_output_row.Yv(outCols[j].D(), output_row.rY(outNames[j]));
                    }
                }

                try
                {
                    client.x("LastResultInfo", cd_output_row);
                }
                catch (Exception ex)
                {
                    throw new ODataException("", ExceptionHelper.N(ex));
                }
            }

            try
            {
                // The source restUrl goes to client.y only after all results are written.
                client.y(restUrl);
            }
            catch (Exception ex)
            {
                throw new ODataException("", ExceptionHelper.N(ex));
            }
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
    }
}
