namespace ODataClient {
	/// <summary>
	/// A function call: R the function name as written, wT its arguments (COUNT(*) has a
	/// NullLiteralNode for the *).
	/// </summary>
	internal class FunctionCallNode : ExpressionNode {
		private string name;
		private NodeList<ExpressionNode> arguments = new NodeList<ExpressionNode>();

		public FunctionCallNode(string name) {
			this.name = name;
		}

		public override string R() {
			return name;
		}

		public NodeList<ExpressionNode> wT() {
			return arguments;
		}
	}
}
