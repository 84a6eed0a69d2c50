namespace syleto
{
    /// <summary>
    /// A column named in a condition.
    /// </summary>
    internal class HH : Gp
    {
        private readonly string name;

        public HH(string name)
        {
            this.name = name;
        }

        public string V()
        {
            return this.name;
        }
    }
}
