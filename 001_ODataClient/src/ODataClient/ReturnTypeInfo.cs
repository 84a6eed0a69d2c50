namespace ODataClient {
	/// <summary>
	/// The ReturnType of a function or action import: I entity set, F entity set path, p type.
	/// </summary>
	internal class ReturnTypeInfo {
		public string I = "";
		public string F = "";
		public string p = "";
	}
}
