/*
 * Turns a pattern and bit flags into RegexOptions once, at construction; each Matches call then
 * runs that pattern over an input and hands both the input and the matches to RegexMatchSet.
 * ReplaceIfMatch chains these steps for a one-off pattern.
 */
using System.Text.RegularExpressions;

namespace FileWriting
{
    internal sealed class RegexMatcher
    {
        public RegexMatcher(string pattern) : this(pattern, 0)
        {
        }

        public RegexMatcher(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 is checked before bit 2, so flags 3 gives Singleline only, never Multiline.
            if ((flags & 1) == 1)
            {
                options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4)
            {
                options |= RegexOptions.IgnoreCase;
            }
            // Added for every flag value, so flags 0 still yields CultureInvariant.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public RegexMatchSet Matches(string input)
        {
            RegexMatchSet result = new RegexMatchSet(input, Regex.Matches(input, this.pattern, this.options));
            return result;
        }

        public static string ReplaceIfMatch(string input, string pattern, string replacement)
        {
            RegexMatcher matcher = new RegexMatcher(pattern, 0);
            RegexMatchSet matchSet = matcher.Matches(input);
            string result;
            // When d() is false, the original input string is returned unchanged.
            if (!matchSet.d())
            {
                result = input;
            }
            else
            {
                result = matchSet.g(replacement);
            }
            return result;
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";
    }
}
