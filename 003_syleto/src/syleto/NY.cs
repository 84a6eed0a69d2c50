using System;
using System.Data;
using System.Data.SqlTypes;
using System.Text;
using System.Data.Common;
using System.ServiceProcess;
using System.Management;
namespace syleto
{
    class Ny : iJ
    {
        string identityColumn;
        /// <summary>
        /// Set by qr from ais.Database; empty names are rejected there.
        /// </summary>
        string databaseName;
        public override string[] qw()
        {
            N();
            d("Invoking getCatalogs()", iJ.aij);
            d("Single Catalog:" + databaseName, iJ.aij);

            return new string[] { 
                databaseName    
                };
        }


        public override CC[] qP(string schema)
        {
            N();

            d(ib.dr("Invoking getSchemas({0})", schema), aij);

            // All schemata are read; the requested schema is applied afterwards by b.
            NE rows = new NE(g("select catalog_name as TABLE_CATALOG, schema_name as TABLE_SCHEMA from information_schema.schemata", null));

            CC[] schemas = this.b(rows, schema);
            return schemas;
        }

        public override CJ[] wq(string catalog, string schema)
        {
            N();
            d(ib.dr("Invoking getProcedures({0}, {1})", catalog, schema), iJ.aij);

            // The catalog is returned as NULL and every row is labelled Function. Remarks come
            // from pg_description when a matching entry exists.
            string sq = "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type " +
            " FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p " +
            " LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid) " +
            " LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc') " +
            " LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog') " +
            " WHERE p.pronamespace=n.oid ";
            CQ parameters = null;
            // The schema filter uses LIKE, so patterns such as public% work. With no schema, no
            // parameters are sent.
            if (!string.IsNullOrEmpty(schema))
            {
                sq = sq + " AND n.nspname LIKE @schema ";
                parameters = new CQ();
                parameters.Add(new CH("schema", schema));
            }
            sq = sq + " ORDER BY specific_schema, specific_name ";

            NE rows = new NE(g(sq, parameters));

            CJ[] procedures = M(rows, catalog, schema);


            return procedures;
        }


