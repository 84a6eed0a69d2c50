namespace syleto
{
    /// <summary>
    /// A statement parameter: name, type code (DbType numbering; without one, the code of the
    /// value's type, String for null), direction (0 in, 1 out, 2 in and out) and value.
    /// </summary>
    internal class CH
    {
        private readonly string name;
        private readonly int type;
        private readonly object value;
        private int direction;

        public CH(string name, object value)
            : this(name, value == null ? 16 : bZ.R(value.GetType().FullName), value)
        {
        }

        public CH(string name, int type, object value)
        {
            this.name = name;
            this.type = type;
            this.value = value;
        }

        public string y() { return this.name; }
        public int S() { return this.type; }
        public object R() { return this.value; }
        public int a() { return this.direction; }
    }
}
