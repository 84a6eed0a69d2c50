using System.Collections.Generic;
using ValueKind = ODataClient.ConnectionHelper.ValueKind;

namespace ODataClient {
	/// <summary>
	/// A parsed SQL statement, the context item "query" the operations read. Parse reads
	/// SELECT items FROM table [WHERE ...] [ORDER BY ...] [LIMIT n [OFFSET m]];
	/// INSERT INTO table [(columns)] VALUES (values) or INSERT INTO table [(columns)] SELECT ...;
	/// UPDATE table SET column = value, ... [WHERE ...]; DELETE FROM table [WHERE ...].
	/// JJ / GetSelect give the SELECT, JF the statement when it is an INSERT, JV when it is a DELETE,
	/// t / GetTable its table, H / Q / GetSource the SELECT an INSERT takes its rows from (null when
	/// none), gd that source's SELECT and ToSql the statement's text. GetColumns and GetValues give
	/// the columns and values of an INSERT or of an UPDATE's SET, GetWhere the condition.
	/// </summary>
	internal class SqlParser {
		private string kind = "";
		private string sql = "";
		private EntityType table = null;
		private RequestContext2 select = null;
		private SqlParser source = null;
		private List<string> columns = new List<string>();
		private List<ExpressionNode> values = new List<ExpressionNode>();
		private ExpressionNode where = null;

		public static SqlParser Parse(string text) {
			Reader reader = new Reader(text);
			SqlParser statement = ReadStatement(reader);
			reader.Accept(";");
			if (!reader.AtEnd()) {
				throw reader.Error();
			}
			return statement;
		}

		public string GetKind() {
			return kind;
		}

		public RequestContext2 JJ() {
			return select;
		}

		public RequestContext2 GetSelect() {
			return select;
		}

		public RequestContext2 gd() {
			return select;
		}

		public SqlParser JF() {
			return kind == "INSERT" ? this : null;
		}

		public SqlParser JV() {
			return kind == "DELETE" ? this : null;
		}

		public EntityType t() {
			return table;
		}

		public EntityType GetTable() {
			return table;
		}

		public SqlParser H() {
			return source;
		}

		public SqlParser Q() {
			return source;
		}

		public SqlParser GetSource() {
			return source;
		}

		public string[] GetColumns() {
			return columns.ToArray();
		}

		public ExpressionNode[] GetValues() {
			return values.ToArray();
		}

		public ExpressionNode GetWhere() {
			return select != null ? select.gf() : where;
		}

		public string ToSql() {
			return sql;
		}

		private static SqlParser ReadStatement(Reader reader) {
			int start = reader.Position();
			SqlParser statement = new SqlParser();
			if (reader.AcceptWord("SELECT")) {
				statement.kind = "SELECT";
				statement.select = ReadSelect(reader);
				statement.select.Statement = statement;
				statement.table = statement.select;
			} else if (reader.AcceptWord("INSERT")) {
				statement.kind = "INSERT";
				reader.ExpectWord("INTO");
				statement.table = new EntityType(reader.Name());
				if (reader.Accept("(")) {
					do {
						statement.columns.Add(reader.Name());
					} while (reader.Accept(","));
					reader.Expect(")");
				}
				if (reader.AcceptWord("VALUES")) {
					reader.Expect("(");
					do {
						statement.values.Add(ReadOperand(reader));
					} while (reader.Accept(","));
					reader.Expect(")");
				} else if (reader.IsWord("SELECT")) {
					statement.source = ReadStatement(reader);
				} else {
					throw reader.Error();
				}
			} else if (reader.AcceptWord("UPDATE")) {
				statement.kind = "UPDATE";
				statement.table = new EntityType(reader.Name());
				reader.ExpectWord("SET");
				do {
					statement.columns.Add(reader.Name());
					reader.Expect("=");
					statement.values.Add(ReadOperand(reader));
				} while (reader.Accept(","));
				if (reader.AcceptWord("WHERE")) {
					statement.where = ReadCondition(reader);
				}
			} else if (reader.AcceptWord("DELETE")) {
				statement.kind = "DELETE";
				reader.ExpectWord("FROM");
				statement.table = new EntityType(reader.Name());
				if (reader.AcceptWord("WHERE")) {
					statement.where = ReadCondition(reader);
				}
			} else {
				throw reader.Error();
			}
			statement.sql = reader.Text(start);
			return statement;
		}

