using System;

namespace syleto
{
	/// <summary>
	/// Static string helpers.
	/// </summary>
	internal static class dmr
	{
		// equal, ignoring case
		public static bool u(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		// the text from a position on
		public static string p(string value, int start)
		{
			return value.Substring(start);
		}

		public static string Q(string value, int start, int length)
		{
			return value.Substring(start, Math.Min(length, value.Length - start));
		}

		public static string[] W(string value, string separator)
		{
			return value.Split(new string[] { separator }, StringSplitOptions.None);
		}
	}
}
