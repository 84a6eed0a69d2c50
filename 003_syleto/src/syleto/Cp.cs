namespace syleto
{
    /// <summary>
    /// A table or view descriptor: catalog, schema, name, type, remarks, owner text, a flag and a
    /// value the source may attach.
    /// </summary>
    internal class Cp
    {
        private readonly string catalog;
        private readonly string schema;
        private readonly string name;
        private readonly string type;
        private readonly string remarks;
        private readonly string owner;
        private readonly bool flag;
        private readonly object value;

        public Cp(string catalog, string schema, string name, string type, string remarks, string owner, bool flag, object value)
        {
            this.catalog = catalog;
            this.schema = schema;
            this.name = name;
            this.type = type;
            this.remarks = remarks;
            this.owner = owner;
            this.flag = flag;
            this.value = value;
        }

        public string u() { return this.catalog; }
        public string C() { return this.schema; }
        public string d() { return this.name; }
        public string f() { return this.type; }
    }
}
