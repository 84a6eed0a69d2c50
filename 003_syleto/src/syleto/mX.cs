namespace syleto
{
    /// <summary>
    /// A set of tables and views gathered from several listings, in the order added, named by
    /// table name.
    /// </summary>
    internal class mX : EH<Cp>
    {
        public mX() : base(new Cp[0])
        {
        }

        public mX(Cp[] tables) : base(tables ?? new Cp[0])
        {
        }

        public Cp i(int index)
        {
            return this.p(index);
        }

        public override int wk(Cp first, Cp second)
        {
            return this.Q(first.d(), second.d());
        }

        protected internal override string LA(Cp table)
        {
            return table.d();
        }
    }
}
