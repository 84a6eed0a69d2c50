namespace ODataClient {
	/// <summary>
	/// A negated condition: B the condition.
	/// </summary>
	internal class NotNode : ExpressionNode {
		private ExpressionNode operand;

		public NotNode(ExpressionNode operand) {
			this.operand = operand;
		}

		public ExpressionNode B() {
			return operand;
		}
	}
}
