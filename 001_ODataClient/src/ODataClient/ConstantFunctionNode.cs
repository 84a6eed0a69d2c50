namespace ODataClient {
	/// <summary>
	/// A value function written without parentheses: CURRENT_DATE or CURRENT_TIMESTAMP.
	/// </summary>
	internal class ConstantFunctionNode : ExpressionNode {
		private string name;

		public ConstantFunctionNode(string name) {
			this.name = name;
		}

		public override string R() {
			return name;
		}
	}
}
