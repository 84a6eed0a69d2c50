namespace syleto
{
    /// <summary>
    /// The restriction a visitor (Xm) collects, part by part.
    /// </summary>
    internal sealed class LHd : XG
    {
        private readonly GC<Gp> parts = new GC<Gp>();

        public LHd()
        {
        }

        public override GC<Gp> Av()
        {
            return this.parts;
        }
    }
}