		private static RequestContext2 ReadSelect(Reader reader) {
			List<SyntaxNode> items = new List<SyntaxNode>();
			do {
				SyntaxNode item;
				if (reader.Accept("*")) {
					item = new NullLiteralNode();
				} else {
					item = ReadOperand(reader);
					if (reader.AcceptWord("AS") || reader.IsAlias()) {
						item.Alias = reader.Name();
					}
				}
				items.Add(item);
			} while (reader.Accept(","));
			reader.ExpectWord("FROM");
			RequestContext2 select = new RequestContext2(reader.Name());
			if (reader.AcceptWord("AS") || reader.IsAlias()) {
				select.TableAlias = reader.Name();
			}
			foreach (SyntaxNode item in items) {
				select.Items.Add(item);
			}
			if (reader.AcceptWord("WHERE")) {
				select.Where = ReadCondition(reader);
			}
			if (reader.AcceptWord("ORDER")) {
				reader.ExpectWord("BY");
				do {
					ExpressionNode expression = ReadOperand(reader);
					SortDirection direction = SortDirection.Ascending;
					if (reader.AcceptWord("DESC")) {
						direction = SortDirection.Descending;
					} else {
						reader.AcceptWord("ASC");
					}
					select.OrderBy.Add(new SortItemNode(expression, direction));
				} while (reader.Accept(","));
			}
			if (reader.AcceptWord("LIMIT")) {
				select.Limit = reader.Integer();
			}
			if (reader.AcceptWord("OFFSET")) {
				select.Offset = reader.Integer();
			}
			return select;
		}

		// condition := and {OR and}; and := not {AND not}; not := NOT not | predicate
		private static ExpressionNode ReadCondition(Reader reader) {
			ExpressionNode left = ReadAnd(reader);
			while (reader.AcceptWord("OR")) {
				left = new LogicalNode(left, LogicalOperator.Or, ReadAnd(reader));
			}
			return left;
		}

		private static ExpressionNode ReadAnd(Reader reader) {
			ExpressionNode left = ReadNot(reader);
			while (reader.AcceptWord("AND")) {
				left = new LogicalNode(left, LogicalOperator.And, ReadNot(reader));
			}
			return left;
		}

		private static ExpressionNode ReadNot(Reader reader) {
			if (reader.AcceptWord("NOT")) {
				return new NotNode(ReadNot(reader));
			}
			return ReadPredicate(reader);
		}

		private static ExpressionNode ReadPredicate(Reader reader) {
			if (reader.Accept("(")) {
				ExpressionNode inner = ReadCondition(reader);
				reader.Expect(")");
				return inner;
			}
			ExpressionNode left = ReadOperand(reader);
			bool not = reader.AcceptWord("NOT");
			if (reader.AcceptWord("LIKE")) {
				return new BinaryOperatorNode(left, not ? FilterOperator.NotLike : FilterOperator.Like, ReadOperand(reader));
			}
			if (reader.AcceptWord("IN")) {
				reader.Expect("(");
				ConstantNode list = null;
				do {
					ConstantNode value = ReadOperand(reader) as ConstantNode;
					if (value == null) {
						throw reader.Error();
					}
					if (list == null) {
						list = value;
					} else {
						list.AddValue(value.A());
					}
				} while (reader.Accept(","));
				reader.Expect(")");
				return new BinaryOperatorNode(left, not ? FilterOperator.NotIn : FilterOperator.In, list);
			}
			if (not) {
				throw reader.Error();
			}
			if (left is FunctionCallNode && !reader.IsComparison()) {
				return left;
			}
			FilterOperator op;
			if (reader.Accept("=")) {
				op = FilterOperator.Eq;
			} else if (reader.Accept("<>") || reader.Accept("!=")) {
				op = FilterOperator.NotEq;
			} else if (reader.Accept("<=")) {
				op = FilterOperator.LessEq;
			} else if (reader.Accept(">=")) {
				op = FilterOperator.MoreEq;
			} else if (reader.Accept("<")) {
				op = FilterOperator.Less;
			} else if (reader.Accept(">")) {
				op = FilterOperator.More;
			} else {
				throw reader.Error();
			}
			return new BinaryOperatorNode(left, op, ReadOperand(reader));
		}

