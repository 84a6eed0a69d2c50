namespace syleto
{
    /// <summary>
    /// A reference to a table or another object: catalog, schema, name and the alias it goes by.
    /// </summary>
    internal class QG
    {
        private readonly string catalog;
        private readonly string schema;
        private readonly string name;
        private readonly string alias;

        public QG(string name)
            : this(null, null, name, name)
        {
        }

        public QG(string catalog, string schema, string name)
            : this(catalog, schema, name, name)
        {
        }

        public QG(string catalog, string schema, string name, string alias)
        {
            this.catalog = catalog;
            this.schema = schema;
            this.name = name;
            this.alias = alias;
        }

        public string C() { return this.catalog; }
        public string b() { return this.schema; }
        public string H() { return this.name; }
        public string d() { return this.alias; }
    }
}
