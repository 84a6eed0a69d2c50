namespace ODataClient {
	/// <summary>
	/// An ORDER BY item: G the expression sorted on, O the direction.
	/// </summary>
	internal class SortItemNode : SyntaxNode {
		private ExpressionNode expression;
		private SortDirection direction;

		public SortItemNode(ExpressionNode expression, SortDirection direction) {
			this.expression = expression;
			this.direction = direction;
		}

		public ExpressionNode G() {
			return expression;
		}

		public SortDirection O() {
			return direction;
		}
	}
}
