/*
 * Turns integer option bits into .NET RegexOptions, keeps a pattern, and runs Regex.Matches on
 * input, wrapping the results with the input in nJC; the static Replace builds a default matcher
 * and returns the input unchanged when nJC.f() is false.
 */
using System.Text.RegularExpressions;

namespace fao170I
{
	internal sealed class RegexMatcher
	{
		public RegexMatcher(string pattern) : this(pattern, 0)
		{
		}

		private RegexOptions regexOptions = RegexOptions.None;

		private string regexPattern = "";

		public RegexMatcher(string pattern, int options)
		{
			this.regexOptions = RegexOptions.None;
			// Bit 2 is only checked when bit 1 is clear, so options 3 gives Singleline without
			// Multiline.
			bool flag = (options & 1) == 1;
			if (flag)
			{
				this.regexOptions |= RegexOptions.Singleline;
			}
			else
			{
				flag = ((options & 2) == 2);
				if (flag)
				{
					this.regexOptions |= RegexOptions.Multiline;
				}
			}
			flag = ((options & 4) == 4);
			if (flag)
			{
				this.regexOptions |= RegexOptions.IgnoreCase;
			}
			// Always added, so IgnoreCase matching does not depend on the current culture.
			this.regexOptions |= RegexOptions.CultureInvariant;
			this.regexPattern = pattern;
		}

		public nJC Match(string s)
		{
			nJC result = new nJC(s, Regex.Matches(s, this.regexPattern, this.regexOptions));
			return result;
		}

		public static string Replace(string expr, string exspr, string replacementText)
		{
			// Options 0 makes the match case-sensitive.
			RegexMatcher matcher = new RegexMatcher(exspr, 0);
			nJC matches = matcher.Match(expr);
			string result;
			bool flag = !matches.f();
			if (flag)
			{
				result = expr;
			}
			else
			{
				result = matches.e(replacementText);
			}
			return result;
		}
	}
}
