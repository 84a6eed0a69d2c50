using System;
using System.Globalization;
using System.Text;

namespace ODataClient {
	/// <summary>
	/// String helpers shared by the operations, the service and the readers. Most are called in two
	/// forms (for example UV and IsNullOrEmpty); each form runs the same code.
	/// </summary>
	internal class StringUtil {
		public static bool UV(string text) {
			return text == null || text.Length == 0;
		}

		public static bool IsNullOrEmpty(string text) {
			return UV(text);
		}

		public static bool IsBlank(string text) {
			return UV(text);
		}

		/// <summary>
		/// true, t, yes, y, on, 1 are true; false, f, no, n, off, 0 are false; anything else gives
		/// the default.
		/// </summary>
		public static bool UC(string text, bool defaultValue) {
			if (UV(text)) {
				return defaultValue;
			}
			switch (text.Trim().ToLowerInvariant()) {
				case "true": case "t": case "yes": case "y": case "on": case "1":
					return true;
				case "false": case "f": case "no": case "n": case "off": case "0":
					return false;
				default:
					return defaultValue;
			}
		}

		public static bool ParseBool(string text, bool defaultValue) {
			return UC(text, defaultValue);
		}

		public static bool ToBool(string text, bool defaultValue) {
			return UC(text, defaultValue);
		}

		public static bool UK(string text, string other) {
			return string.Equals(text, other, StringComparison.OrdinalIgnoreCase);
		}

		public static bool EqualsIgnoreCase(string text, string other) {
			return UK(text, other);
		}

		public static int Uw(string text) {
			return int.Parse(text.Trim(), CultureInfo.InvariantCulture);
		}

