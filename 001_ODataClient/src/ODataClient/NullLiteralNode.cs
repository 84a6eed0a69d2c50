namespace ODataClient {
	/// <summary>
	/// The * of a select list or of COUNT(*): all columns.
	/// </summary>
	internal class NullLiteralNode : ExpressionNode {
	}
}
