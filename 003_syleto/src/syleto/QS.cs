namespace syleto
{
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// The tokens of an SQL text, read in order. y() reads the next token, V() looks at it without
    /// reading, g() gives the token read last (the first token before any read) and i() tells the
    /// end of input. Past the end every read gives an end token whose text is null. Comments are
    /// skipped.
    /// </summary>
    internal class QS
    {
        private readonly string text;

        private readonly List<QQ> tokens;

        private readonly QQ end;

        private int next;

        private QQ current;

        public QS(string text)
        {
            this.text = text ?? "";
            this.tokens = Tokenize(this.text);
            this.end = new QQ(null, SW.End, this.text.Length, this.text.Length);
            this.current = this.tokens.Count > 0 ? this.tokens[0] : this.end;
        }

        public QQ y()
        {
            this.current = this.next < this.tokens.Count ? this.tokens[this.next++] : this.end;
            return this.current;
        }

        public QQ V()
        {
            return this.next < this.tokens.Count ? this.tokens[this.next] : this.end;
        }

        public QQ g()
        {
            return this.current;
        }

        public bool i()
        {
            return this.next >= this.tokens.Count;
        }

        /// <summary>
        /// Reads a keyword: the next token must be the unquoted word given, else a syntax error.
        /// </summary>
        public void C(string keyword)
        {
            QQ token = this.y();
            if (token.a != SW.Word || !token.Equals(keyword))
            {
                throw SyntaxError(token);
            }
        }

        /// <summary>
        /// Reads a token whose text must be the one given (a word or a symbol), else a syntax error.
        /// </summary>
        public void E(string expected)
        {
            QQ token = this.y();
            if (!token.Equals(expected))
            {
                throw SyntaxError(token);
            }
        }

        // the whole text
        public string K()
        {
            return this.text;
        }

        internal List<QQ> Tokens()
        {
            return this.tokens;
        }

        private LC SyntaxError(QQ token)
        {
            return ResourceMessages.CreateError("sqlSyntaxException", "There is an error in the SQL syntax near '{0}'.", token.Y ?? "");
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '$';
        }

        /// <summary>
        /// Words, quoted names (`x`, "x"), strings ('x', with '' and backslash escapes), numbers,
        /// variables (@x, @@x.y), ? markers and symbols; multi-character operators stay one token.
        /// </summary>
        private static List<QQ> Tokenize(string text)
        {
            List<QQ> result = new List<QQ>();
            int length = text.Length;
            int index = 0;
            while (index < length)
            {
                char c = text[index];
                int start = index;
                if (char.IsWhiteSpace(c))
                {
                    index++;
                }
                else if (c == '#' || (c == '-' && index + 1 < length && text[index + 1] == '-'))
                {
                    while (index < length && text[index] != '\n')
                    {
                        index++;
                    }
                }
                else if (c == '/' && index + 1 < length && text[index + 1] == '*')
                {
                    int close = text.IndexOf("*/", index + 2);
                    index = close < 0 ? length : close + 2;
                }
                else if (c == '[')
                {
                    // a name in brackets, as SQL Server clients quote names (USE [db])
                    int close = text.IndexOf(']', index + 1);
                    string name = close < 0 ? text.Substring(index + 1) : text.Substring(index + 1, close - index - 1);
                    index = close < 0 ? length : close + 1;
                    result.Add(new QQ(name, SW.Quoted, start, index));
                }
                else if (c == '\'' || c == '"' || c == '`')
                {
                    StringBuilder value = new StringBuilder();
                    index++;
                    while (index < length)
                    {
                        char d = text[index];
                        if (d == c)
                        {
                            if (index + 1 < length && text[index + 1] == c)
                            {
                                value.Append(c);
                                index += 2;
                                continue;
                            }
                            index++;
                            break;
                        }
                        if (d == '\\' && c != '`' && index + 1 < length)
                        {
                            value.Append(text[index + 1]);
                            index += 2;
                            continue;
                        }
                        value.Append(d);
                        index++;
                    }
                    result.Add(new QQ(value.ToString(), c == '\'' ? SW.String : SW.Quoted, start, index));
                }
                else if (char.IsDigit(c) || (c == '.' && index + 1 < length && char.IsDigit(text[index + 1])))
                {
                    while (index < length && (char.IsLetterOrDigit(text[index]) || text[index] == '.'
                        || ((text[index] == '+' || text[index] == '-') && (text[index - 1] == 'e' || text[index - 1] == 'E'))))
                    {
                        index++;
                    }
                    result.Add(new QQ(text.Substring(start, index - start), SW.Number, start, index));
                }
                else if (c == '@')
                {
                    index++;
                    if (index < length && text[index] == '@')
                    {
                        index++;
                    }
                    while (index < length && (IsWordChar(text[index]) || text[index] == '.'))
                    {
                        index++;
                    }
                    result.Add(new QQ(text.Substring(start, index - start), SW.Variable, start, index));
                }
                else if (IsWordChar(c))
                {
                    while (index < length && IsWordChar(text[index]))
                    {
                        index++;
                    }
                    result.Add(new QQ(text.Substring(start, index - start), SW.Word, start, index));
                }
                else if (c == '?')
                {
                    index++;
                    result.Add(new QQ("?", SW.Parameter, start, index));
                }
                else
                {
                    index++;
                    if (index < length)
                    {
                        string pair = text.Substring(start, 2);
                        if (pair == "<=" || pair == ">=" || pair == "<>" || pair == "!=" || pair == ":=" || pair == "||" || pair == "&&")
                        {
                            index++;
                            if (pair == "<=" && index < length && text[index] == '>')
                            {
                                index++;
                            }
                        }
                    }
                    result.Add(new QQ(text.Substring(start, index - start), SW.Symbol, start, index));
                }
            }
            return result;
        }
    }
}
