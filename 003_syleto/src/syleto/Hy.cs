namespace syleto
{
    /// <summary>
    /// A comparison: a column, an operator (Gd) and a value.
    /// </summary>
    internal class Hy : HL
    {
        private readonly HH column;
        private readonly int op;
        private readonly Gp value;

        public Hy(HH column, int op, Gp value)
        {
            this.column = column;
            this.op = op;
            this.value = value;
        }

        // the value compared with
        public Gp E()
        {
            return this.value;
        }

        // the column name; empty for the column a listing filters on
        public string W()
        {
            return this.column.V();
        }

        // the column compared
        public Gp i()
        {
            return this.column;
        }

        // the operator (Gd)
        public int d()
        {
            return this.op;
        }
    }
}
