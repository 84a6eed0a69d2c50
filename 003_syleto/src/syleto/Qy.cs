namespace syleto
{
    using System.Collections.Generic;

    /// <summary>
    /// A query as the client sent it: its text (p()), the statement parsed from it (E()) and its
    /// kind (J(): Sb.X for a statement, Sb.G for a stored procedure given by its name alone).
    /// </summary>
    internal class Qy
    {
        private readonly string text;

        private readonly Gv statement;

        private readonly int kind;

        public Qy(string text, Gv statement, int kind)
        {
            this.text = text;
            this.statement = statement;
            this.kind = kind;
        }

        // a query of a statement built in code, with the statement's text
        public Qy(Gv statement)
            : this(statement.Text, statement, Sb.X)
        {
        }

        public Gv E()
        {
            return this.statement;
        }

        public string p()
        {
            return this.text;
        }

        public int J()
        {
            return this.kind;
        }

        // the statement as a query (SELECT); null when it is another kind
        public QE d()
        {
            return this.statement as QE;
        }

        /// <summary>
        /// Adds conditions to the query's WHERE, each one joined with AND.
        /// </summary>
        public void Q(GE conditions)
        {
            Qb select = this.statement as Qb;
            if (select == null)
            {
                return;
            }
            foreach (string text in conditions.V())
            {
                List<QQ> tokens = new QS(text).Tokens();
                int position = 0;
                HL condition = Qb.ReadCondition(tokens, ref position, tokens.Count);
                select.Ij(select.Ik() == null ? condition : new Hi(select.Ik(), (int)Hp.And, condition));
            }
        }

        // the statement as an INSERT, UPDATE or DELETE; null when it is another kind
        public HC ii()
        {
            return this.statement as HC;
        }

        public QJ iX()
        {
            return this.statement as QJ;
        }

        public Hb iU()
        {
            return this.statement as Hb;
        }

        /// <summary>
        /// Splits the text at the semicolons between statements and parses each one.
        /// </summary>
        public static Qy[] V(string sql, Xu factory)
        {
            string source = sql ?? "";
            List<QQ> tokens = new QS(source).Tokens();
            List<Qy> result = new List<Qy>();
            int first = 0;
            for (int index = 0; index <= tokens.Count; index++)
            {
                if (index == tokens.Count || (tokens[index].a == SW.Symbol && tokens[index].Y == ";"))
                {
                    if (index > first)
                    {
                        int start = tokens[first].Start;
                        result.Add(Parse(source.Substring(start, tokens[index - 1].End - start), factory));
                    }
                    first = index + 1;
                }
            }
            if (result.Count == 0)
            {
                throw ResourceMessages.CreateError("sqlSyntaxException", "The SQL text cannot be empty.");
            }
            return result.ToArray();
        }

        /// <summary>
        /// Parses one statement with the given statement factory (the TDS service's).
        /// </summary>
        public static Qy i(string sql, Xu factory)
        {
            Qy[] queries = V(sql, factory);
            if (queries.Length != 1)
            {
                throw ResourceMessages.CreateError("sqlSyntaxException", "Only one SQL statement can be prepared.");
            }
            return queries[0];
        }

        /// <summary>
        /// Parses one statement (a trailing semicolon is dropped) with the broker's statement
        /// factory.
        /// </summary>
        public static Qy J(string sql)
        {
            Qy[] queries = V(sql, SqlStatementFactory.GetInstance());
            if (queries.Length != 1)
            {
                throw ResourceMessages.CreateError("sqlSyntaxException", "Only one SQL statement can be prepared.");
            }
            return queries[0];
        }

        /// <summary>
        /// The factory builds the statements the broker answers itself, a SELECT of a variable
        /// among them; SELECT, INSERT, UPDATE, DELETE, CALL and GRANT are built here. A text that
        /// is only a (dotted) name is a stored procedure.
        /// </summary>
        private static Qy Parse(string text, Xu factory)
        {
            Gv statement = null;
            QQ first = new QS(text).V();
            if (factory != null)
            {
                if (first.Equals("SELECT"))
                {
                    QS tokens = new QS(text);
                    tokens.y();
                    if (tokens.V().a == SW.Variable)
                    {
                        statement = factory.LM(tokens);
                    }
                }
                else
                {
                    statement = factory.LM(new QS(text));
                }
            }
            if (statement == null)
            {
                QS tokens = new QS(text);
                if (first.Equals("SELECT") || first.Equals("WITH") || first.Equals("("))
                {
                    statement = new Qb(tokens, factory);
                }
                else if (first.Equals("INSERT") || first.Equals("REPLACE"))
                {
                    statement = new HC(tokens, factory);
                }
                else if (first.Equals("UPDATE"))
                {
                    statement = new QJ(tokens, factory);
                }
                else if (first.Equals("DELETE"))
                {
                    statement = new Hb(tokens, factory);
                }
                else if (first.Equals("CALL"))
                {
                    statement = new GQ(tokens, factory);
                }
                else if (first.Equals("GRANT") || first.Equals("REVOKE"))
                {
                    statement = new LGE(tokens, factory);
                }
                else if (IsName(tokens))
                {
                    return new Qy(text, null, Sb.G);
                }
                else
                {
                    throw ResourceMessages.CreateError("sqlSyntaxException", "The SQL statement '{0}' is not supported.", text);
                }
            }
            statement.Text = text;
            foreach (QQ token in new QS(text).Tokens())
            {
                if (token.a == SW.Parameter)
                {
                    Sf marker = new Sf(SE.Parameter, null);
                    marker.Offset = token.Start;
                    statement.Markers.Add(marker);
                }
            }
            return new Qy(text, statement, Sb.X);
        }

        private static bool IsName(QS tokens)
        {
            List<QQ> list = tokens.Tokens();
            for (int index = 0; index < list.Count; index++)
            {
                bool name = list[index].a == SW.Word || list[index].a == SW.Quoted;
                if (index % 2 == 0 ? !name : !list[index].Equals("."))
                {
                    return false;
                }
            }
            return list.Count % 2 == 1;
        }
    }
}
