using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace ODataClient {
	/// <summary>
	/// Turns an OData Atom/XML response into result rows (over System.Xml's XmlReader). Each element
	/// at a row path (H; the nested paths of W when there are any) is a row; the text of the elements
	/// below it is named by their path below the row joined with "_" (content_properties_Name).
	/// Mapped paths (H, x: path to name; path@attribute for an attribute) are named by the mapping;
	/// those outside any row (count, links) go on every row. The text handed to M is read when x()
	/// is called; the rows are written tabular to the context and ended through the result sink (N).
	/// </summary>
	internal class XmlPayloadReader {
		private OperationContext context;
		private IResultSink sink = null;
		private StringBuilder pending = new StringBuilder();
		private NameValueList mappings = new NameValueList();
		private NameValueList collectionMappings = new NameValueList();
		private List<string> rowPaths = new List<string>();
		private List<string> nestedPaths = new List<string>();
		private string collectionFormat = "xml";
		private string encoding = "utf-8";
		private bool flagP, flagH;

		public XmlPayloadReader(OperationContext context) {
			this.context = context;
		}

		public void D(string charset) {
			encoding = charset;
		}

		public void F(string format) {
			collectionFormat = format;
		}

		public void P(bool value) {
			flagP = value;
		}

		public void H(bool value) {
			flagH = value;
		}

		public void N(IResultSink resultSink) {
			sink = resultSink;
		}

		public void W(EntryCollection<string> paths) {
			nestedPaths = new List<string>(paths);
		}

		public void x(NameValueList collections) {
			collectionMappings = collections;
		}

		public void H(NameValueList pathMappings, EntryCollection<string> paths, bool value) {
			mappings = pathMappings;
			rowPaths = new List<string>(paths);
		}

		public void M(string text) {
			pending.Append(text);
		}

		public void x() {
			string text = pending.ToString();
			pending.Length = 0;
			// A body that is no markup, such as the number a $count request returns, holds no rows.
			if (!text.TrimStart().StartsWith("<")) {
				return;
			}
			List<string> paths = nestedPaths.Count > 0 ? nestedPaths : rowPaths;
			List<KeyedTypeMap<string, object>> rows = new List<KeyedTypeMap<string, object>>();
			KeyedTypeMap<string, object> shared = new KeyedTypeMap<string, object>();
			KeyedTypeMap<string, object> row = null;
			string path = "", rowPath = null, value = "";
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			settings.IgnoreWhitespace = true;
			using (XmlReader reader = XmlReader.Create(new StringReader(text), settings)) {
				while (reader.Read()) {
					if (reader.NodeType == XmlNodeType.Element) {
						path = path + "/" + reader.LocalName;
						value = "";
						if (row == null && paths.Contains(path)) {
							row = new KeyedTypeMap<string, object>();
							rowPath = path;
							rows.Add(row);
						}
						bool isEmpty = reader.IsEmptyElement;
						while (reader.MoveToNextAttribute()) {
							Put(path + "@" + reader.LocalName, null, reader.Value, row, rowPath, shared);
						}
						reader.MoveToElement();
						if (isEmpty) {
							End(ref path, ref row, ref rowPath, "", shared);
						}
					} else if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA) {
						value += reader.Value;
					} else if (reader.NodeType == XmlNodeType.EndElement) {
						End(ref path, ref row, ref rowPath, value, shared);
						value = "";
					}
				}
			}
			PayloadRows.Write(context, sink, rows, shared);
		}

		private void End(ref string path, ref KeyedTypeMap<string, object> row, ref string rowPath, string value, KeyedTypeMap<string, object> shared) {
			if (row != null && path.Equals(rowPath)) {
				row = null;
				rowPath = null;
			} else {
				string name = row != null ? path.Substring(rowPath.Length + 1).Replace('/', '_') : null;
				Put(path, name, value, row, rowPath, shared);
			}
			path = path.Substring(0, path.LastIndexOf('/'));
		}

		private void Put(string path, string name, string value, KeyedTypeMap<string, object> row, string rowPath, KeyedTypeMap<string, object> shared) {
			string mapped = (string)(mappings.rp(path) ?? collectionMappings.rp(path));
			if (row != null && (mapped ?? name) != null) {
				if (!row.ContainsKey(mapped ?? name)) {
					row.u(mapped ?? name, value);
				}
			} else if (row == null && mapped != null && !shared.ContainsKey(mapped)) {
				shared.u(mapped, value);
			}
		}
	}
}
