using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// Loads the entity rows a navigation value stands for: a JSON object or array of objects, or an
	/// XML element whose child elements are the rows, each row holding its properties' values. A
	/// temporary table (#temp) is looked up among the session's tables.
	/// </summary>
	internal class ResourceLoader : IJsonHandler, IValueHandler {
		private List<ParameterSet> rows = new List<ParameterSet>();
		private ParameterSet row = null;
		private int depth = 0;
		private string name = "";
		private string text = "";

		public static ParameterSet[] Load(object session, string value, string table, string column, bool allColumns, bool required) {
			ResourceLoader loader = new ResourceLoader();
			string trimmed = value.TrimStart();
			if (trimmed.StartsWith("[") || trimmed.StartsWith("{")) {
				JsonFeedReader reader = new JsonFeedReader();
				reader.SetContentHandler(loader);
				reader.Parse(trimmed.StartsWith("{") ? "[" + trimmed + "]" : trimmed);
				reader.Close();
			} else if (trimmed.StartsWith("<")) {
				ConnectionStringBuilder reader = new ConnectionStringBuilder();
				reader.W(loader);
				reader.H(trimmed);
				reader.H();
			} else {
				throw ResourceStrings.CreateError("ResourceLoader", "Unable to find the table {0}.", value);
			}
			return loader.rows.ToArray();
		}

		public static void Release(object session, string value) {
		}

		// JSON: the root array (depth 1) holds the rows (depth 2), their properties are at depth 3.
		public void OnJsonStartObject(string valueName) {
			depth++;
			if (depth == 2) {
				row = new ParameterSet();
			}
			name = valueName;
			text = "";
		}

		public void OnJsonValueEnd(string valueName) {
			if (depth == 3 && row != null) {
				row.Set(valueName, StringUtil.JsonUnquote(text, true));
			} else if (depth == 2 && row != null) {
				rows.Add(row);
				row = null;
			}
			depth--;
			text = "";
		}

		// XML: the root element (depth 1) holds the rows (depth 2), their properties are at depth 3.
		public void OnStartElement(string namespaceUri, string localName, string elementName, bool isEmpty) {
			depth++;
			if (depth == 2) {
				row = new ParameterSet();
			}
			text = "";
		}

		public void OnEndElement(string namespaceUri, string localName, string elementName, bool isEmpty) {
			if (depth == 3 && row != null) {
				row.Set(elementName.Substring(elementName.IndexOf(':') + 1), text);
			} else if (depth == 2 && row != null) {
				rows.Add(row);
				row = null;
			}
			depth--;
			text = "";
		}

		public void AppendText(string value) {
			text += value;
		}
	}
}
