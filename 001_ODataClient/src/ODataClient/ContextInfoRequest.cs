using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// Reads the XML answer of a SharePoint contextinfo request: bQ parses it, z tells whether a path
	/// (/GetContextWebInformation/FormDigestValue) holds a value, k selects that path and F gives
	/// the selected value.
	/// </summary>
	internal class ContextInfoRequest : IJsonHandler {
		private Dictionary<string, string> values = new Dictionary<string, string>();
		private string path = "";
		private string text = "";
		private string selected = "";

		public void bQ(string xml) {
			ConnectionStringBuilder parser = new ConnectionStringBuilder();
			parser.W(this);
			parser.H(xml);
			parser.H();
		}

		public bool z(string valuePath) {
			return values.ContainsKey(valuePath);
		}

		public void k(string valuePath) {
			string value;
			selected = values.TryGetValue(valuePath, out value) ? value : "";
		}

		public string F() {
			return selected;
		}

		public void OnStartElement(string namespaceUri, string localName, string name, bool isEmpty) {
			path = path + "/" + name.Substring(name.IndexOf(':') + 1);
			text = "";
		}

		public void OnEndElement(string namespaceUri, string localName, string name, bool isEmpty) {
			if (!values.ContainsKey(path)) {
				values[path] = text;
			}
			path = path.Substring(0, path.LastIndexOf('/'));
			text = "";
		}

		public void AppendText(string value) {
			text += value;
		}
	}
}
