/*
 * Builds a ';'-separated list of key=value pairs: d appends a pair to builder and W returns the
 * text so far.
 */
using System;
using System.Text.RegularExpressions;
namespace syleto
{
	internal class EJ
	{
		private dmO builder = new dmO();
		private static Regex SafeValuePattern = new Regex("^[^\"'=;\\s\\p{Cc}]*$", RegexOptions.Compiled);
		public void d(string key, string value)
		{
			EJ.AppendPair(this.builder, key, value);
		}
		public string W()
		{
			string result = this.builder.ToString();
			return result;
		}
		private static void AppendPair(dmO target, string key, string value)
		{
			// A null key adds nothing; a null value leaves "key=" with no value after it.
			bool flag = key == null;
			if (!flag)
			{
				flag = (target.a() > 0 && target.E(target.a() - 1) != ';');
				if (flag)
				{
					target.Uj(";");
				}
				target.Uj(key.Replace("=", "=="));
				target.Uj("=");
				flag = (value != null);
				if (flag)
				{
					// Values free of quotes, '=', ';', whitespace and control characters go in as
					// is, and an empty value is written as ''. Other values use single quotes if
					// they hold a double quote but no single quote; otherwise they use double
					// quotes with inner ones doubled, so a b becomes "a b".
					flag = EJ.SafeValuePattern.IsMatch(value);
					if (flag)
					{
						target.Uj(value.Equals("") ? "''" : value);
					}
					else
					{
						flag = (value.IndexOf('"') > -1 && value.IndexOf('\'') == -1);
						if (flag)
						{
							target.Uj('\'');
							target.Uj(value);
							target.Uj('\'');
						}
						else
						{
							target.Uj('"');
							target.Uj(value.Replace("\"", "\"\""));
							target.Uj('"');
						}
					}
				}
			}
		}
	}
}
