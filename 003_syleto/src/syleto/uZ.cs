namespace syleto
{
    /// <summary>
    /// Rows the broker built itself (duL), read as a result set. The select items of the statement
    /// give the columns: each item's declaration (Hk, set by a Target) describes the column, and
    /// its column name (R()) is the key its value is read under.
    /// </summary>
    internal sealed class uZ : Nv
    {
        private readonly diu<duL> rows;
        private readonly Gv statement;
        private int current = -1;

        // the rows the broker builds belong to no evaluation context nor provider connection
        public uZ(diu<duL> rows, Gv statement, NZ context, fv connection)
        {
            this.rows = rows;
            this.statement = statement;
        }

        internal diu<duL> Rows
        {
            get { return this.rows; }
        }

        internal Gv Statement
        {
            get { return this.statement; }
        }

        public override bool rM()
        {
            if (this.current < this.rows.m())
            {
                this.current++;
            }
            return this.current < this.rows.m();
        }

        public override void rP()
        {
            this.current = this.rows.m();
        }

        public override object rY(int column)
        {
            return this.rows.Yr(this.current).FX(this.statement.Iv()[column].R());
        }

        public override int rk()
        {
            return -1;
        }

        public override CA[] rt()
        {
            GC<GO> items = this.statement.Iv();
            CA[] columns = new CA[items.Count];
            for (int index = 0; index < columns.Length; index++)
            {
                columns[index] = Column(items[index]);
            }
            return columns;
        }

        // the descriptor of an item: its declaration, or text under its name when it has none
        internal static CA Column(GO item)
        {
            Hk declaration = item.Ie() as Hk;
            return declaration != null ? declaration.d()
                : new CA(-1, "", "", "", "", item.V(), 16, 1024, 1024, 0, "VARCHAR", false, false, false, true, true, false, false, null, null, null);
        }

        public override int rv()
        {
            return this.statement.Iv().Count;
        }
    }
}
