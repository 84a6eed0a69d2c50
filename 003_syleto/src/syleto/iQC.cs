namespace syleto
{
    using System;
    using System.Collections;

    // the command line options that a program knows
    internal class iQC
    {
        private ArrayList options = new ArrayList();

        // adds an option
        public void u(iQQ option)
        {
            this.options.Add(option);
        }

        // is "-x", "--name" or "name" a known option
        public bool C(string argument)
        {
            return this.d(argument) != null;
        }

        // the option of "-x", "--name" or "name"
        public iQQ d(string argument)
        {
            string key = iQv.TrimHyphens(argument);
            foreach (iQQ option in this.options)
            {
                if (key.Equals(option.y()) || key.Equals(option.f()))
                {
                    return option;
                }
            }
            return null;
        }

        // all options
        public ICollection a()
        {
            return this.options;
        }
    }
}
