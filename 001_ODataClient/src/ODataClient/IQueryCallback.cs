namespace ODataClient {
	/// <summary>
	/// Receives each output row of an operation run through OperationContext.Query.
	/// </summary>
	internal interface IQueryCallback {
		void HandleNextPage(ParameterSet row);
	}
}
