/*
 * Supplies Oracle-specific behaviour to the iJ base. Metadata lookups for schemas, tables, views,
 * columns, procedures, parameters and primary keys are mostly answered from ais.GetSchema
 * collections, with direct SQL over ALL_CONSTRAINTS and ALL_CONS_COLUMNS for keys. Every result
 * reports the fixed catalog name "CData". qr copies two settings into fields the other methods
 * read, so it needs to run before them; until it does, table names are not truncated and
 * identifiers still go through ib.TU. qv assembles the connection string from a settings map, and
 * NameTruncator cuts long names to the configured maximum.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Data.SqlClient;
namespace syleto
{
    class NN : iJ
    {
        string identityColumn;
        /// <summary>
        /// Reads the table-name maximum (default -1) and the flag deciding whether identifiers go
        /// through ib.TU, then runs the base setup.
        /// </summary>
        public override void qr()
        {
            tableNameMaxSize = ib.S(T(Nf.A), -1);
            normalizeIdentifiers = ib.dk(T(Nf.n), iJ.q);
            base.qr();
        }
        public override string[] qw()
        {
            N();
            d("Invoking getCatalogs()", aij);
            d("Single Catalog:CData", aij);

            return new string[] { "CData" };
        }
        /// <summary>
        /// Only a null schema, or one matching "CData" by ib.dk, gets results; any other value
        /// returns an empty array. Otherwise every row of the Users collection becomes a schema
        /// under catalog "CData", named by its Name column, with no further filtering.
        /// </summary>
        public override CC[] qP(string schema)
        {
            N();
            schema = normalizeIdentifiers ? ib.TU(schema) : schema;

            d(ib.dr("Invoking getSchemas({0})", schema), aij);

            if ((schema != null) && !ib.dk(schema, "CData"))
            {
                return new CC[0];
            }

            DataTable users = ais.GetSchema("Users");

            CC[] schemas = new CC[users.Rows.Count];
            for (int n = 0; n < users.Rows.Count; n++)
            {
                DataRow r = users.Rows[n];
                schemas[n] = new CC("CData", r["Name"] as string, null);

            }
            return schemas;
        }
        /// <summary>
        /// Only normalizes the three names before delegating to the base implementation.
        /// </summary>
        public override CG[] Y(string catalog, string schema, string table) {
            catalog = normalizeIdentifiers ? ib.TU(catalog) : catalog;
            schema = normalizeIdentifiers ? ib.TU(schema) : schema;
            table = normalizeIdentifiers ? ib.TU(table) : table;
            return base.Y(catalog, schema, table);
        }
        public override CA[] I(string catalog, string schema, string table) {
            N();
            catalog = normalizeIdentifiers ? ib.TU(catalog) : catalog;
            schema = normalizeIdentifiers ? ib.TU(schema) : schema;
            table = normalizeIdentifiers ? ib.TU(table) : table;
            // The identity lookup uses the name before truncation, while the key and column
            // lookups below use the truncated one.
            identityColumn = GetIdentityColumn(table);
            // Example: with a maximum of 30, a 35-character name is cut to its first 30
            // characters. A maximum of zero or less leaves it untouched.
            if ((tableNameMaxSize > 0) && (table != null) && (table.Length > tableNameMaxSize)) {
                table = table.Substring(0, tableNameMaxSize);
            }

            d(ib.dr("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), aij);
            diu<string> primaryKeys = o(catalog, schema, table);

            // The Columns collection is restricted by owner and table; the rows and the key list
            // are then handed to i.
            NE columns = new NE(ais.GetSchema("Columns", new string[] {
                schema, table}));
            return i(columns, primaryKeys, catalog, schema, table);

        }
        public override CJ[] wq(string catalog, string schema)
        {
            N();
            catalog = normalizeIdentifiers ? ib.TU(catalog) : catalog;
            schema = normalizeIdentifiers ? ib.TU(schema) : schema;
            d(ib.dr("Invoking getProcedures({0}, {1})", catalog, schema), aij);

            // Restricts the Procedures collection by owner only. Each row yields one entry under
            // catalog "CData", with OWNER as schema and OBJECT_NAME as name.
            DataTable rows = ais.GetSchema("Procedures", new string[] { schema });

            CJ[] procedures = new CJ[rows.Rows.Count];
            for (int n = 0; n < rows.Rows.Count; n++)
            {
                DataRow row = rows.Rows[n];

                procedures[n] = new CJ("CData", (String)row["OWNER"],
                    (String)row["OBJECT_NAME"],
                    null, null, null);

                d(ib.dr("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", procedures[n].i(), procedures[n].E(), procedures[n].p()), aij);
            }
            d("Success getProcedures. Count:" + procedures.Length, aij);
            return procedures;
        }
        public override Cr[] c(string catalogName, string schemaName, string procedureName)
        {
            N();
            catalogName = normalizeIdentifiers ? ib.TU(catalogName) : catalogName;
            schemaName = normalizeIdentifiers ? ib.TU(schemaName) : schemaName;
            procedureName = normalizeIdentifiers ? ib.TU(procedureName) : procedureName;
            d(ib.dr("Invoking getProcedureParameters({0}, {1}, {2})", catalogName, schemaName, procedureName), aij);

            DataTable rows = ais.GetSchema("ProcedureParameters", new string[]{
                                        schemaName, procedureName});
            Cr[] parameters = new Cr[rows.Rows.Count];

            for (int n = 0; n < rows.Rows.Count; n++)
            {

                DataRow row = rows.Rows[n];

                String catalog = "CData";
                String owner = (String)row["OWNER"];
                String objectName = (String)row["OBJECT_NAME"];
                String argumentName = (String)row["ARGUMENT_NAME"];
                int type = qh((string)row["DATA_TYPE"]);
                // A missing DATA_LENGTH becomes 2000 and a missing RADIX becomes 0, which is
                // passed as the numeric precision.
                int length = row["DATA_LENGTH"] == System.DBNull.Value ? 2000
                        : Convert.ToInt32(row["DATA_LENGTH"]);
                int direction = J((String)row["IN_OUT"]);
                int numericPrecision = row["RADIX"] == System.DBNull.Value ? 0
                        : Convert.ToInt32(row["RADIX"]);

                // The qualified name takes the form [CData].[owner].[object].[@argument], and
                // POSITION gives the ordinal.
                parameters[n] = new Cr(
                        Convert.ToInt32(row["POSITION"]),
                        ib.dr("[{0}].[{1}].[{2}].[@{3}]", catalog, owner,
                                objectName, argumentName), catalog, owner,
                        objectName, argumentName, direction, type, length,
                        Luf.V(type, length), numericPrecision, false,
                        iJ.E(type), null, null);

                String debugMsg = "SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}";
                d(ib.dr(debugMsg, parameters[n].p(), parameters[n].d(), parameters[n].V(), "" + parameters[n].W()), aij);
            }
            d("Success getProcedureParameters. Count:" + parameters.Length, aij);
            return parameters;
        }

        /// <summary>
        /// Returns an empty list when ib.TO holds for the table. Otherwise reads the PrimaryKeys
        /// collection and stops at the first row with a constraint name, returning what C makes of
        /// that constraint's ALL_CONS_COLUMNS rows. When no row has a constraint name, the result
        /// is an empty list.
        /// </summary>
        public override diu<string> o(string catalog, string schema, string table)
        {
            d(ib.dr("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema, table), aij);
            diu<string> pk = new diu<string>();

            if (ib.TO(table))
            {
                return pk;
            }

            N();

            NE keys = new NE(ais.GetSchema("PrimaryKeys", new String[]{
                                    schema, table}));
            // Each filter value is bound twice because the query uses it twice: once for equality
            // and once in an "is null" test. A null owner or table name therefore drops that
            // condition. The constraint slots start null and are filled at positions 4 and 5
            // below.
            CQ parameters = new CQ();
            parameters.Add(new CH("OWNER1", schema));
            parameters.Add(new CH("OWNER2", schema));
            parameters.Add(new CH("TABLE_NAME1", table));
            parameters.Add(new CH("TABLE_NAME2", table));
            parameters.Add(new CH("CONSTRAINT_NAME1", null));
            parameters.Add(new CH("CONSTRAINT_NAME2", null));

            while (keys.T())
            {
                string constraintName = keys.i("CONSTRAINT_NAME");
                if (!ib.TO(constraintName))
                {
                    parameters[4].u(constraintName);
                    parameters[5].u(constraintName);
                    return C(new NE(g(
                            "select * from ALL_CONS_COLUMNS where (OWNER=:OWNER1 or :OWNER2 is null) and (TABLE_NAME=:TABLE_NAME1 or :TABLE_NAME2 is null) and (CONSTRAINT_NAME=:CONSTRAINT_NAME1 or :CONSTRAINT_NAME2 is null)",
                            parameters)), catalog, schema, table);
                }
            }

            return new diu<string>();
        }

        /// <summary>
        /// Chooses the Tables or Views collection by isTable, restricted by owner, and lets U
        /// convert the rows.
        /// </summary>
        protected internal override Cp[] G(string catalog, string schema, bool isTable)
        {
            catalog = normalizeIdentifiers ? ib.TU(catalog) : catalog;
            schema = normalizeIdentifiers ? ib.TU(schema) : schema;
            N();
            d(ib.dr("Invoking getTables({0}, {1})", catalog, schema), aij);

            NE rows = new NE(
                    ais.GetSchema(isTable ? "Tables" : "Views", new string[]{
                                    schema}));

            Cp[] tables = U(rows, catalog, schema, isTable);
            return tables;
        }
        protected internal override string qI()
        {
            return "Oracle";
        }
        /// <summary>
        /// Ignores its arguments and returns the result of iO.y for the Oracle client name.
        /// </summary>
        protected internal override iO F(string key, string value, dNk<string, string> settings)
        {
            iO conn = iO.y("Oracle.DataAccess.Client");
            return conn;

        }
        /// <summary>
        /// Passes the configured table-name maximum on, so names are cut to the same length as in
        /// I.
        /// </summary>
        protected internal override NL qY()
        {
            return new NameTruncator(tableNameMaxSize, false, true);
        }
        /// <summary>
        /// The catalog is fixed to "CData" whatever the row holds.
        /// </summary>
        protected internal override string qk(NE reader)
        {
            return "CData";
        }
        /// <summary>
        /// The schema comes from the row's OWNER column.
        /// </summary>
        protected internal override string qn(NE reader)
        {
            return reader.i("OWNER");
        }
        /// <summary>
        /// Builds a semicolon-separated connection string. The user comes from "user", falling back
        /// to "userid"; user and password are skipped when empty.
        /// </summary>
        protected internal override string qv(dNk<string, string> settings)
        {

            dmO builder = new dmO();

            string user = settings.W("user");
            if ((user == null) || (user.Length <= 0))
            {
                user = settings.W("userid");
            }

            if ((user != null) && (user.Length > 0))
            {
                builder.Uj("User Id=").Uj(user).Uj(";");
            }

            String password = settings.W("password");
            if ((password != null) && (password.Length > 0))
            {
                builder.Uj("Password=").Uj(password).Uj(";");
            }

            /* 'DataSource' will override all hostname, servicename, sid if present */
            String dataSource = settings.W("datasource");
            if ((dataSource != null) && (dataSource.Length > 0))
            {
                /* overrides host,servicename,sid etc.. */
                builder.Uj("Data Source=").Uj(dataSource).Uj(";");
            }
            else
            {
                /* if there is no datasource, then we need to construct from pieces */

                String host = settings.W("server");
                // Without a data source, server, protocol and port are each required, and an empty
                // one throws LC.
                if ((host == null) || (host.Length <= 0))
                {
                    throw new LC("Oracle",
                            "To connect please provide a value for host.");
                }
                String protocol = settings.W("protocol");
                if ((protocol == null) || (protocol.Length <= 0))
                {
                    throw new LC("Oracle",
                            "To connect please provide a value for protocol.");
                }
                String port = settings.W("port");
                if ((port == null) || (port.Length <= 0))
                {
                    throw new LC("Oracle",
                            "To connect please provide a value for port.");
                }
                String serviceName = settings.W("servicename");
                String sid = settings.W("sid");
                // At least one of servicename and sid must be non-empty; when both are set, the
                // service name is used.
                if (((serviceName == null) || (serviceName.Length <= 0))
                        && ((sid == null) || (sid.Length <= 0)))
                {
                    throw new LC("Oracle",
                            "To connect please provide a value for ServiceName or SID.");
                }

                // Example: protocol TCP, host db, port 1600 and service name SVC give
                // (DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=db)(PORT=1600))(CONNECT_DATA=(SERVICE_NAME=SVC))).
                string template = "(DESCRIPTION=(ADDRESS=(PROTOCOL={0})(HOST={1})(PORT={2}))(CONNECT_DATA=({3})))";
                String srvce = "";
                if ((serviceName != null) && (serviceName.Length > 0))
                {
                    srvce = "SERVICE_NAME=" + serviceName;
                }
                else
                {
                    srvce = "SID=" + sid;
                }
                // This piece ends without a semicolon; the integrated-security text below begins
                // with its own.
                builder.Uj("Data Source=").Uj(ib.dr(template, protocol, host, port, srvce));
            }

            var integratedSecurity = settings.W("integratedsecurity");
            // Integrated security is added only when ib.J reads the setting as true, with false as
            // the fallback.
            if ((integratedSecurity != null) &&
                (integratedSecurity.Length >= 0) &&
                (ib.J(integratedSecurity, false)))
            {
                builder.Uj(";Integrated Security=yes;");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds one column description from a Columns row. OWNER and TABLE_NAME fall back to the
        /// requested schema and table, and a missing LENGTH becomes 2000. ID, PRECISION and SCALE
        /// read as -1 when missing. The primary-key flag comes from primaryKeys.Contains on the
        /// column name.
        /// </summary>
        protected internal override CA r(NE reader, diu<string> primaryKeys, string catalog, string schema,
                                         string table)
        {


            string catalogName = catalog;
            String owner = reader.u("OWNER", schema);
            String tableName = reader.u("TABLE_NAME", table);
            String columnName = reader.i("COLUMN_NAME");
            int typeCode = qh(reader.i("DATATYPE"));
            int length = reader.d("LENGTH", 2000);
            // The text from wr is stored through extra.H under the key isSearchable.
            string searchable = wr(-99, reader.i("DATATYPE"));
            dmW extra = new dmW();
            extra.H("isSearchable", searchable);
            CA column = new CA(reader.E("ID"), ib.dr("[{0}].[{1}].[{2}].[{3}]", catalogName, owner, tableName, columnName),
                    catalogName, owner, tableName, null, columnName, null, typeCode, length, Luf.V(reader.E("PRECISION"), length), reader.E("SCALE"),
                    iJ.E(typeCode), false, true, false, ib.J(reader.i("NULLABLE"), false), false,
                    primaryKeys.Contains(columnName), false, null, null, extra);
            return column;
        }
        /// <summary>
        /// Returns the first column, by position, of a primary-key constraint on a table with this
        /// name, or null when there is none. Only the table name is filtered, so a same-named table
        /// of any owner can match. Any failure is rethrown as LC, and the reader is closed in every
        /// case.
        /// </summary>
        private string GetIdentityColumn(string table)
        {
            String find = "SELECT cols.column_name, cols.position\nFROM all_constraints cons, all_cons_columns cols\nWHERE cols.table_name = :TABLE_NAME\nAND cons.constraint_type = 'P'\nAND cons.constraint_name = cols.constraint_name\nAND cons.owner = cols.owner\nORDER BY cols.table_name, cols.position";

            CQ parameters = new CQ();
            parameters.Add(new CH("TABLE_NAME", table));
            System.Data.Common.DbDataReader reader = null;
            try
            {
                reader = g(find, parameters);
                if (reader.Read())
                {
                    return reader.GetString(0);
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
        protected internal override int qh(string typeName)
        {
            // The pattern is not anchored, so upper-cased names such as TIMESTAMP(6) or
            // TIMESTAMP(3) WITH TIME ZONE both map to 6. All other names use the base mapping.
            if (System.Text.RegularExpressions.Regex.IsMatch(typeName.ToUpper(), "TIMESTAMP\\([0-9]+\\)"))
            {
                return 6;
            }
            return base.qh(typeName);
        }
        /// <summary>
        /// Adjusts only Input and Output parameters; InputOutput and ReturnValue keep what the base
        /// produced. Output parameters are sent with a DBNull value.
        /// </summary>
        protected internal override DbParameter L(DbCommand cmd, CH parameter, Cr sp, int iNo, string szHeader)
        {
            DbParameter p = base.L(cmd, parameter, sp, iNo, szHeader);

            if (parameter.a() == ParameterDirection.Input ||
                parameter.a() == ParameterDirection.Output)
            {
                if (parameter.a() == ParameterDirection.Output)
                {
                    p.Value = DBNull.Value;
                }

                //Made 8000, to support Clob Support & to remove ORA 06502 : 6502 - character string buffer too small
                p.Size = 8000;
            }

            return p;
        }

        /// <summary>
        /// The name is read from table_name or view_name depending on isTable. The schema comes
        /// from OWNER combined with the requested schema through ib.p.
        /// </summary>
        protected internal override Cp Y(NE reader, string catalog, string schema, bool isTable)
        {
            String name = null;
            String type = null;

            if (isTable)
            {
                name = reader.i("table_name");
                type = "TABLE";
            }
            else
            {
                name = reader.i("view_name");
                type = "VIEW";
            }

            return new Cp(catalog, ib.p(reader.i("OWNER"), schema), name, type, null, null, false, null);

        }
        protected internal override string c(NE reader, string catalog, string schema, string table)
        {
            return reader.i("COLUMN_NAME");
        }

        /// <summary>
        /// Matches "oracle database" or "Oracle.DataAccess.Client" through ib.dd; returns false
        /// when ib.TO holds for the input.
        /// </summary>
        public static bool C(string provider)
        {
            return (!ib.TO(provider))
                   &&
                   ((ib.dd(provider, "oracle database"))
                    || (ib.dd(provider, "Oracle.DataAccess.Client")))
               ;
        }

        private int tableNameMaxSize = -1;
        private bool normalizeIdentifiers = true;

        /// <summary>
        /// Applies the table-name maximum inside the NL rewriting overrides below.
        /// </summary>
        private sealed class NameTruncator : NL
        {
            private int maxLength = -1;
            public NameTruncator(int maxLength, bool i, bool j)
                : base(i, j)
            {
                this.maxLength = maxLength;
            }

            /// <summary>
            /// Only an HH item with a non-null Ie() whose name needs cutting is replaced. An SA
            /// item is rebuilt as SA around the shorter name. Other items are rebuilt as HH, using
            /// the four-argument form when Yr() is true so that R() is kept.
            /// </summary>
            protected override GO rq(GO item)
            {
                QG truncated = (item is HH) && (item.Ie() != null) ? Truncate(item.Ie()) : null;
                if (truncated != null)
                    item = (item is SA) ? new SA(truncated) : (item.Yr()) ?
                        new HH(truncated, item.V(), item.R(), item.IZ()) :
                        new HH(truncated, item.V(), item.IZ());

                return base.rq(item);
            }

            /// <summary>
            /// Uses the shortened name when Truncate produced one, otherwise the original.
            /// </summary>
            protected override QG rq(QG name)
            {
                QG truncated = Truncate(name);
                return truncated != null ? base.rq(truncated) : base.rq(name);
            }

            /// <summary>
            /// Returns null when no cut is needed: a maximum of zero or less, or an H() no longer
            /// than it. Example: a maximum of 30 and a 40-character H() give a copy whose H() is
            /// the first 30 characters. The fourth argument keeps l() when Q() is true, and
            /// otherwise carries the full original text.
            /// </summary>
            private QG Truncate(QG name)
            {
                return (this.maxLength > 0) && (name.H().Length > this.maxLength) ?
                    ((name.Q()) ? new QG(name.C(),
                             name.b(), name.H().Substring(0, this.maxLength), name.l(), name.p(), name.d(), name.T(),
                             name.W()) : new QG(name.C(),
                            name.b(), name.H().Substring(0, this.maxLength), name.H(), name.p(), name.d(), name.T(),
                            name.W())) : null;
            }

        }

    }

}
