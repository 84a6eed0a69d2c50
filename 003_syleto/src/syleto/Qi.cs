namespace syleto
{
    /// <summary>
    /// A table of a FROM clause as a part of a query (restriction visitors, Xm.AL).
    /// </summary>
    internal sealed class Qi : Gp
    {
        private readonly QG table;

        public Qi(QG table)
        {
            this.table = table;
        }

        public QG V()
        {
            return this.table;
        }
    }
}
