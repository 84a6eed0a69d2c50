namespace ODataClient {
	/// <summary>
	/// The operator of a LogicalNode.
	/// </summary>
	internal enum LogicalOperator {
		And,
		Or
	}
}
