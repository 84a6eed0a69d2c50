using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// Reads rows out of an Atom document: RegisterParserMap names the element paths to read (path
	/// to column) and the path of the element that makes one row; WriteString parses the text and
	/// RowsReturned gives the rows read.
	/// </summary>
	internal class AtomFeedWriter : IJsonHandler {
		private OperationContext context;
		private NameValueList map = new NameValueList();
		private string rowPath = "";
		private EntryCollection<ParameterSet> rows = new EntryCollection<ParameterSet>();
		private ParameterSet row = null;
		private string path = "";
		private string text = "";

		public AtomFeedWriter(OperationContext context) {
			this.context = context;
		}

		public void RegisterParserMap(NameValueList parserMap, string rootPath, bool nested) {
			map = parserMap;
			rowPath = rootPath;
		}

		public void WriteString(string content) {
			ConnectionStringBuilder parser = new ConnectionStringBuilder();
			parser.W(this);
			parser.H(content);
			parser.H();
		}

		public EntryCollection<ParameterSet> RowsReturned() {
			return rows;
		}

		public void OnStartElement(string namespaceUri, string localName, string name, bool isEmpty) {
			path = path + "/" + name.Substring(name.IndexOf(':') + 1);
			text = "";
			if (path.Equals(rowPath)) {
				row = new ParameterSet();
			}
		}

		public void OnEndElement(string namespaceUri, string localName, string name, bool isEmpty) {
			if (row != null && map.ContainsKey(path) && row.Count((string)map.rp(path)) == 0) {
				row.Set((string)map.rp(path), text);
			}
			if (path.Equals(rowPath) && row != null) {
				rows.Add(row);
				row = null;
			}
			path = path.Substring(0, path.LastIndexOf('/'));
			text = "";
		}

		public void AppendText(string value) {
			text += value;
		}
	}
}
