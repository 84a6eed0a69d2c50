namespace ODataClient {
	/// <summary>
	/// The entity an operation works on: its name and its schema namespace.
	/// </summary>
	internal class ContextState {
		public string EntityName = "";
		public string SchemaNamespace = "";
	}
}
