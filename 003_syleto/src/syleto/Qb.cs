namespace syleto
{
    using System.Collections.Generic;

    /// <summary>
    /// A SELECT: its select items and the first table after its FROM. The data source runs the
    /// text as written.
    /// </summary>
    internal sealed class Qb : Gv
    {
        private static readonly string[] Modifiers = new string[] { "DISTINCT", "ALL", "DISTINCTROW", "HIGH_PRIORITY", "STRAIGHT_JOIN", "SQL_CALC_FOUND_ROWS", "SQL_NO_CACHE", "SQL_CACHE", "SQL_SMALL_RESULT", "SQL_BIG_RESULT", "SQL_BUFFER_RESULT" };

        public Qb(QS tokens, Xu factory) : base(factory)
        {
            string text = tokens.K();
            List<QQ> list = tokens.Tokens();
            int depth = 0;
            int select = -1;
            int from = -1;
            int stop = -1;
            for (int index = 0; index < list.Count && stop < 0; index++)
            {
                QQ token = list[index];
                if (token.a == SW.Symbol && token.Y == "(")
                {
                    depth++;
                }
                else if (token.a == SW.Symbol && token.Y == ")")
                {
                    depth--;
                }
                else if (depth == 0 && token.a == SW.Word && select < 0 && token.Equals("SELECT"))
                {
                    select = index;
                }
                else if (depth == 0 && token.a == SW.Word && select >= 0 && (token.Equals("FROM") || token.Equals("WHERE") || token.Equals("LIMIT") || token.Equals("ORDER") || token.Equals("GROUP") || token.Equals("UNION")))
                {
                    stop = index;
                    from = token.Equals("FROM") ? index : -1;
                }
            }
            if (select < 0)
            {
                throw ResourceMessages.CreateError("sqlSyntaxException", "Syntax error.");
            }
            int end = stop < 0 ? list.Count : stop;
            int start = select + 1;
            while (start < end && IsModifier(list[start]))
            {
                start++;
            }
            depth = 0;
            int itemStart = start;
            for (int index = start; index <= end; index++)
            {
                if (index == end || (depth == 0 && list[index].a == SW.Symbol && list[index].Y == ","))
                {
                    if (index > itemStart)
                    {
                        this.items.Add(ReadItem(text, list, itemStart, index));
                    }
                    itemStart = index + 1;
                }
                else if (list[index].Y == "(" && list[index].a == SW.Symbol)
                {
                    depth++;
                }
                else if (list[index].Y == ")" && list[index].a == SW.Symbol)
                {
                    depth--;
                }
            }
            if (from >= 0 && from + 1 < list.Count && list[from + 1].a != SW.Symbol)
            {
                for (int index = 0; index <= from; index++)
                {
                    tokens.y();
                }
                this.ReadTable(tokens);
            }
        }

        private Qb() : base(null)
        {
        }

        // an empty SELECT, built item by item (AZ)
        public Qb(Xu factory) : base(factory)
        {
        }

        // sets the select items; the text becomes SELECT with the items as written
        public void AZ(GC<GO> columns)
        {
            this.items = columns;
            string[] parts = new string[columns.Count];
            for (int index = 0; index < parts.Length; index++)
            {
                parts[index] = columns[index].R();
            }
            this.Text = "SELECT " + string.Join(", ", parts);
        }

        private static bool IsModifier(QQ token)
        {
            foreach (string modifier in Modifiers)
            {
                if (token.a == SW.Word && token.Equals(modifier))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An item: a function call (Hm), a column with or without its table, or another
        /// expression; "AS name" or a trailing name gives the name it is returned under.
        /// </summary>
        private static GO ReadItem(string text, List<QQ> list, int start, int end)
        {
            string alias = null;
            if (end - start >= 3 && list[end - 2].a == SW.Word && list[end - 2].Equals("AS"))
            {
                alias = list[end - 1].Y;
                end -= 2;
            }
            else if (end - start >= 2 && (list[end - 1].a == SW.Word || list[end - 1].a == SW.Quoted))
            {
                QQ previous = list[end - 2];
                if (previous.a != SW.Symbol || previous.Y == ")")
                {
                    alias = list[end - 1].Y;
                    end -= 1;
                }
            }
            string expression = text.Substring(list[start].Start, list[end - 1].End - list[start].Start);
            if (end - start >= 3 && list[start].a == SW.Word && list[start + 1].Y == "(" && list[end - 1].Y == ")")
            {
                return new Hm(list[start].Y, expression);
            }
            if (end - start == 1)
            {
                return new GO(null, alias ?? list[start].Y, list[start].Y);
            }
            if (end - start == 3 && list[start + 1].Y == "." && list[start + 1].a == SW.Symbol)
            {
                return new GO(list[start].Y, alias ?? list[start + 2].Y, list[start + 2].Y);
            }
            return new GO(null, alias ?? expression, expression);
        }

        public override void Ae(fT context)
        {
        }

        public override object IP()
        {
            Qb copy = new Qb();
            copy.IL(this);
            return copy;
        }

        protected override void IL(Gv source)
        {
            base.IL(source);
        }
    }
}
