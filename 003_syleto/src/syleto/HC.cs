namespace syleto
{
    /// <summary>
    /// An INSERT (or REPLACE) into a table; it needs the insert permission (1).
    /// </summary>
    internal sealed class HC : Gv
    {
        public HC(QS tokens, Xu factory) : base(factory)
        {
            tokens.y();
            while (tokens.V().Equals("LOW_PRIORITY") || tokens.V().Equals("DELAYED") || tokens.V().Equals("HIGH_PRIORITY") || tokens.V().Equals("IGNORE"))
            {
                tokens.y();
            }
            if (tokens.V().Equals("INTO"))
            {
                tokens.y();
            }
            this.ReadTable(tokens);
        }

        private HC() : base(null)
        {
        }

        // an INSERT built in code: its columns with their values (HH, AZ) and its table (Ir)
        public HC(Xu factory) : base(factory)
        {
        }

        // the text of a statement built in code
        protected override void Write()
        {
            if (this.table == null)
            {
                return;
            }
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
            foreach (GO item in this.items)
            {
                names.Add(item.V());
                values.Add(((Sf)((HH)item).Value()).R());
            }
            this.Text = "INSERT INTO " + this.table.H() + " (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", values) + ")";
        }

        public override void Ae(fT context)
        {
        }

        public override object IP()
        {
            HC copy = new HC();
            copy.IL(this);
            return copy;
        }

        protected override void IL(Gv source)
        {
            base.IL(source);
        }
    }
}
