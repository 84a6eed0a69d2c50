namespace syleto
{
    /// <summary>
    /// A function call in a select list; V() is the function's name.
    /// </summary>
    internal class Hm : GO
    {
        public Hm(string function, string text)
            : base(null, function, text)
        {
        }

        /// <summary>
        /// The arguments of the call, read from its text: a string or a number is a constant (Sf),
        /// a name a column (HH); other arguments are kept as their text.
        /// </summary>
        public System.Collections.Generic.List<Gp> d()
        {
            System.Collections.Generic.List<Gp> arguments = new System.Collections.Generic.List<Gp>();
            System.Collections.Generic.List<QQ> tokens = new QS(this.R() ?? "").Tokens();
            int depth = 0;
            int start = -1;
            for (int index = 0; index < tokens.Count; index++)
            {
                QQ token = tokens[index];
                if (token.a == SW.Symbol && token.Y == "(")
                {
                    depth++;
                    if (depth == 1)
                    {
                        start = index + 1;
                        continue;
                    }
                }
                if (token.a == SW.Symbol && token.Y == ")")
                {
                    depth--;
                }
                if (depth == 0 && start >= 0 || depth == 1 && token.a == SW.Symbol && token.Y == ",")
                {
                    if (index > start)
                    {
                        arguments.Add(Argument(tokens, start, index));
                    }
                    start = depth == 0 ? -1 : index + 1;
                }
            }
            return arguments;
        }

        private Gp Argument(System.Collections.Generic.List<QQ> tokens, int start, int end)
        {
            QQ first = tokens[start];
            if (end - start == 1 && first.a == SW.String)
            {
                return new Sf(SE.NSTRING, first.Y);
            }
            if (end - start == 1 && first.a == SW.Number)
            {
                return new Sf(SE.Integer, first.Y);
            }
            if (end - start == 2 && first.a == SW.Word && first.Y == "N" && tokens[start + 1].a == SW.String)
            {
                return new Sf(SE.NSTRING, tokens[start + 1].Y);
            }
            string text = this.R().Substring(first.Start, tokens[end - 1].End - first.Start);
            return new HH(text);
        }
    }
}
