namespace ODataClient {
	/// <summary>
	/// Two conditions joined by AND or OR: B the left, G the operator, H the right.
	/// </summary>
	internal class LogicalNode : ExpressionNode {
		private ExpressionNode left;
		private LogicalOperator op;
		private ExpressionNode right;

		public LogicalNode(ExpressionNode left, LogicalOperator op, ExpressionNode right) {
			this.left = left;
			this.op = op;
			this.right = right;
		}

		public ExpressionNode B() {
			return left;
		}

		public LogicalOperator G() {
			return op;
		}

		public ExpressionNode H() {
			return right;
		}
	}
}
