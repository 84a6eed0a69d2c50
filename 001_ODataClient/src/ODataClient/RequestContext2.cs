namespace ODataClient {
	/// <summary>
	/// A parsed SELECT, which is also the EntityType of its FROM table: gp the select list, gf the
	/// WHERE condition (null when there is none), wT the ORDER BY items, H the LIMIT and O the
	/// OFFSET (-1 when absent). Yo gives the table a qualifier stands for, k the select item named
	/// with an alias. GetStatement / y give the statement it belongs to and its SQL.
	/// </summary>
	internal class RequestContext2 : EntityType {
		internal NodeList<SyntaxNode> Items = new NodeList<SyntaxNode>();
		internal ExpressionNode Where = null;
		internal NodeList<SortItemNode> OrderBy = new NodeList<SortItemNode>();
		internal int Limit = -1;
		internal int Offset = -1;
		internal string TableAlias = "";
		internal SqlParser Statement = null;

		public RequestContext2(string table) : base(table) {
		}

		public NodeList<SyntaxNode> gp() {
			return Items;
		}

		public ExpressionNode gf() {
			return Where;
		}

		public NodeList<SortItemNode> wT() {
			return OrderBy;
		}

		public int H() {
			return Limit;
		}

		public int O() {
			return Offset;
		}

		/// <summary>
		/// The FROM table for its name or alias, another table for any other qualifier, null for
		/// none.
		/// </summary>
		public Context Yo(string qualifier) {
			if (StringUtil.UV(qualifier)) {
				return null;
			}
			if (StringUtil.UK(qualifier, j()) || StringUtil.UK(qualifier, TableAlias)) {
				return new Context(j());
			}
			return new Context(qualifier);
		}

		/// <summary>
		/// The select item named alias with AS, null when none is.
		/// </summary>
		public SyntaxNode k(string qualifier, string alias) {
			using (NodeEnumerator<SyntaxNode> items = Items.H()) {
				while (items.MoveNext()) {
					if (!StringUtil.UV(items.Current.Alias) && StringUtil.UK(items.Current.Alias, alias)) {
						return items.Current;
					}
				}
			}
			return null;
		}

		public SqlParser GetStatement() {
			return Statement;
		}

		public string y() {
			return Statement.ToSql();
		}
	}
}
