namespace ODataClient {
	/// <summary>
	/// The direction of an ORDER BY item.
	/// </summary>
	internal enum SortDirection {
		Ascending,
		Descending
	}
}