		public static int F(string text, int defaultValue) {
			int value;
			return !UV(text) && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static double j(string text, double defaultValue, IFormatProvider culture) {
			double value;
			return !UV(text) && double.TryParse(text.Trim(), NumberStyles.Float, culture, out value) ? value : defaultValue;
		}

		public static double ParseDouble(string text, double defaultValue, IFormatProvider culture) {
			return j(text, defaultValue, culture);
		}

		public static double g(string text, double defaultValue, IFormatProvider culture) {
			return j(text, defaultValue, culture);
		}

		public static double N(string text, double defaultValue) {
			return j(text, defaultValue, CultureInfo.InvariantCulture);
		}

		public static double ToDouble(string text, double defaultValue) {
			return j(text, defaultValue, CultureInfo.InvariantCulture);
		}

		public static bool IsNumeric(string text) {
			long value;
			return !UV(text) && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		}

		public static bool bg(string text) {
			return IsNumeric(text);
		}

		public static string i(string text, string find, string replacement) {
			return text == null ? null : text.Replace(find, replacement);
		}

		public static string[] Split(string text, string separator) {
			return UV(text) ? new string[0] : text.Split(new string[] { separator }, StringSplitOptions.None);
		}

		public static string[] Split(string text, char separator) {
			return UV(text) ? new string[0] : text.Split(separator);
		}

		public static string[] Split(string text, bool trim, char separator) {
			return P(text, trim, separator);
		}

		public static string[] Ut(string text, string separator) {
			return Split(text, separator);
		}

		public static string[] UI(string text, char separator) {
			return Split(text, separator);
		}

		/// <summary>
		/// Splits on the separator; with trim set each part is trimmed.
		/// </summary>
		public static string[] P(string text, bool trim, char separator) {
			string[] parts = Split(text, separator);
			if (trim) {
				for (int k = 0; k < parts.Length; k++) {
					parts[k] = parts[k].Trim();
				}
			}
			return parts;
		}

		/// <summary>
		/// A comma-separated list as an array, or null when the text is empty.
		/// </summary>
		public static string[] Ux(string text, bool trim) {
			return UV(text) ? null : P(text, trim, ',');
		}

		public static string Uh(string text) {
			return UV(text) ? "" : Uri.EscapeDataString(text);
		}

		public static string UrlEncode(string text) {
			return Uh(text);
		}

		public static string EncodeName(string text) {
			return Uh(text);
		}

		public static string UrlDecode(string text) {
			return UV(text) ? "" : Uri.UnescapeDataString(text);
		}

		public static string Um(string url) {
			return UrlDecode(url);
		}

		public static string dd(byte[] data, string charset) {
			Encoding encoding = UV(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
			return data == null ? "" : encoding.GetString(data);
		}

		public static string dm(object value) {
			return value == null ? "" : value.ToString();
		}

		public static string bf(Exception error) {
			return error == null ? "" : error.Message;
		}

		public static string GetMessage(Exception error) {
			return bf(error);
		}

		public static string Normalize(string text) {
			return text ?? "";
		}

		public static string db(string text) {
			return text ?? "";
		}

		public static string NormalizeName(string name) {
			return name ?? "";
		}

		public static string Up(string name) {
			return name == null ? "" : name.ToLowerInvariant();
		}

		/// <summary>
		/// The part after the last dot: Namespace.Container.Name gives Name.
		/// </summary>
		public static string ToSimpleName(string name) {
			return UV(name) ? "" : name.Substring(name.LastIndexOf('.') + 1);
		}

		public static string SimpleTableName(string name) {
			return ToSimpleName(name);
		}

		public static string JsonQuote(string text) {
			StringBuilder quoted = new StringBuilder("\"");
			foreach (char ch in text ?? "") {
				switch (ch) {
					case '"': quoted.Append("\\\""); break;
					case '\\': quoted.Append("\\\\"); break;
					case '\n': quoted.Append("\\n"); break;
					case '\r': quoted.Append("\\r"); break;
					case '\t': quoted.Append("\\t"); break;
					case '\b': quoted.Append("\\b"); break;
					case '\f': quoted.Append("\\f"); break;
					default:
						if (ch < ' ') {
							quoted.Append("\\u").Append(((int)ch).ToString("x4"));
						} else {
							quoted.Append(ch);
						}
						break;
				}
			}
			return quoted.Append('"').ToString();
		}

		/// <summary>
		/// Drops the surrounding quotes of a JSON string and, with unescape set, resolves its escapes.
		/// Text that is not quoted (numbers, true, null) is returned as it stands.
		/// </summary>
		public static string JsonUnquote(string text, bool unescape) {
			if (text == null) {
				return "";
			}
			string trimmed = text.Trim();
			if (trimmed.Length < 2 || trimmed[0] != '"' || trimmed[trimmed.Length - 1] != '"') {
				return text;
			}
			string inner = trimmed.Substring(1, trimmed.Length - 2);
			if (!unescape || inner.IndexOf('\\') < 0) {
				return inner;
			}
			StringBuilder plain = new StringBuilder();
			for (int k = 0; k < inner.Length; k++) {
				char ch = inner[k];
				if (ch != '\\' || k + 1 >= inner.Length) {
					plain.Append(ch);
					continue;
				}
				char next = inner[++k];
				switch (next) {
					case 'n': plain.Append('\n'); break;
					case 'r': plain.Append('\r'); break;
					case 't': plain.Append('\t'); break;
					case 'b': plain.Append('\b'); break;
					case 'f': plain.Append('\f'); break;
					case 'u':
						if (k + 4 < inner.Length) {
							plain.Append((char)Convert.ToInt32(inner.Substring(k + 1, 4), 16));
							k += 4;
						}
						break;
					default: plain.Append(next); break;
				}
			}
			return plain.ToString();
		}

		/// <summary>
		/// The value as a JSON literal: quoted when quote is set, as it stands otherwise.
		/// </summary>
		public static string ToJsonLiteral(string value, bool quote) {
			return quote ? JsonQuote(value) : value;
		}

		/// <summary>
		/// A key value as an OData literal: quoted (quotes doubled) unless numeric is set.
		/// </summary>
		public static string EncodeValue(string value, bool numeric) {
			return numeric ? value : "'" + (value ?? "").Replace("'", "''") + "'";
		}

		public static string XmlEscape(string text) {
			return System.Security.SecurityElement.Escape(text ?? "");
		}

		/// <summary>
		/// Copies every value of every name; with overwrite unset, names already present stay.
		/// </summary>
		public static void B(ParameterSet from, ParameterSet to, bool overwrite) {
			foreach (string name in from.GetAllNames()) {
				if (!overwrite && to.Count(name) > 0) {
					continue;
				}
				to.Remove(name);
				for (int k = 0; k < from.Count(name); k++) {
					to.Ie(name, from.GetAt(name, k), k);
				}
			}
		}

		public static void CopyParameters(ParameterSet from, ParameterSet to, bool overwrite) {
			B(from, to, overwrite);
		}

		/// <summary>
		/// The JSON and XML paths where an error body carries its message and code, handed to the
		/// HTTP request with the other inputs.
		/// </summary>
		public static void SetErrorPaths(ParameterSet parameters, string[] messagePaths, string[] codePaths) {
			parameters.Set("errormessagepaths", dI(messagePaths));
			parameters.Set("errorcodepaths", dI(codePaths));
		}

		public static string dI(string[] items) {
			return items == null ? "" : string.Join(",", items);
		}
	}
}
