namespace syleto
{
    using System.Text;

    /// <summary>
    /// Reads the entries of a "key=value;key=value" text one by one (i()); a value may stand in
    /// single or double quotes, with the quote doubled inside.
    /// </summary>
    internal class Er
    {
        private readonly string text;

        private int position;

        public Er(string text)
        {
            this.text = text ?? "";
        }

        // the next entry: its raw text (U), key (i) and value (c); null after the last
        public EC i()
        {
            while (this.position < this.text.Length && (this.text[this.position] == ';' || char.IsWhiteSpace(this.text[this.position])))
            {
                this.position++;
            }
            if (this.position >= this.text.Length)
            {
                return null;
            }
            int start = this.position;
            int equals = this.text.IndexOf('=', start);
            int semicolon = this.text.IndexOf(';', start);
            EC entry = new EC();
            if (equals < 0 || (semicolon >= 0 && semicolon < equals))
            {
                int stop = semicolon < 0 ? this.text.Length : semicolon;
                entry.i = this.text.Substring(start, stop - start).Trim();
                entry.c = "";
                this.position = stop;
            }
            else
            {
                entry.i = this.text.Substring(start, equals - start).Trim();
                this.position = equals + 1;
                while (this.position < this.text.Length && this.text[this.position] == ' ')
                {
                    this.position++;
                }
                StringBuilder value = new StringBuilder();
                char quote = this.position < this.text.Length ? this.text[this.position] : '\0';
                if (quote == '"' || quote == '\'')
                {
                    this.position++;
                    while (this.position < this.text.Length)
                    {
                        char c = this.text[this.position++];
                        if (c == quote)
                        {
                            if (this.position < this.text.Length && this.text[this.position] == quote)
                            {
                                value.Append(c);
                                this.position++;
                                continue;
                            }
                            break;
                        }
                        value.Append(c);
                    }
                    int next = this.text.IndexOf(';', this.position);
                    this.position = next < 0 ? this.text.Length : next;
                }
                else
                {
                    int stop = this.text.IndexOf(';', this.position);
                    if (stop < 0)
                    {
                        stop = this.text.Length;
                    }
                    value.Append(this.text.Substring(this.position, stop - this.position).Trim());
                    this.position = stop;
                }
                entry.c = value.ToString();
            }
            entry.U = this.text.Substring(start, this.position - start);
            return entry;
        }
    }
}
