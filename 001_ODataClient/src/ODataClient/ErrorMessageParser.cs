using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// Reads the message of an OData error body (JSON or XML) at the first of the message paths that
	/// the body holds, with the code found at the code paths in front as "[code] ". Paths are given
	/// comma-separated, as ErrorPaths lists them (/json/error/message, /error/message, ...).
	/// </summary>
	internal class ErrorMessageParser : IJsonHandler, IValueHandler {
		private Dictionary<string, string> values = new Dictionary<string, string>();
		private string path = "";
		private string text = "";

		public static string m(string body, string format, string defaultMessage, string defaultCode, string messagePaths, string codePaths, object options) {
			ErrorMessageParser parser = new ErrorMessageParser();
			try {
				if (body.TrimStart().StartsWith("{")) {
					JsonFeedReader reader = new JsonFeedReader();
					reader.SetContentHandler(parser);
					reader.Parse(body);
					reader.Close();
				} else if (body.TrimStart().StartsWith("<")) {
					ConnectionStringBuilder reader = new ConnectionStringBuilder();
					reader.W(parser);
					reader.H(body);
					reader.H();
				}
			} catch (System.Exception) {
				// A body that is no JSON or XML carries no message.
			}
			string message = parser.Find(messagePaths, defaultMessage);
			string code = parser.Find(codePaths, defaultCode);
			if (StringUtil.UV(message)) {
				return message;
			}
			return StringUtil.UV(code) ? message : "[" + code + "] " + message;
		}

		private string Find(string paths, string defaultValue) {
			foreach (string candidate in StringUtil.Split(paths, ',')) {
				string value;
				if (values.TryGetValue(candidate.ToLowerInvariant(), out value) && !StringUtil.UV(value)) {
					return value;
				}
			}
			return defaultValue;
		}

		public void OnStartElement(string namespaceUri, string localName, string name, bool isEmpty) {
			path = path + "/" + name.Substring(name.IndexOf(':') + 1).ToLowerInvariant();
			text = "";
		}

		public void OnEndElement(string namespaceUri, string localName, string name, bool isEmpty) {
			if (!values.ContainsKey(path)) {
				values[path] = text;
			}
			path = path.Substring(0, path.LastIndexOf('/'));
			text = "";
		}

		public void OnJsonStartObject(string name) {
			path = path + "/" + name.ToLowerInvariant();
			text = "";
		}

		public void OnJsonValueEnd(string name) {
			if (!values.ContainsKey(path)) {
				values[path] = StringUtil.JsonUnquote(text, true);
			}
			path = path.Substring(0, path.LastIndexOf('/'));
			text = "";
		}

		public void AppendText(string value) {
			text += value;
		}
	}
}
