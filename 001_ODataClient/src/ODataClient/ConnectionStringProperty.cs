namespace ODataClient {
	/// <summary>
	/// One name=value pair read by ConnectionStringParser.
	/// </summary>
	internal class ConnectionStringProperty {
		public string Property;
		public string Value;

		public ConnectionStringProperty(string property, string value) {
			Property = property;
			Value = value;
		}
	}
}