		// predicate := ( condition ) | operand [NOT] LIKE operand | operand [NOT] IN (constants)
		//            | operand comparison operand | function call
		// operand := string | number | parameter | NULL | CURRENT_DATE | CURRENT_TIMESTAMP
		//          | name(arguments) | [qualifier.]column
		private static ExpressionNode ReadOperand(Reader reader) {
			Token token = reader.Next();
			if (token.Type == TokenType.String) {
				return new ConstantNode(ValueKind.String, token.Text);
			}
			if (token.Type == TokenType.Number) {
				return new ConstantNode(NumberKind(token.Text), token.Text);
			}
			if (token.Type == TokenType.Symbol && token.Text == "-" && reader.Peek().Type == TokenType.Number) {
				string number = "-" + reader.Next().Text;
				return new ConstantNode(NumberKind(number), number);
			}
			if (token.Type == TokenType.Parameter) {
				return new ConstantNode(ValueKind.String, null, token.Text);
			}
			if (token.Type == TokenType.Word && token.Is("NULL")) {
				return new ConstantNode(ValueKind.String, null);
			}
			if (token.Type == TokenType.Word && (token.Is("CURRENT_DATE") || token.Is("CURRENT_TIMESTAMP"))) {
				return new ConstantFunctionNode(token.Text);
			}
			if (token.Type != TokenType.Word && token.Type != TokenType.Quoted) {
				throw reader.Error(token);
			}
			if (token.Type == TokenType.Word && reader.Accept("(")) {
				FunctionCallNode call = new FunctionCallNode(token.Text);
				if (!reader.Accept(")")) {
					do {
						if (reader.Accept("*")) {
							call.wT().Add(new NullLiteralNode());
						} else {
							call.wT().Add(ReadOperand(reader));
						}
					} while (reader.Accept(","));
					reader.Expect(")");
				}
				return call;
			}
			if (reader.Accept(".")) {
				return new Invocation(token.Text, reader.Name());
			}
			return new Invocation("", token.Text);
		}

		private static ValueKind NumberKind(string number) {
			if (number.IndexOf('e') > -1 || number.IndexOf('E') > -1) {
				return ValueKind.Double;
			}
			return number.IndexOf('.') > -1 ? ValueKind.Decimal : ValueKind.Integer;
		}

		private enum TokenType {
			Word,
			Quoted,
			String,
			Number,
			Parameter,
			Symbol,
			End
		}

		private class Token {
			public TokenType Type;
			public string Text;
			public int Start;
			public int End;

			public bool Is(string word) {
				return Type == TokenType.Word && StringUtil.UK(Text, word);
			}
		}

		/// <summary>
		/// The tokens of the statement text and the position reached in them.
		/// </summary>
		private class Reader {
			private static readonly string[] Clauses = { "FROM", "WHERE", "ORDER", "LIMIT", "OFFSET", "SET", "VALUES", "SELECT", "AND", "OR", "NOT", "LIKE", "IN", "AS", "ASC", "DESC", "BY", "UNION", "GROUP", "HAVING", "JOIN", "ON", "INNER", "LEFT", "RIGHT" };
			private string text;
			private List<Token> tokens = new List<Token>();
			private int index = 0;

			public Reader(string text) {
				this.text = text ?? "";
				int i = 0;
				while (true) {
					while (i < this.text.Length && char.IsWhiteSpace(this.text[i])) {
						i++;
					}
					Token token = new Token();
					token.Start = i;
					if (i >= this.text.Length) {
						token.Type = TokenType.End;
						token.Text = "";
						token.End = i;
						tokens.Add(token);
						break;
					}
					char c = this.text[i];
					if (c == '\'') {
						token.Type = TokenType.String;
						token.Text = Quoted(ref i, '\'');
					} else if (c == '"' || c == '`') {
						token.Type = TokenType.Quoted;
						token.Text = Quoted(ref i, c);
					} else if (c == '[') {
						token.Type = TokenType.Quoted;
						token.Text = Quoted(ref i, ']');
					} else if (char.IsDigit(c) || (c == '.' && i + 1 < this.text.Length && char.IsDigit(this.text[i + 1]))) {
						int begin = i;
						while (i < this.text.Length && (char.IsDigit(this.text[i]) || this.text[i] == '.')) {
							i++;
						}
						if (i < this.text.Length && (this.text[i] == 'e' || this.text[i] == 'E')) {
							i++;
							if (i < this.text.Length && (this.text[i] == '+' || this.text[i] == '-')) {
								i++;
							}
							while (i < this.text.Length && char.IsDigit(this.text[i])) {
								i++;
							}
						}
						token.Type = TokenType.Number;
						token.Text = this.text.Substring(begin, i - begin);
					} else if (c == '@' || c == ':' || c == '?') {
						int begin = i++;
						while (c != '?' && i < this.text.Length && IsNameChar(this.text[i])) {
							i++;
						}
						token.Type = TokenType.Parameter;
						token.Text = this.text.Substring(begin, i - begin);
					} else if (IsNameChar(c)) {
						int begin = i;
						while (i < this.text.Length && IsNameChar(this.text[i])) {
							i++;
						}
						token.Type = TokenType.Word;
						token.Text = this.text.Substring(begin, i - begin);
					} else {
						token.Type = TokenType.Symbol;
						string pair = i + 1 < this.text.Length ? this.text.Substring(i, 2) : "";
						token.Text = pair == "<>" || pair == "!=" || pair == "<=" || pair == ">=" ? pair : c.ToString();
						i += token.Text.Length;
					}
					token.End = i;
					tokens.Add(token);
				}
			}

