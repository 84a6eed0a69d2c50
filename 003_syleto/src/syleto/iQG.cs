/*
 * Turns an array of command-line arguments into an iQW holding the options that were present,
 * checked against the iQC set of known options. Parse first calls d() on every option in that set,
 * then walks the arguments in order. Only entries with a leading hyphen are looked up; an option
 * for which W() is true may take the following entry as its value, and that entry is then skipped.
 * Plain entries that are not taken as a value are ignored.
 */
namespace syleto
{
    using System;

    // command line parser
    internal class iQG
    {
        // parse the command-line arguments
        public iQW Parse(iQC options, string[] arguments)
        {
            // clear the selected values before parsing.
            foreach (iQQ option in options.a())
            {
                option.d();
            }
            this.options = options;
            this.parsedCommandLine = new iQW();
            // A null array is treated as empty, so the result is an empty iQW.
            if (arguments == null)
            {
                arguments = new string[] { };
            }
            for (int i = 0; i < arguments.Length; i++)
            {
                string arg = arguments[i];
                // only get arguments that start with - or --
                if (arg.StartsWith("--") || arg.StartsWith("-"))
                {
                    // retrieve the requested option
                    string currentArg = arg;
                    // Any hyphen-prefixed entry for which options.C returns false stops parsing
                    // with LC.
                    if (!options.C(currentArg))
                    {
                        throw new LC("CommandLineParser", ib.dr(iQm.UnrecognizedOption, currentArg));
                    }
                    iQQ opt = this.options.d(currentArg);
                    // handle only for options that take a value
                    if (opt.W())
                    {
                        // we look for the argument par
                        string value = i < arguments.Length - 1 ? arguments[i + 1] : null;
                        // The next entry becomes the value when it exists and either has no
                        // leading hyphen or options.C returns false for it. With "-n -5" and "-5"
                        // not known, "-5" is taken as the value; a known "-v" leaves -n without
                        // one.
                        bool valueAmbigous = value != null && ((!value.StartsWith("--") && !value.StartsWith("-")) || !options.C(value));
                        if (valueAmbigous)
                        {
                            opt.W(iQv.TrimQuotes(value));
                            i = i + 1;
                        }
                        else
                        {
                            // With no usable value, the option is still accepted when H() is true;
                            // otherwise LC is thrown.
                            if (!opt.H())
                            {
                                throw new LC("CommandLineParser", ib.dr(iQm.MissingArgument, currentArg));
                            }
                        }
                    }
                    this.parsedCommandLine.Add(opt);
                }
            }
            return this.parsedCommandLine;
        }

        private iQW parsedCommandLine;
        private iQC options;
    }
}
