namespace syleto
{
    /// <summary>
    /// A column descriptor: position, full name, catalog, schema, table, table label, column name,
    /// column label, type code (DbType numbering), length, precision, scale, type name, three
    /// flags, nullable, read-only, key, auto-increment, comment and two extra values. The short
    /// form has no labels; the labels then are the names.
    /// </summary>
    internal class CA
    {
        private readonly int ordinal;
        private readonly string fullName;
        private readonly string catalog;
        private readonly string schema;
        private readonly string table;
        private readonly string tableLabel;
        private readonly string name;
        private readonly string label;
        private readonly int type;
        private readonly int length;
        private readonly int precision;
        private readonly int scale;
        private readonly string typeName;
        private readonly bool first;
        private readonly bool second;
        private readonly bool third;
        private readonly bool nullable;
        private readonly bool readOnly;
        private readonly bool key;
        private readonly bool autoIncrement;
        private readonly string comment;
        private readonly object extra;
        private readonly object properties;

        public CA(int ordinal, string fullName, string catalog, string schema, string table, string name, int type, int length, int precision, int scale, string typeName, bool first, bool second, bool third, bool nullable, bool readOnly, bool key, bool autoIncrement, string comment, object extra, object properties)
            : this(ordinal, fullName, catalog, schema, table, null, name, null, type, length, precision, scale, typeName, first, second, third, nullable, readOnly, key, autoIncrement, comment, extra, properties)
        {
        }

        public CA(int ordinal, string fullName, string catalog, string schema, string table, string tableLabel, string name, string label, int type, int length, int precision, int scale, string typeName, bool first, bool second, bool third, bool nullable, bool readOnly, bool key, bool autoIncrement, string comment, object extra, object properties)
        {
            this.ordinal = ordinal;
            this.fullName = fullName;
            this.catalog = catalog;
            this.schema = schema;
            this.table = table;
            this.tableLabel = tableLabel;
            this.name = name;
            this.label = label;
            this.type = type;
            this.length = length;
            this.precision = precision;
            this.scale = scale;
            this.typeName = typeName;
            this.first = first;
            this.second = second;
            this.third = third;
            this.nullable = nullable;
            this.readOnly = readOnly;
            this.key = key;
            this.autoIncrement = autoIncrement;
            this.comment = comment;
            this.extra = extra;
            this.properties = properties;
        }

        public int f() { return this.ordinal; }
        public string T() { return this.fullName; }
        public string H() { return this.catalog; }
        public string N() { return this.schema; }
        public string K() { return this.table; }
        public string J() { return this.tableLabel ?? this.table; }
        public string E() { return this.name; }
        public string d() { return this.label ?? this.name; }
        public int O() { return this.type; }
        public int g() { return this.length; }
        public int x() { return this.precision; }
        public int Lf() { return this.scale; }
        public string LT() { return this.typeName; }
        public bool LH() { return this.first; }
        public bool LN() { return this.second; }
        public bool LK() { return this.third; }
        public bool LJ() { return this.nullable; }
        public bool LE() { return this.readOnly; }
        public bool Ld() { return this.key; }
        public bool LO() { return this.autoIncrement; }
        public string Lm() { return this.comment; }
        public string Lg() { return this.extra as string; }
        public object Lx() { return this.properties; }

        // a property of the column by name (the properties map); null when it has none
        public string i(string name)
        {
            dmW map = this.properties as dmW;
            object value = map == null || !map.ContainsKey(name) ? null : map.u(name);
            return value == null ? null : value.ToString();
        }

        // the extra value as a list of values
        public string[] fY() { return this.extra as string[]; }
    }
}
