namespace syleto
{
    /// <summary>
    /// A data source the broker forwards statements to. n holds the driver settings and cwg the
    /// connection string, both as they were registered for the database.
    /// </summary>
    internal abstract class LvL
    {
        protected string n;

        protected string cwg;

        protected LvL(string n, string cwg)
        {
            this.n = n;
            this.cwg = cwg;
        }

        // open
        public abstract void MG();

        // close
        public abstract void MD();

        // test the open connection
        public abstract void Mo();

        // catalogs
        public abstract string[] Ms();

        // schemas of a catalog (null for all)
        public abstract CC[] sM(string catalog);

        // base tables
        public abstract Cp[] Ir(string catalog, string schema);

        // views
        public abstract Cp[] IL(string catalog, string schema);

        // columns of a table
        public abstract CA[] qG(string catalog, string schema, string table);

        // parameters of a procedure
        public abstract Cr[] qD(string catalog, string schema, string procedure);

        // routines
        public abstract CJ[] IA(string catalog, string schema);

        // a query that returns rows
        public abstract Nv qs(Qy query, CQ parameters, int option);

        // a statement that changes rows; returns the rows affected
        public abstract int II(Qy query, CQ parameters);

        // a procedure call
        public abstract Nv IY(Qy query, CQ parameters);

        // the query as the source will run it
        public abstract Qy Ic(Qy query, CQ parameters);

        // a batch insert writer
        public abstract Xb MM();
    }
}
