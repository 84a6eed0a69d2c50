namespace syleto
{
    /// <summary>
    /// A DELETE from a table; it needs the delete permission (4).
    /// </summary>
    internal sealed class Hb : Gv
    {
        public Hb(QS tokens, Xu factory) : base(factory)
        {
            tokens.C("DELETE");
            while (tokens.V().Equals("LOW_PRIORITY") || tokens.V().Equals("QUICK") || tokens.V().Equals("IGNORE"))
            {
                tokens.y();
            }
            tokens.C("FROM");
            this.ReadTable(tokens);
        }

        private Hb() : base(null)
        {
        }

        public override void Ae(fT context)
        {
        }

        public override object IP()
        {
            Hb copy = new Hb();
            copy.IL(this);
            return copy;
        }

        protected override void IL(Gv source)
        {
            base.IL(source);
        }
    }
}
