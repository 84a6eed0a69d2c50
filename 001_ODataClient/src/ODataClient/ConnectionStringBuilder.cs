using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace ODataClient {
	/// <summary>
	/// The SAX-style XML parser the readers use (over System.Xml's XmlReader). Text handed to H /
	/// Parse is gathered; H() / XmlEndDocument parses it and reports each element's start and end
	/// and its text to the content handler (W / XmlSetContentHandler). While a start is reported,
	/// P / XmlGetValue reads an attribute of that element by name, O gives the attribute count and
	/// Q / V the name and value at an index. Properties are set as "Name=value" (c / SetProperty).
	/// </summary>
	internal class ConnectionStringBuilder {
		private IJsonHandler handler = null;
		private StringBuilder pending = new StringBuilder();
		private KeyedTypeMap<string, string> properties = new KeyedTypeMap<string, string>();
		private bool streaming = true;
		private bool namespaceAware = true;
		private List<string> attributeNames = new List<string>();
		private List<string> attributeValues = new List<string>();

		public void W(IJsonHandler contentHandler) {
			handler = contentHandler;
		}

		public void XmlSetContentHandler(IJsonHandler contentHandler) {
			W(contentHandler);
		}

		public void c(string property) {
			int index = property.IndexOf('=');
			if (index > 0) {
				properties.u(property.Substring(0, index).Trim().ToLowerInvariant(), property.Substring(index + 1));
			}
		}

		public void SetProperty(string property) {
			c(property);
		}

		public void s(bool value) {
			streaming = value;
		}

		public void SetSansStreaming(bool value) {
			s(value);
		}

		public void E(bool value) {
			namespaceAware = value;
		}

		public void SetNamespaceAware(bool value) {
			E(value);
		}

		public void H(string text) {
			pending.Append(text);
		}

		public void Parse(string text) {
			H(text);
		}

		/// <summary>
		/// Parses the gathered text as one document. Names are reported with their prefix.
		/// </summary>
		public void H() {
			string text = pending.ToString();
			pending.Length = 0;
			if (text.Trim().Length == 0) {
				return;
			}
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			settings.IgnoreWhitespace = true;
			settings.IgnoreComments = true;
			settings.IgnoreProcessingInstructions = true;
			using (XmlReader reader = XmlReader.Create(new StringReader(text), settings)) {
				while (reader.Read()) {
					switch (reader.NodeType) {
						case XmlNodeType.Element:
							bool isEmpty = reader.IsEmptyElement;
							string name = reader.Name, localName = reader.LocalName, uri = reader.NamespaceURI;
							attributeNames.Clear();
							attributeValues.Clear();
							while (reader.MoveToNextAttribute()) {
								attributeNames.Add(reader.Name);
								attributeValues.Add(reader.Value);
							}
							reader.MoveToElement();
							handler.OnStartElement(uri, localName, name, isEmpty);
							if (isEmpty) {
								handler.OnEndElement(uri, localName, name, true);
							}
							break;
						case XmlNodeType.EndElement:
							handler.OnEndElement(reader.NamespaceURI, reader.LocalName, reader.Name, false);
							break;
						case XmlNodeType.Text:
						case XmlNodeType.CDATA:
						case XmlNodeType.SignificantWhitespace:
							handler.AppendText(reader.Value);
							break;
					}
				}
			}
		}

		public void XmlEndDocument() {
			H();
		}

		/// <summary>
		/// The value of the current element's attribute, matched by its full name and else by its name
		/// without prefix; "" when the element has none.
		/// </summary>
		public string P(string name) {
			int index = attributeNames.IndexOf(name);
			if (index < 0) {
				for (int k = 0; k < attributeNames.Count && index < 0; k++) {
					string local = attributeNames[k].Substring(attributeNames[k].IndexOf(':') + 1);
					if (local == name) {
						index = k;
					}
				}
			}
			return index < 0 ? "" : attributeValues[index];
		}

		public string XmlGetValue(string name) {
			return P(name);
		}

		public int O() {
			return attributeNames.Count;
		}

		public string Q(int index) {
			return attributeNames[index];
		}

		public string V(int index) {
			return attributeValues[index];
		}

		public void Reset() {
			pending.Length = 0;
			attributeNames.Clear();
			attributeValues.Clear();
		}
	}
}
