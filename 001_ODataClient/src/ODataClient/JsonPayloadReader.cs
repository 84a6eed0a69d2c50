using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace ODataClient {
	/// <summary>
	/// Turns an OData JSON response into result rows (over Newtonsoft.Json's JsonTextReader). Each
	/// object at a row path (K; the nested paths of G when there are any) is a row; its values are
	/// named by their path below the row joined with "_", arrays of plain values are kept as JSON
	/// text. Values at mapped paths (K: path to name, a name with dots written [name]) are named by
	/// the mapping; those outside any row (count, next link) go on every row. The text handed to x
	/// is read when A is called; the rows are written tabular to the context and ended through the
	/// result sink (j).
	/// </summary>
	internal class JsonPayloadReader {
		public static int aex = 1;

		private OperationContext context;
		private IResultSink sink = null;
		private StringBuilder pending = new StringBuilder();
		private NameValueList mappings = new NameValueList();
		private NameValueList collectionMappings = new NameValueList();
		private List<string> rowPaths = new List<string>();
		private List<string> nestedPaths = new List<string>();
		private int mode = 0;
		private string collectionFormat = "json";
		private bool flagI, flagE, flagS, flagK;
		private string encoding = "utf-8";

		public JsonPayloadReader(OperationContext context) {
			this.context = context;
		}

		public void R(int value) {
			mode = value;
		}

		public void N(string format) {
			collectionFormat = format;
		}

		public void i(bool value) {
			flagI = value;
		}

		public void j(IResultSink resultSink) {
			sink = resultSink;
		}

		public void E(bool value) {
			flagE = value;
		}

		public void s(bool value) {
			flagS = value;
		}

		public void u(string charset) {
			encoding = charset;
		}

		public void G(EntryCollection<string> paths) {
			nestedPaths = new List<string>(paths);
		}

		public void V(NameValueList collections) {
			collectionMappings = collections;
		}

		public void K(NameValueList pathMappings, EntryCollection<string> paths, bool value) {
			mappings = new NameValueList();
			FieldEnumerator names = pathMappings.W();
			while (names.JS()) {
				string path = (string)names.JK();
				mappings.E(path.Replace("[", "").Replace("]", ""), pathMappings.rp(path));
			}
			rowPaths = new List<string>(paths);
			flagK = value;
		}

		public void x(string text) {
			pending.Append(text);
		}

		public void A() {
			string text = pending.ToString();
			pending.Length = 0;
			if (text.Trim().Length == 0) {
				return;
			}
			List<string> paths = new List<string>();
			foreach (string path in nestedPaths.Count > 0 ? nestedPaths : rowPaths) {
				paths.Add(path.TrimEnd('/'));
			}
			List<KeyedTypeMap<string, object>> rows = new List<KeyedTypeMap<string, object>>();
			KeyedTypeMap<string, object> shared = new KeyedTypeMap<string, object>();
			using (JsonTextReader reader = new JsonTextReader(new StringReader(text))) {
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Decimal;
				if (reader.Read()) {
					Read(reader, "/json", paths, null, "", rows, shared);
				}
			}
			PayloadRows.Write(context, sink, rows, shared);
		}

		private void Read(JsonTextReader reader, string path, List<string> paths, KeyedTypeMap<string, object> row, string name, List<KeyedTypeMap<string, object>> rows, KeyedTypeMap<string, object> shared) {
			if (reader.TokenType == JsonToken.StartObject) {
				KeyedTypeMap<string, object> target = row;
				string prefix = name;
				if (paths.Contains(path)) {
					target = new KeyedTypeMap<string, object>();
					prefix = "";
					rows.Add(target);
				}
				while (reader.Read() && reader.TokenType != JsonToken.EndObject) {
					string property = (string)reader.Value;
					reader.Read();
					Read(reader, path + "/" + property, paths, target, (prefix.Length > 0 ? prefix + "_" : "") + property, rows, shared);
				}
			} else if (reader.TokenType == JsonToken.StartArray) {
				int depth = reader.Depth;
				StringBuilder raw = new StringBuilder();
				bool plain = true;
				while (reader.Read() && !(reader.TokenType == JsonToken.EndArray && reader.Depth == depth)) {
					if (reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.StartArray) {
						plain = false;
						Read(reader, path, paths, row, name, rows, shared);
					} else {
						raw.Append(raw.Length > 0 ? "," : "").Append(reader.TokenType == JsonToken.String ? StringUtil.JsonQuote((string)reader.Value) : Literal(reader));
					}
				}
				if (plain) {
					Put(path, row, name, "[" + raw + "]", shared);
				}
			} else {
				Put(path, row, name, reader.TokenType == JsonToken.Null ? null : reader.TokenType == JsonToken.String ? reader.Value : Literal(reader), shared);
			}
		}

		private static string Literal(JsonTextReader reader) {
			if (reader.TokenType == JsonToken.Boolean) {
				return (bool)reader.Value ? "true" : "false";
			}
			return System.Convert.ToString(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
		}

		private void Put(string path, KeyedTypeMap<string, object> row, string name, object value, KeyedTypeMap<string, object> shared) {
			string mapped = (string)(mappings.rp(path) ?? collectionMappings.rp(path));
			if (row != null) {
				row.u(mapped ?? name, value);
			} else if (mapped != null) {
				shared.u(mapped, value);
			}
		}
	}
}
