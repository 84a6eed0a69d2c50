using System;

namespace syleto
{
	/// <summary>
	/// Looks message texts up in a catalog and formats them.
	/// </summary>
	internal static class ik
	{
		// the language the catalogs hold
		public static string t = "en";

		public static string k(di catalog, string key, params object[] args)
		{
			string text = catalog.P(t, key);
			if (args == null || args.Length == 0)
			{
				return text;
			}
			return string.Format(text, args);
		}

		public static LC b(di catalog, string code, string key, params object[] args)
		{
			return new LC(code, k(catalog, key, args));
		}
	}
}
