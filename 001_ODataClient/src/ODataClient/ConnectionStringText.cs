using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// The text of a Config call read as connection-string text: its name=value pairs in order.
	/// </summary>
	internal class ConnectionStringText {
		private List<ConnectionStringProperty> properties = new List<ConnectionStringProperty>();

		public ConnectionStringText(string text) {
			ConnectionStringParser parser = new ConnectionStringParser(text);
			ConnectionStringProperty property;
			while ((property = parser.Next()) != null) {
				properties.Add(property);
			}
		}

		public List<ConnectionStringProperty> GetProperties() {
			return properties;
		}
	}
}
