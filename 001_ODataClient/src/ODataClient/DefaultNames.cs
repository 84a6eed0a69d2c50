namespace ODataClient {
	/// <summary>
	/// Names given where a statement has none of its own.
	/// </summary>
	internal class DefaultNames {
		/// <summary>
		/// The name of a result that comes from no table.
		/// </summary>
		public const string ResultName = "Result";
	}
}
