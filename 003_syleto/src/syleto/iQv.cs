/*
 * Static string helpers for command-line arguments; both return null unchanged.
 */
namespace syleto
{
    // command-line argument helpers.
    internal sealed class iQv
    {
        // remove leading hyphen - 
        internal static string TrimHyphens(string argument)
        {
            // The two-hyphen test runs first, so "--name" loses both hyphens, "-n" loses one, and
            // "---x" becomes "-x".
            return argument != null && argument.StartsWith("--") ? argument.Substring(2) : argument != null && argument.StartsWith("-") ? argument.Substring(1) : argument;
        }

        // remove beginning and end double quotes
        internal static string TrimQuotes(string argument)
        {
            if (argument != null)
            {
                // Each end is trimmed on its own, so a quote on only one side is still removed,
                // and a lone "\"" becomes an empty string.
                if (argument.StartsWith("\""))
                {
                    argument = argument.Substring(1);
                }

                if (argument.EndsWith("\""))
                {
                    argument = argument.Substring(0, argument.Length - 1);
                }
            }
            return argument;
        }
    }
}
