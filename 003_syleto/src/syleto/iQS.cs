namespace syleto
{
    using System;

    // builds a command line option
    internal class iQS
    {
        private string name;
        private string description;
        private string argumentName;
        private bool hasArgument;
        private bool optionalArgument;

        // the name
        public iQS d(string name)
        {
            this.name = name;
            return this;
        }

        // the description
        public iQS N(string description)
        {
            this.description = description;
            return this;
        }

        // it takes an argument
        public iQS C()
        {
            this.hasArgument = true;
            return this;
        }

        // the name of the argument
        public iQS i(string argumentName)
        {
            this.argumentName = argumentName;
            return this;
        }

        // the argument may be left out
        public iQS d()
        {
            this.optionalArgument = true;
            return this;
        }

        // creates the option with a short form
        public iQQ y(string shortForm)
        {
            if (shortForm == null && this.name == null)
            {
                throw new LC("CommandLineParser", iQm.OptionMissing);
            }
            return new iQQ(shortForm, this.name, this.description, this.hasArgument, this.argumentName, this.optionalArgument);
        }

        // creates the option with its name only
        public iQQ f()
        {
            if (this.name == null)
            {
                throw new LC("CommandLineParser", iQm.LongOptionMissing);
            }
            return new iQQ(null, this.name, this.description, this.hasArgument, this.argumentName, this.optionalArgument);
        }
    }
}
