namespace syleto
{
    /// <summary>
    /// A variable (@name, @@name) as a part of a query (restriction visitors, Xm.Aw).
    /// </summary>
    internal sealed class HJ : Gp
    {
        private readonly string name;

        public HJ(string name)
        {
            this.name = name;
        }

        public string V()
        {
            return this.name;
        }
    }
}
