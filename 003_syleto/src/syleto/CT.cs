namespace syleto
{
    /// <summary>
    /// A query handed to a catalog engine connection (iC.X): the query (W()) and its kind (g()).
    /// </summary>
    internal sealed class CT
    {
        private readonly Qy query;
        private readonly int kind;

        public CT(Qy query, int kind)
        {
            this.query = query;
            this.kind = kind;
        }

        public Qy W()
        {
            return this.query;
        }

        public int g()
        {
            return this.kind;
        }
    }
}
