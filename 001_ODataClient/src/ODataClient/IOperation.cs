namespace ODataClient {
	/// <summary>
	/// An operation the engine runs by its registered name (OperationRegistry) with an
	/// OperationContext that carries its inputs and receives its output rows.
	/// </summary>
	internal interface IOperation {
		void Execute(OperationContext context);
	}
}
