namespace ODataClient {
	/// <summary>
	/// A comparison: V the left operand, c the operator, N the right operand (for IN a ConstantNode
	/// holding the value list).
	/// </summary>
	internal class BinaryOperatorNode : ExpressionNode {
		private ExpressionNode left;
		private FilterOperator op;
		private ExpressionNode right;

		public BinaryOperatorNode(ExpressionNode left, FilterOperator op, ExpressionNode right) {
			this.left = left;
			this.op = op;
			this.right = right;
		}

		public ExpressionNode V() {
			return left;
		}

		public FilterOperator c() {
			return op;
		}

		public ExpressionNode N() {
			return right;
		}
	}
}
