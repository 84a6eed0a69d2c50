namespace syleto
{
    /// <summary>
    /// A parsed statement: the factory that built it, the object it names (ara, O()), the table it
    /// refers to (It()), its select items (Iv()), its parameters (J()) and the text the client
    /// wrote with the ? markers found in it.
    /// </summary>
    internal abstract class Gv
    {
        protected Xu factory;

        // the object the statement names: a table, a procedure
        protected string ara;

        protected QG table;

        protected GC<GO> items = new GC<GO>();

        // the statement as written, and its ? markers in order
        internal string Text;

        internal GC<Sf> Markers = new GC<Sf>();

        protected Gv(Xu factory)
        {
            this.factory = factory;
        }

        public abstract void Ae(fT context);

        // a copy
        public abstract object IP();

        protected virtual void IL(Gv source)
        {
            this.factory = source.factory;
            this.ara = source.ara;
            this.table = source.table;
            this.items = source.items;
            this.Text = source.Text;
            this.Markers = new GC<Sf>();
            foreach (Sf marker in source.Markers)
            {
                this.Markers.Add((Sf)marker.IP());
            }
        }

        // a statement built in code: its columns with their values (HH) and its table
        public void AZ(GC<GO> columns)
        {
            this.items = columns;
            this.Write();
        }

        public void Ir(QG target)
        {
            this.table = target;
            this.Write();
        }

        // writes the text of a statement built in code
        protected virtual void Write()
        {
        }

        public string O()
        {
            return this.ara;
        }

        public QG It()
        {
            return this.table;
        }

        // names the table the statement addresses (a fuller name of the same table)
        internal void IQ(QG table)
        {
            this.table = table;
        }

        public GC<GO> Iv()
        {
            return this.items;
        }

        // the parameters: the ? markers of the statement
        public virtual GC<Sf> J()
        {
            return this.Markers;
        }

        // the condition of the statement, if it has one
        public virtual HL Ik()
        {
            return null;
        }

        /// <summary>
        /// Reads a table name (name, schema.name or catalog.schema.name) as the statement's table.
        /// </summary>
        protected void ReadTable(QS tokens)
        {
            string[] parts = SQ.K(tokens);
            if (parts.Length != 3 || ib.TO(parts[2]))
            {
                throw ResourceMessages.CreateError("sqlSyntaxException", "Syntax error.");
            }
            this.table = new QG(parts[0], parts[1], parts[2]);
            this.ara = parts[2];
        }
    }
}
