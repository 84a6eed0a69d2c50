namespace syleto
{
    /// <summary>
    /// A pseudo-column rule: the column (or *) a table may show as a pseudo column (bZ.C).
    /// </summary>
    internal sealed class Wk
    {
        public readonly string Column;

        public Wk(string column)
        {
            this.Column = column;
        }
    }
}
