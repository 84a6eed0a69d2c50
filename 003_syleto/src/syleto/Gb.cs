namespace syleto
{
    /// <summary>
    /// Settings of the SQL writer (AJ).
    /// </summary>
    internal class Gb
    {
        // values given to the ? markers are written into the text
        internal bool Inline;

        public void W(bool inline)
        {
            this.Inline = inline;
        }
    }
}
