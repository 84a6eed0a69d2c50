namespace syleto
{
    using System;
    using System.Collections;

    // a command line option and the values given for it
    internal class iQQ
    {
        private string shortForm;
        private string name;
        private string description;
        private string argumentName;
        private bool hasArgument;
        private bool optionalArgument;
        private ArrayList values = new ArrayList();

        internal iQQ(string shortForm, string name, string description, bool hasArgument, string argumentName, bool optionalArgument)
        {
            this.shortForm = shortForm;
            this.name = name;
            this.description = description;
            this.hasArgument = hasArgument;
            this.argumentName = argumentName;
            this.optionalArgument = optionalArgument;
        }

        // the short form
        public string y()
        {
            return this.shortForm;
        }

        // the name
        public string f()
        {
            return this.name;
        }

        // the description
        public string N()
        {
            return this.description;
        }

        // the name of the argument
        public string i()
        {
            return this.argumentName;
        }

        // does it take an argument
        public bool W()
        {
            return this.hasArgument;
        }

        // may the argument be left out
        public bool H()
        {
            return this.optionalArgument;
        }

        // adds a value
        public void W(string value)
        {
            this.values.Add(value);
        }

        // the values given
        public ICollection E()
        {
            return this.values;
        }

        // clears the values
        public void d()
        {
            this.values.Clear();
        }
    }
}
