namespace syleto
{
    /// <summary>
    /// An item of a select list: the table it names, the column or expression, and the name it is
    /// returned under.
    /// </summary>
    internal class GO : Gp
    {
        private readonly string table;
        private readonly string name;
        private readonly string column;

        // what the item stands for once a context has replaced it (i)
        private Gp replacement;

        public GO(string table, string name, string column)
        {
            this.table = table;
            this.name = name;
            this.column = column;
        }

        // the name the item is returned under
        public string V()
        {
            return this.name;
        }

        // the column (or expression) as written
        public string R()
        {
            return this.column;
        }

        // the table named before the column; empty when none
        public string g()
        {
            return this.table ?? "";
        }

        // the item as a constant: a string or a number gives its value (Sf), anything else null
        public Sf Yq()
        {
            System.Collections.Generic.List<QQ> tokens = new QS(this.column ?? "").Tokens();
            if (tokens.Count == 1 && tokens[0].a == SW.String)
            {
                return new Sf(SE.NSTRING, tokens[0].Y);
            }
            if (tokens.Count == 1 && tokens[0].a == SW.Number)
            {
                return new Sf(SE.Integer, tokens[0].Y);
            }
            return null;
        }

        public override object IP()
        {
            return this.MemberwiseClone();
        }

        // replaces what the item stands for (a typed column declaration, Hk)
        public void i(Gp expression)
        {
            this.replacement = expression;
        }

        public Gp Ie()
        {
            return this.replacement;
        }
    }
}
