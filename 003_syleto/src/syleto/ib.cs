using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace syleto
{
	/// <summary>
	/// Static helpers for strings, values read as text, paths and exceptions.
	/// </summary>
	internal static class ib
	{
		// null or empty
		public static bool TO(string value)
		{
			return value == null || value.Length == 0;
		}

		// equal, ignoring case
		public static bool dk(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		// equal, ignoring case
		public static bool dd(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		// the text of an exception
		public static string jW(Exception e)
		{
			return e == null ? "" : e.Message;
		}

		public static string dr(string format, params object[] args)
		{
			return string.Format(format, args);
		}

		public static bool J(object value, bool defaultValue)
		{
			if (value is bool)
			{
				return (bool)value;
			}
			string text = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
			if (TO(text))
			{
				return defaultValue;
			}
			if (dk(text, "true") || dk(text, "yes") || dk(text, "on"))
			{
				return true;
			}
			if (dk(text, "false") || dk(text, "no") || dk(text, "off"))
			{
				return false;
			}
			long number;
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
			{
				return number != 0;
			}
			return defaultValue;
		}

		// replace every match of a regular expression
		public static string J(string value, string pattern, string replacement)
		{
			return value == null ? null : Regex.Replace(value, pattern, replacement);
		}

		public static string TU(string value)
		{
			return value == null ? null : value.ToUpperInvariant();
		}

		public static string Ts(string value)
		{
			return value == null ? null : value.ToLowerInvariant();
		}

		public static string TK(string value)
		{
			return value == null ? null : value.Trim();
		}

		public static int S(object value, int defaultValue)
		{
			if (value is int)
			{
				return (int)value;
			}
			int result;
			string text = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static int Ty(string value)
		{
			return int.Parse(value.Trim(), CultureInfo.InvariantCulture);
		}

		public static byte Q(object value, byte defaultValue)
		{
			byte result;
			string text = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
			return byte.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static double m(string value, double defaultValue)
		{
			double result;
			return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static float H(string value, float defaultValue)
		{
			float result;
			return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static string p(object value, string defaultValue)
		{
			return value == null || value is DBNull ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		// an empty restriction is no restriction
		public static string Md(string value)
		{
			return TO(value) ? null : value;
		}

		public static bool O(string path)
		{
			return File.Exists(path);
		}

		public static string E(string path)
		{
			return Path.GetFileName(path);
		}

		public static string H(string path)
		{
			return Path.GetDirectoryName(path);
		}

		public static string[] db(string value, string separator)
		{
			return value.Split(new string[] { separator }, StringSplitOptions.None);
		}

		public static string[] dW(string value, char separator)
		{
			return value.Split(separator);
		}

		public static string[] H(string value, bool trim, char separator)
		{
			return n(value, trim, separator.ToString());
		}

		public static string[] n(string value, bool trim, string separator)
		{
			string[] parts = db(value, separator);
			if (trim)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					parts[i] = parts[i].Trim();
				}
			}
			return parts;
		}

		public static string dm(string separator, string[] values)
		{
			return string.Join(separator, values);
		}

		// SQL LIKE: % any run, _ one character
		public static bool Li(string pattern, string value)
		{
			StringBuilder regex = new StringBuilder("^");
			foreach (char c in pattern)
			{
				regex.Append(c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString()));
			}
			regex.Append("$");
			return Regex.IsMatch(value, regex.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		// the difference end - start in the given unit
		public static long B(DateTime end, DateTime start, string unit)
		{
			TimeSpan span = end - start;
			if (dk(unit, "second"))
			{
				return (long)span.TotalSeconds;
			}
			if (dk(unit, "minute"))
			{
				return (long)span.TotalMinutes;
			}
			return (long)span.TotalMilliseconds;
		}
	}
}
