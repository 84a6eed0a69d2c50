namespace syleto
{
    using System.Collections.Generic;

    /// <summary>
    /// A SELECT: its select items, the first table after its FROM, its WHERE condition and the
    /// columns of its ORDER BY. The data source runs the text as written.
    /// </summary>
    internal sealed class Qb : QE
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
            try
            {
                this.ReadClauses(list);
            }
            catch (LC)
            {
                // a condition or an order of another form: the data source reads the text itself
                this.Unread = true;
                this.condition = null;
                this.Order = new GC<GO>();
                this.Descending = new List<bool>();
            }
        }

        // the condition after WHERE
        private HL condition;

        // the columns after ORDER BY, and whether each one is descending
        internal GC<GO> Order = new GC<GO>();

        internal List<bool> Descending = new List<bool>();

        // the WHERE or ORDER BY is of a form not read here
        internal bool Unread;

        public override HL Ik()
        {
            return this.condition;
        }

        // sets the condition
        public void Ij(HL where)
        {
            this.condition = where;
        }

        private static bool IsClause(QQ token)
        {
            return token.a == SW.Word && (token.Equals("GROUP") || token.Equals("HAVING") || token.Equals("ORDER") || token.Equals("LIMIT") || token.Equals("UNION") || token.Equals("FOR") || token.Equals("PROCEDURE") || token.Equals("INTO"));
        }

        /// <summary>
        /// Reads the WHERE condition (comparisons of a column with a value, joined by AND and OR,
        /// in parentheses or not) and the ORDER BY columns (or positions) of the outer statement.
        /// </summary>
        private void ReadClauses(List<QQ> list)
        {
            int depth = 0;
            for (int index = 0; index < list.Count; index++)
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
                else if (depth == 0 && token.a == SW.Word && token.Equals("WHERE"))
                {
                    int end = index + 1;
                    int level = 0;
                    while (end < list.Count && (level > 0 || !IsClause(list[end])))
                    {
                        if (list[end].a == SW.Symbol && list[end].Y == "(") level++;
                        if (list[end].a == SW.Symbol && list[end].Y == ")") level--;
                        end++;
                    }
                    int position = index + 1;
                    this.condition = ReadCondition(list, ref position, end);
                    if (position != end)
                    {
                        throw SyntaxError(list, position);
                    }
                    index = end - 1;
                }
                else if (depth == 0 && token.a == SW.Word && token.Equals("ORDER") && index + 1 < list.Count && list[index + 1].Equals("BY"))
                {
                    index += 2;
                    while (index < list.Count && !IsClause(list[index]))
                    {
                        int start = index;
                        while (index + 2 < list.Count && list[index + 1].a == SW.Symbol && list[index + 1].Y == ".")
                        {
                            index += 2;
                        }
                        string column = list[index].Y;
                        index++;
                        bool descending = false;
                        if (index < list.Count && (list[index].Equals("ASC") || list[index].Equals("DESC")))
                        {
                            descending = list[index].Equals("DESC");
                            index++;
                        }
                        this.Order.Add(new GO(null, column, column));
                        this.Descending.Add(descending);
                        if (index < list.Count && list[index].a == SW.Symbol && list[index].Y == ",")
                        {
                            index++;
                        }
                        else if (index < list.Count && !IsClause(list[index]))
                        {
                            throw SyntaxError(list, index);
                        }
                    }
                    index--;
                }
            }
        }

        private static LC SyntaxError(List<QQ> list, int index)
        {
            return ResourceMessages.CreateError("sqlSyntaxException", "There is an error in the SQL syntax near '{0}'.", index < list.Count ? list[index].Y : "");
        }

        internal static HL ReadCondition(List<QQ> list, ref int index, int end)
        {
            HL left = ReadAnd(list, ref index, end);
            while (index < end && (list[index].Equals("OR") || list[index].Equals("||")))
            {
                index++;
                left = new Hi(left, (int)Hp.Or, ReadAnd(list, ref index, end));
            }
            return left;
        }

        private static HL ReadAnd(List<QQ> list, ref int index, int end)
        {
            HL left = ReadComparison(list, ref index, end);
            while (index < end && (list[index].Equals("AND") || list[index].Equals("&&")))
            {
                index++;
                left = new Hi(left, (int)Hp.And, ReadComparison(list, ref index, end));
            }
            return left;
        }

        private static HL ReadComparison(List<QQ> list, ref int index, int end)
        {
            if (index < end && list[index].a == SW.Symbol && list[index].Y == "(")
            {
                index++;
                HL inner = ReadCondition(list, ref index, end);
                if (index >= end || list[index].Y != ")")
                {
                    throw SyntaxError(list, index);
                }
                index++;
                return inner;
            }
            if (index >= end || (list[index].a != SW.Word && list[index].a != SW.Quoted))
            {
                throw SyntaxError(list, index);
            }
            while (index + 2 < end && list[index + 1].a == SW.Symbol && list[index + 1].Y == ".")
            {
                index += 2;
            }
            HH column = new HH(list[index].Y);
            index++;
            int op;
            if (index < end && list[index].a == SW.Word && list[index].Equals("LIKE"))
            {
                op = Gd.LIKE;
            }
            else if (index < end && list[index].a == SW.Symbol)
            {
                switch (list[index].Y)
                {
                    case "=": op = Gd.EQU; break;
                    case "<>": case "!=": op = Gd.NE; break;
                    case ">": op = Gd.H; break;
                    case ">=": op = Gd.J; break;
                    case "<": op = Gd.Q; break;
                    case "<=": op = Gd.LE; break;
                    default: throw SyntaxError(list, index);
                }
            }
            else
            {
                throw SyntaxError(list, index);
            }
            index++;
            if (index >= end)
            {
                throw SyntaxError(list, index);
            }
            QQ value = list[index];
            index++;
            if (value.a == SW.String || value.a == SW.Quoted)
            {
                return new Hy(column, op, new Sf(SE.NSTRING, value.Y));
            }
            if (value.a == SW.Number)
            {
                return new Hy(column, op, new Sf(SE.Integer, value.Y));
            }
            if (value.a == SW.Parameter)
            {
                return new Hy(column, op, new Sf(SE.Parameter, null));
            }
            throw SyntaxError(list, index - 1);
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
            foreach (GO item in this.items)
            {
                context.Lw(item);
            }
            if (this.table != null)
            {
                context.Lw(this.table);
            }
            if (this.condition != null)
            {
                context.Lw(this.condition);
            }
            context.Lw(this);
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
            Qb select = (Qb)source;
            this.condition = select.condition;
            this.Order = select.Order;
            this.Descending = select.Descending;
            this.Unread = select.Unread;
        }
    }
}
