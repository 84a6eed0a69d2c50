namespace syleto
{
    /// <summary>
    /// A column named in a condition.
    /// </summary>
    internal class HH : GO
    {
        public HH(string name)
            : base(null, name, name)
        {
        }
    }
}