        public override Cr[] c(string catalog, string schema, string procedure)
        {
            N();
            d(ib.dr("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), iJ.aij);

            // The catalog filter is the connection's database, not the catalog argument.
            string sql = "select information_schema.PARAMETERS.ordinal_position as ordinal_position, information_schema.PARAMETERS.specific_catalog as specific_catalog, information_schema.PARAMETERS.specific_schema as specific_schema, information_schema.PARAMETERS.parameter_mode as parameter_mode, information_schema.PARAMETERS.parameter_name as parameter_name, information_schema.PARAMETERS.data_type as data_type, information_schema.routines.routine_name as specific_name from information_schema.PARAMETERS LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name Where information_schema.PARAMETERS.specific_catalog = @catalog";

            CQ parameters = new CQ();
            parameters.Add(new CH("catalog", databaseName));


            // The schema and procedure filters are added only when given, each with LIKE.
            if (!ib.TO(schema))
            {
                sql += " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
                parameters.Add(new CH("schema", schema));

            }

            if (!ib.TO(procedure))
            {
                sql += " AND information_schema.routines.routine_name LIKE @procedure ";
                parameters.Add(new CH("procedure", procedure));

            }

            NE rows = new NE(g(sql, parameters));

            Cr[] result = o(rows, catalog, schema, procedure);

            return result;
        }

        public override CA[] I(string catalog, string schema, string table)
        {
            N();
            d(ib.dr("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), iJ.aij);
            // Keys are fetched and identityColumn is set before the rows are handed to i.
            diu<string> primaryKeys = o(catalog, schema, table);

            identityColumn = GetIdentityColumn(table);
            // The Columns collection is restricted by catalog, schema and table, in that order.
            NE columns = new NE(ais.GetSchema("Columns", new string[] {
                        catalog, schema, table}));

            CA[] result = i(columns, primaryKeys, catalog, schema, table);

            return result;
        }


        /// <summary>
        /// Returns an empty list when ib.TO holds for the table. Otherwise one row per key column
        /// of the table's primary index, in key order, goes to C. A null schema matches every
        /// schema through the "is null" test, and query failures are rethrown as LC.
        /// </summary>
        public override diu<string> o(string catalog, string schema, string table)
        {
            d(ib.dr("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema, table), aij);

            diu<string>
                      primaryKeys = new diu<string>();
            
            if (ib.TO(table))
            {
                return primaryKeys;
            }

            N();

            // _pg_expandarray turns the index's column-number array into rows of (x, n): x is
            // joined to the attribute number and n is the position within the key.
            string sql = "SELECT n.nspname AS TABLE_SCHEM,   ct.relname AS TABLE_NAME, a.attname AS COLUMN_NAME,   (i.keys).n AS KEY_SEQ, ci.relname AS PK_NAME FROM pg_catalog.pg_class ct   JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid)   JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid)   JOIN (SELECT i.indexrelid, i.indrelid, i.indisprimary,              information_schema._pg_expandarray(i.indkey) AS keys         FROM pg_catalog.pg_index i) i     ON (a.attnum = (i.keys).x AND a.attrelid = i.indrelid)   JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid) WHERE true ";

            sql += " AND (n.nspname=@schema or @schema is null) ";

            sql += " AND ct.relname = @table " + " AND i.indisprimary " +
                    " ORDER BY table_name, pk_name, key_seq";

            NE keys = null;

            CQ parameters = new CQ();
            parameters.Add(new CH("schema", schema));
            parameters.Add(new CH("table", table));

            try
            {

                keys = new NE(g(sql, parameters));

            }
            catch (Exception ex)
            {
                throw new LC("GetPrimaryKeysMetaData", dHQ.R(ex));
            }
            finally
            {
                if (keys != null)
                {
                    keys.b();
                }
            }

            return C(keys, catalog, schema, table);
        }




        protected internal override string qI()
        {
           
                return "PostGreSQL";
            
        }

        /// <summary>
        /// Ignores its arguments and returns iO.y for an empty name.
        /// </summary>
        protected internal override iO F(string key, string value, dNk<string, string> settings)
        {
          iO connection = iO.y("");
            return connection;
        }
        /// <summary>
        /// Runs the base setup first, then reads the database name; an empty name throws through H.
        /// </summary>
        public override void qr()
        {
            base.qr();
            
                databaseName = ais.Database;
                if (ib.TO(databaseName))
                {
                    throw H("The database name is empty.");
                }

        }

        protected internal override NL qY()
        {
            return new NL(true, true);
        }

        /// <summary>
        /// Both catalog lookups report the connection's database regardless of the row.
        /// </summary>
        protected internal override string qk(NE reader)
        {
            return databaseName;
        }

        protected internal override string qB(NE reader)
        {
            return databaseName;
        }

        /// <summary>
        /// Sets the value directly as CommandTimeout, which ADO.NET counts in seconds.
        /// </summary>
        protected internal override void wL(DbCommand command, int timeout)
        {
           command.CommandTimeout = timeout;
        }

        /// <summary>
        /// Host and port are required and throw LC when empty. Database, userid and password are
        /// added only when non-empty, with the user under the key UserName. Example: host db1 and
        /// port 5432 alone give Host=db1;Port=5432;.
        /// </summary>
        protected internal override string qv(dNk<string, string> settings)
        {

            dmO builder = new dmO();

            string host = settings.W("host");
            if ((host == null) || (host.Length <= 0))
            {
                throw new LC("PostgreSQL", "You must provide a server to connect.");
            }
            builder.Uj("Host=").Uj(host).Uj(";");

            String port = settings.W("port");
            if ((port == null) || (port.Length <= 0))
            {
                throw new LC("PostgreSQL", "To connect please provide a value for port.");
            }
            builder.Uj("Port=").Uj(port).Uj(";");

            String dataBase = settings.W("database");

            if ((dataBase != null) && (dataBase.Length > 0))
            {
                builder.Uj("Database=").Uj(dataBase).Uj(";");
            }

            String userid = settings.W("userid");

            if ((userid != null) && (userid.Length > 0))
            {
                builder.Uj("UserName=").Uj(userid).Uj(";");
            }

            String password = settings.W("password");
            if ((password != null) && (password.Length > 0))
            {
                builder.Uj("Password=").Uj(password).Uj(";");
            }
            return builder.ToString();

        }

        /// <summary>
        /// Starts from the base description and replaces it only for the identity column or a
        /// numeric data_type. Numeric columns get type name decimal and code 7. The identity column
        /// keeps its type but is rebuilt with isIdentity set. Every other value is copied from the
        /// base result.
        /// </summary>
        protected internal override CA r(NE reader, diu<string> primaryKeys, string catalog, string schema,
                                         string table)
        {
            CA column = base.r(reader, primaryKeys, catalog, schema, table);

            bool isNumeric = (ib.dk(reader.i("data_type"), "numeric"));

            bool isIdentity = ib.dk(column.E(), identityColumn);

            if (isIdentity || isNumeric)
            {
                string typeName = isNumeric ? "decimal" : column.LT();
                int typeCode = isNumeric ? 7 : column.O();

                column =
                    new CA(column.f(), column.T(), column.H(), column.N(), column.K(), column.J(), column.E(), column.d(), typeCode, column.g(), column.x(), column.Lf(), typeName,
                    column.LH(), column.LN(), column.LK(), column.LJ(), column.LE(), column.Ld(), isIdentity, column.Lm(), column.Lg(), column.Lx());
            }

            return column;

        }

        /// <summary>
        /// Returns the first column of a table with this name whose default starts with nextval(,
        /// as a serial column's default does; otherwise returns null. Only the table name is
        /// filtered, so same-named tables in other schemas also count. Failures are rethrown as LC,
        /// and the reader is closed in every case.
        /// </summary>
        private string GetIdentityColumn(string table)
        {
            string sql = "SELECT column_name, column_default FROM information_schema.columns WHERE table_name = @table";

            CQ parameters = new CQ();
            parameters.Add(new CH("table", table));
            System.Data.Common.DbDataReader reader = null;
           
            try
            {
                reader = g(sql, parameters);
                while (reader.Read())
                {
                    if (!reader.IsDBNull(1) && reader.GetString(1).StartsWith("nextval("))
                    {
                        return reader.GetString(0);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new LC("GetIdentityColumn", dHQ.R(ex));
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Example: column id and table orders give SELECT MAX(id) AS id FROM orders. Catalog and
        /// schema are not used, and the names are inserted as given.
        /// </summary>
        protected internal override string F(string column, string catalog, string schema, string table)
        {
     
               string sql =
                        "SELECT MAX({0}) AS {1} FROM {2}";

                return ib.dr(sql, column, column, table);
        }

        /// <summary>
        /// Matches postgresql or Npgsql through ib.dd; returns false when ib.TO holds.
        /// </summary>
        public static bool g(string provider)
        {
            return
                      (!ib.TO(provider))
                      && ((ib.dd(provider, "postgresql"))
                           || (ib.dd(provider, "Npgsql")));
        }

        /// <summary>
        /// Maps int2, int4 and int8 to their own codes; every other name uses the base mapping.
        /// </summary>
        protected internal override int qh(string typeName)
        {
            if (ib.dd(typeName, "int2"))
            {
                return 11;
            }
            else if (ib.dd(typeName, "int4"))
            {
                return 10;
            }
            else if (ib.dd(typeName, "int8"))
            {
                return 12;
            }
            return base.qh(typeName);
        }
    }
}
