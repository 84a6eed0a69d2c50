namespace syleto {

    /// <summary>
    /// Resolves the table a statement addresses against a schema: a table named without its
    /// schema is taken to be in the given one.
    /// </summary>
    internal sealed class LCT {

        private string schema;

        public LCT(string schemaName) {
            schema = schemaName;
        }

        public void W(Qy query) {
            Gv statement = query.E();
            QG table = statement == null ? null : statement.It();
            if (table != null && ib.TO(table.b()) && !ib.TO(schema)) {
                statement.IQ(new QG(table.C(), schema, table.H(), table.d()));
            }
        }
    }
}
