namespace syleto
{
    /// <summary>
    /// A routine: catalog, schema, name, type (PROCEDURE or FUNCTION) and two values the source
    /// may attach.
    /// </summary>
    internal class CJ
    {
        private readonly string catalog;
        private readonly string schema;
        private readonly string name;
        private readonly string type;
        private readonly object first;
        private readonly object second;

        public CJ(string catalog, string schema, string name, string type, object first, object second)
        {
            this.catalog = catalog;
            this.schema = schema;
            this.name = name;
            this.type = type;
            this.first = first;
            this.second = second;
        }

        public string i() { return this.catalog; }
        public string E() { return this.schema; }
        public string p() { return this.name; }
        public string J() { return this.type; }
    }
}
