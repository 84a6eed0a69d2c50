namespace ODataClient {
	/// <summary>
	/// A node that stands for a value or a condition: a column, a constant, a function call, a
	/// comparison or a logical combination of conditions.
	/// </summary>
	internal abstract class ExpressionNode : SyntaxNode {
	}
}
