namespace syleto
{
    /// <summary>
    /// A typed column declaration that stands for a select item once a context (Target) has
    /// replaced it (GO.i): the column descriptor, the name it is returned under (k) and two flags
    /// the context sets with it (P, M).
    /// </summary>
    internal sealed class Hk : Gp
    {
        private readonly CA column;

        public bool P;

        public bool M;

        public string k;

        public Hk(CA column)
        {
            this.column = column;
            this.k = column.E();
        }

        public CA d()
        {
            return this.column;
        }
    }
}
