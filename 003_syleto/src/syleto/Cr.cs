namespace syleto
{
    /// <summary>
    /// A procedure parameter: position, full name, catalog, schema, procedure, name, direction
    /// (1 IN, 2 INOUT, 4 OUT, 0 unknown), type code, size, precision, scale, a flag, type name,
    /// remarks and a default value.
    /// </summary>
    internal class Cr
    {
        private readonly int position;
        private readonly string fullName;
        private readonly string catalog;
        private readonly string schema;
        private readonly string procedure;
        private readonly string name;
        private readonly int direction;
        private readonly int type;
        private readonly int size;
        private readonly int precision;
        private readonly int scale;
        private readonly bool flag;
        private readonly string typeName;
        private readonly string remarks;
        private readonly object defaultValue;

        public Cr(int position, string fullName, string catalog, string schema, string procedure, string name, int direction, int type, int size, int precision, int scale, bool flag, string typeName, string remarks, object defaultValue)
        {
            this.position = position;
            this.fullName = fullName;
            this.catalog = catalog;
            this.schema = schema;
            this.procedure = procedure;
            this.name = name;
            this.direction = direction;
            this.type = type;
            this.size = size;
            this.precision = precision;
            this.scale = scale;
            this.flag = flag;
            this.typeName = typeName;
            this.remarks = remarks;
            this.defaultValue = defaultValue;
        }

        public string p() { return this.procedure; }
        public string d() { return this.name; }
        public int T() { return this.direction; }
        public int W() { return this.type; }
        public string V() { return this.typeName; }
        public int x() { return this.size; }
    }
}
