using System.Text;

namespace ODataClient {
	/// <summary>
	/// Writes name=value pairs as connection-string text, separated by ';'. A value with a ';',
	/// a quote or leading or trailing blanks is written in double quotes, a double quote in it
	/// doubled; ConnectionStringParser and the ADO.NET builder read it back as it was.
	/// </summary>
	internal class ConnectionStringWriter {
		private StringBuilder text = new StringBuilder();

		public void Add(string name, string value) {
			if (text.Length > 0) {
				text.Append(';');
			}
			text.Append(name).Append('=');
			value = value ?? "";
			if (value.IndexOf(';') >= 0 || value.IndexOf('"') >= 0 || value.IndexOf('\'') >= 0 || value.Trim().Length != value.Length) {
				text.Append('"').Append(value.Replace("\"", "\"\"")).Append('"');
			} else {
				text.Append(value);
			}
		}

		public string ToConnectionString() {
			return text.ToString();
		}
	}
}
