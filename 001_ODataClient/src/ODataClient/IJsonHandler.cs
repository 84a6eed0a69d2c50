namespace ODataClient {
	/// <summary>
	/// Receives the elements and text the XML parser (ConnectionStringBuilder) reads.
	/// </summary>
	internal interface IJsonHandler {
		void OnStartElement(string namespaceUri, string localName, string name, bool isEmpty);
		void OnEndElement(string namespaceUri, string localName, string name, bool isEmpty);
		void AppendText(string text);
	}
}
