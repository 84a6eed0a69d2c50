/*
 * Turns an integer flag mask into regex options for a fixed pattern and matches it against input
 * strings.
 */
using System.Text.RegularExpressions;

namespace ODataClient {
    internal sealed class PatternMatcher {
        public PatternMatcher(string pattern) : this(pattern, 0) {
        }

        private RegexOptions options   = RegexOptions.None;
        private string       pattern   = "";

        public PatternMatcher(string pattern, int flags) {
            options = RegexOptions.None;
            // Bit 1 takes precedence over bit 2, so flags 3 give Singleline without Multiline.
            if ((flags & 1) == 1) {
                options |= RegexOptions.Singleline;
            } else if ((flags & 2) == 2) {
                options |= RegexOptions.Multiline;
            }

            if ((flags & 4) == 4) {
                options |= RegexOptions.IgnoreCase;
            }

            // Added for every flag value, so case-insensitive matching ignores the current
            // culture.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchSet Match(string input) {
            var result = new MatchSet(input, Regex.Matches(input, pattern, options));
            return result;
        }
    }
}
