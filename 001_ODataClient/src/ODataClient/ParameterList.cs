namespace ODataClient {
	/// <summary>
	/// The parameters a command hands to its statement, in order.
	/// </summary>
	internal class ParameterList : ItemList<ParameterInfo> {
	}
}
