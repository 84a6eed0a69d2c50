namespace syleto
{
    /// <summary>
    /// A CALL of a stored procedure: its name (O()) and its arguments (J()), each a constant or a
    /// ? marker.
    /// </summary>
    internal sealed class GQ : Gv
    {
        private GC<Sf> arguments = new GC<Sf>();

        public GQ(QS tokens, Xu factory) : base(factory)
        {
            tokens.C("CALL");
            this.ReadTable(tokens);
            if (tokens.V().Equals("("))
            {
                tokens.y();
                while (!tokens.i() && !tokens.V().Equals(")"))
                {
                    QQ token = tokens.y();
                    if (token.a == SW.Parameter)
                    {
                        this.arguments.Add(new Sf(SE.Parameter, null));
                    }
                    else if (token.a == SW.Number)
                    {
                        this.arguments.Add(new Sf(SE.Integer, token.Y));
                    }
                    else if (token.a == SW.Word && token.Equals("NULL"))
                    {
                        this.arguments.Add(new Sf(SE.NSTRING, null));
                    }
                    else
                    {
                        this.arguments.Add(new Sf(token.a == SW.String ? SE.NSTRING : SE.Name, token.Y));
                    }
                    if (tokens.V().Equals(","))
                    {
                        tokens.y();
                    }
                }
                tokens.E(")");
            }
        }

        private GQ() : base(null)
        {
        }

        public override GC<Sf> J()
        {
            return this.arguments;
        }

        public override void Ae(fT context)
        {
        }

        public override object IP()
        {
            GQ copy = new GQ();
            copy.IL(this);
            return copy;
        }

        protected override void IL(Gv source)
        {
            base.IL(source);
            this.arguments = ((GQ)source).arguments;
        }
    }
}
