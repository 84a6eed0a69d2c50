using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace ODataClient {
	/// <summary>
	/// The JSON parser the readers use (over Newtonsoft.Json's JsonTextReader), with the calls of the
	/// XML parser. Text handed to Parse is gathered and Close parses it: the root value is named
	/// "json", each property by its name and each array item "". The handler gets
	/// OnJsonStartObject and OnJsonValueEnd around every value and AppendText with a plain value's
	/// JSON text, so its paths read /json/value/name.
	/// </summary>
	internal class JsonFeedReader {
		private IValueHandler handler = null;
		private StringBuilder pending = new StringBuilder();
		private KeyedTypeMap<string, string> properties = new KeyedTypeMap<string, string>();
		private bool streaming = true;

		public void SetContentHandler(IValueHandler contentHandler) {
			handler = contentHandler;
		}

		public void SetProperty(string property) {
			int index = property.IndexOf('=');
			if (index > 0) {
				properties.u(property.Substring(0, index).Trim().ToLowerInvariant(), property.Substring(index + 1));
			}
		}

		public void SetSansStreaming(bool value) {
			streaming = value;
		}

		public void Parse(string text) {
			pending.Append(text);
		}

		public void Close() {
			string text = pending.ToString();
			pending.Length = 0;
			if (text.Trim().Length == 0) {
				return;
			}
			using (JsonTextReader reader = new JsonTextReader(new StringReader(text))) {
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Decimal;
				if (reader.Read()) {
					ReadValue(reader, "json");
				}
			}
		}

		private void ReadValue(JsonTextReader reader, string name) {
			handler.OnJsonStartObject(name);
			switch (reader.TokenType) {
				case JsonToken.StartObject:
					while (reader.Read() && reader.TokenType != JsonToken.EndObject) {
						string property = (string)reader.Value;
						reader.Read();
						ReadValue(reader, property);
					}
					break;
				case JsonToken.StartArray:
					while (reader.Read() && reader.TokenType != JsonToken.EndArray) {
						ReadValue(reader, "");
					}
					break;
				case JsonToken.String:
					handler.AppendText(StringUtil.JsonQuote((string)reader.Value));
					break;
				case JsonToken.Boolean:
					handler.AppendText((bool)reader.Value ? "true" : "false");
					break;
				case JsonToken.Null:
				case JsonToken.Undefined:
					handler.AppendText("null");
					break;
				default:
					handler.AppendText(System.Convert.ToString(reader.Value, CultureInfo.InvariantCulture));
					break;
			}
			handler.OnJsonValueEnd(name);
		}

		public void Reset() {
			pending.Length = 0;
		}
	}
}
