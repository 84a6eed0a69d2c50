/*
 * Wraps a regular-expression pattern with options built from integer flag bits, runs it over input
 * to build a PatternMatchResult, and offers a static helper that replaces only when the pattern
 * matches. The constructor fixes options and pattern once; each Match call reuses them.
 */
#pragma warning disable 1591

namespace ODataClient {
    
    
    internal sealed class PatternMatcher2 {
        
        public PatternMatcher2(string pattern) : 
                this(pattern, 0) {
        }

        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";
        
        public PatternMatcher2(string pattern, int flags) {
            this.options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 selects Singleline; bit 2 (Multiline) is checked only when bit 1 is clear, so
            // flags 3 yields Singleline alone.
            bool notSet = !((flags & 1) == 1);
            if (!notSet) {
                this.options = (this.options | System.Text.RegularExpressions.RegexOptions.Singleline);
            }
            else {
                notSet = !((flags & 2) == 2);
                if (!notSet) {
                    this.options = (this.options | System.Text.RegularExpressions.RegexOptions.Multiline);
                }
            }
            // Bit 4 adds IgnoreCase on its own, so flags 6 gives Multiline plus IgnoreCase.
            notSet = !((flags & 4) == 4);
            if (!notSet) {
                this.options = (this.options | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // CultureInvariant is added for every flag value, including 0.
            this.options = (this.options | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
            this.pattern = pattern;
        }
        
        public PatternMatchResult Match(string input) {
            // Regex.Matches throws on a null input or pattern and on invalid pattern syntax.
            System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options);
            PatternMatchResult result = new PatternMatchResult(input, matches);
            return result;
        }
        
        public static string ReplaceIfMatched(string input, string pattern, string replacement) {
            PatternMatcher2 matcher = new PatternMatcher2(pattern, 0);
            PatternMatchResult matchResult = matcher.Match(input);
            string output;
            bool matched = matchResult.s();
            // When s() returns false the input is returned unchanged; otherwise the output comes
            // from O(replacement).
            if (!matched) {
                output = input;
            }
            else {
                output = matchResult.O(replacement);
            }
            return output;
        }
    }
}
