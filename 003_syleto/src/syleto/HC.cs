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
