/*
 * Holds the message texts for the command-line parser; the two with a {0} placeholder are filled
 * with the option text that caused the error.
 */
namespace syleto
{
    // error strings
    internal sealed class iQm
    {
        public iQm()
        {
        }
        internal static string LongOptionMissing = "The long option is missing.";
        internal static string OptionMissing = "Either the long or short option is missing.";
        internal static string UnrecognizedOption = "Unrecognized option: {0}.";
        internal static string MissingArgument = "Missing argument for option: {0}.";
    }
}
