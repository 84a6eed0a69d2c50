namespace ODataClient {
    /// <summary>
    /// The matches PatternMatcher2.Match found in its input: s tells whether there is any, O gives
    /// the input with each match replaced.
    /// </summary>
    internal sealed class PatternMatchResult {
        private readonly string input;
        private readonly System.Text.RegularExpressions.MatchCollection matches;

        public PatternMatchResult(string input, System.Text.RegularExpressions.MatchCollection matches) {
            this.input = input;
            this.matches = matches;
        }

        public bool s() {
            return matches.Count > 0;
        }

        // The replacement may name groups ($1, ${name}) as in Regex.Replace.
        public string O(string replacement) {
            System.Text.StringBuilder output = new System.Text.StringBuilder();
            int last = 0;
            foreach (System.Text.RegularExpressions.Match match in matches) {
                output.Append(input, last, match.Index - last);
                output.Append(match.Result(replacement));
                last = match.Index + match.Length;
            }
            output.Append(input, last, input.Length - last);
            return output.ToString();
        }
    }
}
