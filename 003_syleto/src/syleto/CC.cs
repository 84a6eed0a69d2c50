namespace syleto
{
    /// <summary>
    /// A schema of a catalog.
    /// </summary>
    internal class CC
    {
        private readonly string catalog;
        private readonly string schema;
        private readonly object value;

        public CC(string catalog, string schema, object value)
        {
            this.catalog = catalog;
            this.schema = schema;
            this.value = value;
        }

        public string b() { return this.catalog; }
        public string C() { return this.schema; }
    }
}
