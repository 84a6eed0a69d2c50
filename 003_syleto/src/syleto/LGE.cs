namespace syleto
{
    /// <summary>
    /// A GRANT (or REVOKE); the broker keeps its own rights, so the statement is read to its end
    /// and answered without being forwarded.
    /// </summary>
    internal sealed class LGE : Gv
    {
        public LGE(QS tokens, Xu factory) : base(factory)
        {
            while (!tokens.i())
            {
                tokens.y();
            }
        }

        private LGE() : base(null)
        {
        }

        public override void Ae(fT context)
        {
        }

        public override object IP()
        {
            LGE copy = new LGE();
            copy.IL(this);
            return copy;
        }

        protected override void IL(Gv source)
        {
            base.IL(source);
        }
    }
}
