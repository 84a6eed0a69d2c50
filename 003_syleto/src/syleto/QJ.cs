namespace syleto
{
    /// <summary>
    /// An UPDATE of a table; it needs the update permission (2).
    /// </summary>
    internal sealed class QJ : Gv
    {
        public QJ(QS tokens, Xu factory) : base(factory)
        {
            tokens.C("UPDATE");
            while (tokens.V().Equals("LOW_PRIORITY") || tokens.V().Equals("IGNORE"))
            {
                tokens.y();
            }
            this.ReadTable(tokens);
        }

        private QJ() : base(null)
        {
        }

        public override void Ae(fT context)
        {
        }

        public override object IP()
        {
            QJ copy = new QJ();
            copy.IL(this);
            return copy;
        }

        protected override void IL(Gv source)
        {
            base.IL(source);
        }
    }
}
