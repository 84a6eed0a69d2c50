using System.Text;

namespace ODataClient {
	/// <summary>
	/// Reads connection-string text pair by pair: "name=value" separated by ';', names and
	/// unquoted values trimmed; a value in single or double quotes keeps its ';' and '=' and a
	/// doubled quote stands for one. A pair without '=' gives an empty value; empty pairs are
	/// skipped.
	/// </summary>
	internal class ConnectionStringParser {
		private string text;
		private int position = 0;

		public ConnectionStringParser(string text) {
			this.text = text ?? "";
		}

		/// <summary>
		/// The next pair, or null at the end of the text.
		/// </summary>
		public ConnectionStringProperty Next() {
			while (position < text.Length) {
				int start = position;
				while (position < text.Length && text[position] != '=' && text[position] != ';') {
					position++;
				}
				string name = text.Substring(start, position - start).Trim();
				string value = "";
				if (position < text.Length && text[position] == '=') {
					position++;
					value = ReadValue();
				}
				// Skips the separator after the pair.
				if (position < text.Length && text[position] == ';') {
					position++;
				}
				if (name.Length > 0) {
					return new ConnectionStringProperty(name, value);
				}
			}
			return null;
		}

		private string ReadValue() {
			while (position < text.Length && char.IsWhiteSpace(text[position])) {
				position++;
			}
			if (position < text.Length && (text[position] == '"' || text[position] == '\'')) {
				char quote = text[position++];
				StringBuilder value = new StringBuilder();
				while (position < text.Length) {
					char c = text[position++];
					if (c == quote) {
						if (position < text.Length && text[position] == quote) {
							value.Append(quote);
							position++;
						} else {
							break;
						}
					} else {
						value.Append(c);
					}
				}
				while (position < text.Length && text[position] != ';') {
					position++;
				}
				return value.ToString();
			}
			int start = position;
			while (position < text.Length && text[position] != ';') {
				position++;
			}
			return text.Substring(start, position - start).Trim();
		}
	}
}
