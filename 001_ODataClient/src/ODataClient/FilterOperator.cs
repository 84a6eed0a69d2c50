namespace ODataClient {
	/// <summary>
	/// The operator of a comparison (BinaryOperatorNode).
	/// </summary>
	internal enum FilterOperator {
		Eq,
		NotEq,
		Less,
		LessEq,
		More,
		MoreEq,
		Like,
		NotLike,
		In,
		NotIn,
		IsTrue,
		SimilarTo
	}
}
