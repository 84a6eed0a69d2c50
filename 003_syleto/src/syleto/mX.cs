namespace syleto
{
    /// <summary>
    /// A set of tables and views gathered from several listings, in the order added.
    /// </summary>
    internal class mX
    {
        private readonly diu<Cp> items = new diu<Cp>();

        public mX()
        {
        }

        public mX(Cp[] tables)
        {
            if (tables != null)
            {
                this.items.AddRange(tables);
            }
        }

        // add every item of another set
        public void C(mX other)
        {
            this.items.AddRange(other.items);
        }

        public diu<Cp> l()
        {
            return this.items;
        }
    }
}
