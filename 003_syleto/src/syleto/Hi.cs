namespace syleto
{
    /// <summary>
    /// Two conditions joined by AND or OR (Gd).
    /// </summary>
    internal class Hi : HL
    {
        private readonly Gp left;
        private readonly int op;
        private readonly Gp right;

        public Hi(Gp left, int op, Gp right)
        {
            this.left = left;
            this.op = op;
            this.right = right;
        }

        public Hi(Gp left, Hp op, Gp right)
            : this(left, (int)op, right)
        {
        }

        public Gp i()
        {
            return this.left;
        }

        public Gp E()
        {
            return this.right;
        }

        public int W()
        {
            return this.op;
        }
    }
}
