namespace syleto
{
    /// <summary>
    /// A column named in a condition.
    /// </summary>
    internal class HH : GO
    {
        // the value a column is given (an INSERT or UPDATE built in code)
        private readonly Gp value;

        public HH(string name)
            : base(null, name, name)
        {
        }

        public HH(string name, Gp value)
            : this(name)
        {
            this.value = value;
        }

        public Gp Value()
        {
            return this.value;
        }
    }
}
