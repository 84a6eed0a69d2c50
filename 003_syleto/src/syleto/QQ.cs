namespace syleto
{
    /// <summary>
    /// A token: its text Y (quotes removed from names and strings), its kind a (SW) and where it
    /// stands in the statement text.
    /// </summary>
    internal class QQ
    {
        public readonly string Y;

        public readonly int a;

        // offset of the first character in the text, and the offset after the last
        internal readonly int Start;

        internal readonly int End;

        public QQ(string text, int kind, int start, int end)
        {
            this.Y = text;
            this.a = kind;
            this.Start = start;
            this.End = end;
        }

        // a variable (@name)
        public bool R()
        {
            return this.a == SW.Variable;
        }

        /// <summary>
        /// Compares the text ignoring case; the end of input equals nothing.
        /// </summary>
        public bool Equals(string text)
        {
            return this.Y != null && text != null && string.Equals(this.Y, text, System.StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return this.Y;
        }
    }
}
