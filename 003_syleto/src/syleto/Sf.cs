namespace syleto
{
    /// <summary>
    /// A value in a statement: a constant of a type (SE), or a ? parameter marker whose value is
    /// filled in later (fk.d).
    /// </summary>
    internal class Sf : Gp
    {
        private readonly int type;
        private object value;

        // the name of a named parameter (@name); null for a constant or a ? marker
        private readonly string name;

        // where a marker stands in the statement text
        internal int Offset = -1;

        // a marker has been given its value
        internal bool Filled;

        public Sf(int type, object value)
        {
            this.type = type;
            this.value = value;
        }

        // a named parameter, and one with its value
        public Sf(string name)
            : this(name, new Sy(SE.Parameter, null))
        {
        }

        public Sf(string name, Sy value)
            : this(value.b(), value.Value())
        {
            this.name = name;
        }

        // the value
        public object Q()
        {
            return this.value;
        }

        // the text the value stands for: ? for a marker
        public string R()
        {
            return this.name != null ? this.name : this.type == SE.Parameter ? "?" : (this.value == null ? null : this.value.ToString());
        }

        public int W()
        {
            return this.type;
        }

        // the value with its type
        public Sy Ih()
        {
            return new Sy(this.type, this.value);
        }

        internal void Fill(object value)
        {
            this.value = value;
            this.Filled = true;
        }
    }
}
