/*
 * Wraps an ADO.NET DbConnection chosen from connection settings and exposes it through the LvL
 * operations: open and close, schema listings, queries, non-queries and batch inserts. The
 * constructor first reads the driver keys from the base settings. It then picks a provider
 * factory: a named ADO.NET provider, a provider loaded from an assembly next to the DSN's driver,
 * or ODBC as the fallback. Schema listings go through GetSchema and SchemaTableReader, and the
 * catalog and schema lists are cached in fields after the first call. MM builds a
 * BatchInsertWriter on an adapter from the same factory, sized by any BatchSize found in the DSN.
 */
namespace syleto
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Reflection;
    using System.Text;

    internal class DbProviderConnection : LvL
    {
        private DbConnection connection;

        private string providerFactory;

        private string providerAssembly;

        private string driverName;

        private string platform;

        private string driverType;

        private string connectionString;

        private DbProviderFactory factory;

        private string[] catalogs;
        private CC[] schemas;

        /// <summary>
        /// -1 means no BatchSize was found, and MM then leaves the adapter's UpdateBatchSize
        /// untouched.
        /// </summary>
        private int batchSize = -1;

        public DbProviderConnection(string name, string settings, string protocol)
            : base(name, settings)
        {
            // LoadSettings must run first, because CreateFactory reads the driverType, driverName
            // and platform values that it fills.
            this.LoadSettings();
            this.CreateFactory();

            if (this.factory != null)
            {
                this.connection = this.factory.CreateConnection();
                // A connection type with a public instance Config method receives the protocol
                // setting before the connection string is assigned; other types skip this step.
                MethodInfo configMethod = this.connection.GetType().GetMethod("Config", BindingFlags.Instance | BindingFlags.Public);
                if (configMethod != null)
                {
                    configMethod.Invoke(this.connection, new object[] { "SqlBrokerDaemonProtocol=" + protocol });
                }
                this.connection.ConnectionString = this.connectionString;
            }
            else
            {
                throw ResourceMessages.CreateError("The DbProviderFactory can't be instantiated with {0}, {1}.", name, new object[] { settings });
            }
        }

        private void LoadSettings()
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            // Keys are looked up with ProviderFactoryHelper.GetValue, and any key that is absent
            // leaves an empty string.
            builder.ConnectionString = this.n;
            this.providerFactory = ProviderFactoryHelper.GetValue(builder, ProviderFactoryKey, "");
            this.providerAssembly = ProviderFactoryHelper.GetValue(builder, ProviderAssemblyKey, "");
            this.driverName = ProviderFactoryHelper.GetValue(builder, DriverNameKey, "");
            this.driverType = ProviderFactoryHelper.GetValue(builder, DriverTypeKey, "");
            this.platform = ProviderFactoryHelper.GetValue(builder, PlatformKey, "");
        }

        private void CreateFactory()
        {
            // For the ADO.NET driver type, the driver name serves as the provider's invariant name
            // and cwg is used unchanged as the connection string.
            if (ib.dk(AdoNetDriverType, this.driverType))
            {
                this.factory = ProviderFactoryHelper.GetFactory(this.driverName);
                this.connectionString = this.cwg;
            }
            else
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = this.cwg;
                // Other driver types are resolved through the DSN named in cwg, whose settings
                // ProviderFactoryHelper.ReadDsn returns.
                string dsn = (string)builder["DSN"];
                DbConnectionStringBuilder dsnSettings = ProviderFactoryHelper.ReadDsn(this.platform, dsn);

                object size = null;
                // A top-level BatchSize wins; otherwise it is looked for inside the Other value,
                // which is itself parsed as a connection string. For example,
                // Other=BatchSize=50;Timeout=10 with no top-level key gives batchSize 50.
                // int.Parse throws on a non-numeric value.
                if (dsnSettings.ContainsKey("BatchSize"))
                {
                    size = dsnSettings["BatchSize"];
                }
                else if (dsnSettings.ContainsKey("Other"))
                {
                    object other = dsnSettings["Other"];
                    if (other != null)
                    {
                        DbConnectionStringBuilder otherSettings = new DbConnectionStringBuilder();
                        otherSettings.ConnectionString = (string)other;
                        if (otherSettings.ContainsKey("BatchSize"))
                        {
                            size = otherSettings["BatchSize"];
                        }
                    }
                }

                if (size != null)
                {
                    this.batchSize = int.Parse(size.ToString());
                }

                string driver = (string)dsnSettings["DRIVER"];
                string driverPath = driver;
                // The normalized driver path is used only when ib.O accepts it; otherwise the
                // DSN's DRIVER value is kept.
                string normalizedPath = ProviderFactoryHelper.NormalizeDriverPath(driver);
                if (ib.O(normalizedPath))
                {
                    driverPath = normalizedPath;
                }

                string driverFile = ib.E(driverPath);
                // Only a driver file whose name contains this marker gets a provider loaded from
                // an assembly beside it. Any other driver, or a load that yields no factory, falls
                // through to ODBC below.
                if (driverFile.IndexOf("CData") != -1)
                {
                    this.factory = ProviderFactoryHelper.LoadCDataFactory(driverPath);
                    if (this.factory != null)
                    {
                        DbConnectionStringBuilder providerSettings = this.factory.CreateConnectionStringBuilder();
                        // DSN values are copied only for keys that the provider's own builder
                        // lists, so DSN keys it does not know are dropped.
                        foreach (string key in providerSettings.Keys)
                        {
                            object value = null;
                            if (dsnSettings.TryGetValue(key, out value))
                            {
                                providerSettings[key] = value;
                            }
                        }

                        StringBuilder persisted = new StringBuilder();
                        // Keys starting with _persist are kept by prefixing them to the provider's
                        // Other value. For example, _persist_a=1 with Other x=y gives
                        // _persist_a=1;x=y.
                        foreach (string key in dsnSettings.Keys)
                        {
                            if (key.StartsWith("_persist"))
                            {
                                persisted.Append(key + "=" + dsnSettings[key] + ";");
                            }
                        }

                        if (persisted.Length > 0)
                        {
                            providerSettings["Other"] = string.Concat(persisted.ToString(), providerSettings["Other"]);
                        }
                        this.connectionString = providerSettings.ConnectionString;
                    }
                }

                if (null == this.factory)
                {
                    // The ODBC fallback uses cwg as the connection string, not the DSN settings
                    // read above.
                    this.factory = ProviderFactoryHelper.GetOdbcFactory();
                    this.connectionString = this.cwg;
                }
            }
        }

        public override void MG()
        {
            this.connection.Open();
        }

        public override void MD()
        {
            this.connection.Close();
        }

        public override Cp[] Ir(string catalog, string schema)
        {
            Cp[] tables = new Cp[0];
            if (this.connection != null)
            {
                // ib.Md is applied to catalog and schema before they become GetSchema
                // restrictions. The table-name restriction stays null so that all names are
                // listed.
                DataTable schemaTable = this.connection.GetSchema("Tables", new string[] {ib.Md(catalog), ib.Md(schema),
							null, "BASE TABLE" });
                // Providers that name base tables "TABLE" (SQLite among them) list none under
                // "BASE TABLE"; they are asked again under their own name.
                if (schemaTable.Rows.Count == 0)
                {
                    schemaTable = this.connection.GetSchema("Tables", new string[] { ib.Md(catalog), ib.Md(schema), null, "TABLE" });
                }
                // Every row is tagged TABLE, whichever of the two requests produced it.
                tables = SchemaTableReader.ToTables(schemaTable, "TABLE");
            }
            return tables;
        }

        public override Cp[] IL(string catalog, string schema)
        {
            Cp[] views = new Cp[0];
            if (this.connection != null)
            {
                DataTable schemaTable = this.connection.GetSchema("Tables", new string[] {ib.Md(catalog), ib.Md(schema),
							null, "VIEW" });
                views = SchemaTableReader.ToTables(schemaTable, "VIEW");
            }
            return views;
        }

        public override CA[] qG(string catalog, string schema, string table)
        {
            CA[] columns = new CA[0];
            if (this.connection != null)
            {
                try
                {
                    DataTable schemaTable = this.connection.GetSchema("Columns",
                        new string[] { ib.Md(catalog), ib.Md(schema), ib.Md(table) });
                    columns = SchemaTableReader.ToColumns(schemaTable);
                }
                catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is NotImplementedException)
                {
                    // A provider without the Columns collection (ODBC under Mono) describes the
                    // table through the schema of an empty result.
                    DbCommand command = this.connection.CreateCommand();
                    // WHERE 1=0 returns no rows, so only the result's schema is read. KeyInfo asks
                    // the provider to include key and base-table details in that schema.
                    command.CommandText = "SELECT * FROM " + table + " WHERE 1=0";
                    using (DbDataReader reader = command.ExecuteReader(CommandBehavior.KeyInfo))
                    {
                        columns = SchemaTableReader.ToResultColumns(reader.GetSchemaTable());
                    }
                }
            }
            return columns;
        }

        public override Nv qs(Qy query, CQ parameters, int option)
        {
            DbCommand command = this.connection.CreateCommand();
            if (query.J() == Sb.G)
            {
                command.CommandType = CommandType.StoredProcedure;
            }

            // The text comes from the AJ writer, set up with its own i() settings, when the query
            // carries E(); otherwise p() is used as given.
            if (query.E() != null)
            {
                AJ writer = AJ.J();
                Gb writerSettings = writer.i();
                writer.eU(writerSettings);
                command.CommandText = writer.eM(query.E());
            }
            else
            {
                command.CommandText = query.p();
            }

            if (parameters != null)
            {
                dmv<CH> items = parameters.C();
                try
                {
                    while (items.MoveNext())
                    {
                        CH item = items.Current;
                        ParameterDirection direction = ParameterDirection.Input;
                        // Values of a() other than 0, 1 and 2 keep the Input direction set above.
                        switch (item.a())
                        {
                            case 0:
                                direction = ParameterDirection.Input;
                                break;
                            case 1:
                                direction = ParameterDirection.Output;
                                break;
                            case 2:
                                direction = ParameterDirection.InputOutput;
                                break;
                        }
                        DbParameter parameter = command.CreateParameter();
                        // S() is cast straight to DbType, so it must hold one of that enum's
                        // numeric values.
                        parameter.DbType = (DbType)item.S();
                        parameter.Direction = direction;
                        parameter.ParameterName = item.y();
                        parameter.Value = item.R();

                        command.Parameters.Add(parameter);
                    }
                }
                finally
                {
                    // The enumerator is disposed even if creating or adding a parameter throws.
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }
            }
            // The reader stays open inside the returned iHS, so the command and connection remain
            // in use until the caller finishes with it.
            DbDataReader reader = command.ExecuteReader();
            Nv result = new iHS(reader);

            return result;
        }

        public override int II(Qy query, CQ parameters)
        {
            DbCommand command = this.connection.CreateCommand();
            if (query.E() != null)
            {
                // For writer-built text, fk.d runs on the query and parameters first and writer
                // setting W is turned on. For raw text, fk.S produces the command text from p()
                // and the parameters. Neither branch attaches DbParameter objects.
                fk.d(query, parameters, new string[0]);
                AJ writer = AJ.J();
                Gb writerSettings = writer.i();
                writerSettings.W(true);
                writer.eU(writerSettings);
                command.CommandText = writer.eM(query.E());
            }
            else
            {
                command.CommandText = fk.S(query.p(), parameters);
            }

            // The provider's affected-row count is returned as is.
            int affected = command.ExecuteNonQuery();
            int result = affected;

            return result;
        }

        public override Nv IY(Qy query, CQ parameters)
        {
            // Shares qs, passing option 0.
            Nv result = this.qs(query, parameters, 0);
            return result;
        }

        public override void Mo()
        {
            // Only the GetSchema round trip takes place; the table list is discarded.
            this.Ir(null, null);
        }

        public override Qy Ic(Qy query, CQ parameters)
        {
            iGp checker = new iGp();
            // The query is passed to iGp.W and returned unchanged, so any effect comes from W
            // itself, such as an exception.
            checker.W(query);
            Qy result = query;
            return result;
        }

        public override Cr[] qD(string catalog, string schema, string procedure)
        {
            Cr[] procedureParameters = new Cr[0];
            if (this.connection != null)
            {
                // Unlike the other listings, catalog, schema and procedure go to GetSchema as
                // given, without ib.Md.
                DataTable schemaTable = this.connection.GetSchema(Lui.B, new string[] { catalog, schema, procedure });
                procedureParameters = SchemaTableReader.ToProcedureParameters(schemaTable);
            }
            return procedureParameters;
        }

        public override string[] Ms()
        {
            string[] result;
            // Catalogs are cached after the first call, and building them from tables alone also
            // fills the schema cache.
            if (this.catalogs != null)
            {
                result = this.catalogs;
            }
            else
            {
                Cp[] tables;
                tables = this.Ir(null, null);
                this.schemas = SchemaTableReader.ToSchemas(tables);
                this.catalogs = SchemaTableReader.ToCatalogs(tables);
                result = this.catalogs;
            }
            return result;
        }

        public override CC[] sM(string catalog)
        {
            CC[] result;
            // Schemas are built from tables and views merged through mX. If Ms has already filled
            // the cache from tables alone, that cache is reused and view-only schemas are not
            // added.
            if (this.schemas == null)
            {
                Cp[] tables = this.Ir(null, null);
                Cp[] views = this.IL(null, null);
                mX tableSet = new mX(tables);
                mX viewSet = new mX(views);
                mX allSet = new mX();
                allSet.C(tableSet);
                allSet.C(viewSet);
                Cp[] all = allSet.l().u();
                this.schemas = SchemaTableReader.ToSchemas(all);
                this.catalogs = SchemaTableReader.ToCatalogs(all);
            }

            System.Collections.ArrayList matches;
            // A null catalog returns the cached array itself. Otherwise, schemas whose b() matches
            // the catalog by ib.dk are copied into a new array.
            if (catalog == null)
            {
                result = this.schemas;
            }
            else
            {
                matches = new System.Collections.ArrayList();

                for (int index = 0; index < this.schemas.Length; ++index)
                {
                    CC schema = this.schemas[index];
                    if (ib.dk(schema.b(), catalog))
                    {
                        matches.Add(schema);
                    }
                }

                result = (CC[])matches.ToArray(typeof(CC));
            }

            return result;
        }

        public override CJ[] IA(string catalog, string schema)
        {
            CJ[] routines = new CJ[0];
            if (this.connection != null)
            {
                DataTable schemaTable = this.connection.GetSchema(Lui.e, new string[] { ib.Md(catalog), ib.Md(schema) });
                routines = SchemaTableReader.ToRoutines(schemaTable);
            }
            return routines;
        }

        public override Xb MM()
        {
            DbDataAdapter adapter = this.factory.CreateDataAdapter();
            // The DSN's BatchSize is applied only when one was found; the ADO.NET driver type
            // never sets it.
            if (this.batchSize != -1)
            {
                adapter.UpdateBatchSize = this.batchSize;
            }
            // The insert command starts empty, and BatchInsertWriter fills its text and parameters
            // on the first row.
            adapter.InsertCommand = this.connection.CreateCommand();

            Xb writer = new BatchInsertWriter(adapter);
            return writer;
        }

        /// <summary>
        /// Setting key names, matched through ProviderFactoryHelper.GetValue with ib.dk.
        /// </summary>
        private static readonly string ProviderFactoryKey = "ProviderFacotry";
        private static readonly string ProviderAssemblyKey = "ProviderAssembly";
        private static readonly string DriverTypeKey = "DriverType";
        private static readonly string PlatformKey = "Platform";
        public static readonly string DriverNameKey = "DriverName";
        private static readonly string AdoNetDriverType = "ADO.NET";
        private static readonly string OdbcDriverType = "ODBC";
    }
}
