namespace syleto
{
    using System;
    using System.Collections;

    // command line options collection
    internal class iQW
    {
        # region Public Methods

        // check to see if the specified argument is a valid option
        public bool Contains(string opt)
        {
            // Contains(null) answers whether the list holds a null entry.
            return this.options.Contains(this.FindOption(opt));
        }

        // find an option value in the list.
        private string[] FindOptions(string option)
        {
            dmi<string> list = new dmi<string>();
            foreach (iQQ opt in this.options)
            {
                // Exact match on either name; unlike FindOption, hyphens are not removed here.
                if (option.Equals(opt.y()) || option.Equals(opt.f()))
                {
                    list.C((ICollection)opt.E());
                }
            }
            return list.C() ? null : (string[])list.ToArray(typeof(string));
        }

        // find an option argument value.
        public string Find(string option)
        {
            string[] array = this.FindOptions(option);
            // Only the first value is returned when an option has several.
            return array == null ? null : array[0];
        }
        # endregion Public Methods

        # region Private Methods

        // find an option by its name.
        private iQQ FindOption(string opt)
        {
            // "--name" and "-name" both become "name" before the compare.
            opt = iQv.TrimHyphens(opt);
            foreach (iQQ option in this.options)
            {
                if (opt.Equals(option.y()) || opt.Equals(option.f()))
                {
                    return option;
                }
            }
            return null;
        }

        // add a new option.
        internal void Add(iQQ option)
        {
            this.options.Add(option);
        }
        # endregion Private Methods

        private dmi<iQQ> options = new dmi<iQQ>();
    }
}
