namespace syleto
{
    /// <summary>
    /// The engine options (V), by name (Cm); an option that is not set gives its default.
    /// </summary>
    internal sealed class LJp
    {
        public static readonly LJp V = new LJp();

        private readonly dNk<string, string[]> values = new dNk<string, string[]>();

        public string W(Cm option)
        {
            string[] value = this.W(option, null);
            return value == null ? null : value[0];
        }

        public string[] W(Cm name, string[] defaultValue)
        {
            lock (this.values)
            {
                return this.values.ContainsKey(name.ToString()) ? this.values.W(name.ToString()) : defaultValue;
            }
        }
    }
}