			private static bool IsNameChar(char c) {
				return char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';
			}

			// A quoted string or name; the closing quote written twice stands for itself.
			private string Quoted(ref int i, char close) {
				System.Text.StringBuilder value = new System.Text.StringBuilder();
				i++;
				while (true) {
					if (i >= text.Length) {
						throw ResourceStrings.CreateError("SQL Exception", "Malformed SQL statement: a quote is not closed in {0}", text);
					}
					if (text[i] == close) {
						if (i + 1 < text.Length && text[i + 1] == close) {
							value.Append(close);
							i += 2;
							continue;
						}
						i++;
						return value.ToString();
					}
					value.Append(text[i++]);
				}
			}

			public Token Peek() {
				return tokens[index];
			}

			public Token Next() {
				Token token = tokens[index];
				if (token.Type != TokenType.End) {
					index++;
				}
				return token;
			}

			public bool AtEnd() {
				return Peek().Type == TokenType.End;
			}

			public int Position() {
				return Peek().Start;
			}

			// The text from a position to the end of the last token read.
			public string Text(int start) {
				int end = index > 0 ? tokens[index - 1].End : start;
				return text.Substring(start, end - start);
			}

			public bool Accept(string symbol) {
				if (Peek().Type == TokenType.Symbol && Peek().Text == symbol) {
					index++;
					return true;
				}
				return false;
			}

			public void Expect(string symbol) {
				if (!Accept(symbol)) {
					throw Error();
				}
			}

			public bool IsComparison() {
				string symbol = Peek().Type == TokenType.Symbol ? Peek().Text : "";
				return symbol == "=" || symbol == "<>" || symbol == "!=" || symbol == "<" || symbol == "<=" || symbol == ">" || symbol == ">=";
			}

			public bool IsWord(string word) {
				return Peek().Is(word);
			}

			public bool AcceptWord(string word) {
				if (IsWord(word)) {
					index++;
					return true;
				}
				return false;
			}

			public void ExpectWord(string word) {
				if (!AcceptWord(word)) {
					throw Error();
				}
			}

			// A name right after an item or table, with no AS: any name that is no clause word.
			public bool IsAlias() {
				if (Peek().Type == TokenType.Quoted) {
					return true;
				}
				if (Peek().Type != TokenType.Word) {
					return false;
				}
				foreach (string clause in Clauses) {
					if (Peek().Is(clause)) {
						return false;
					}
				}
				return true;
			}

			public string Name() {
				Token token = Next();
				if (token.Type != TokenType.Word && token.Type != TokenType.Quoted) {
					throw Error(token);
				}
				return token.Text;
			}

			public int Integer() {
				Token token = Next();
				int value;
				if (token.Type != TokenType.Number || !int.TryParse(token.Text, out value)) {
					throw Error(token);
				}
				return value;
			}

			public System.Exception Error() {
				return Error(Peek());
			}

			public System.Exception Error(Token token) {
				string near = token.Type == TokenType.End ? "the end of the statement" : "'" + text.Substring(token.Start, token.End - token.Start) + "'";
				return ResourceStrings.CreateError("SQL Exception", "Malformed SQL statement: unexpected {0} in {1}", near, text);
			}
		}
	}
}
