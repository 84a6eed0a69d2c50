namespace syleto
{
    /// <summary>
    /// A LIKE pattern sent by a catalog procedure, read as the filter mode of EH.J (k) and its
    /// text (U): 0 no filter, 1 equal, 2 starts with, 3 ends with, 4 contains, 5 LIKE.
    /// </summary>
    internal sealed class LCJ
    {
        public int k;

        public string U;

        public static LCJ a(string pattern)
        {
            LCJ result = new LCJ();
            if (ib.TO(pattern) || pattern == "%")
            {
                return result;
            }
            string inner = pattern.Trim('%');
            bool wildcards = inner.IndexOf('%') >= 0 || inner.IndexOf('_') >= 0 || inner.IndexOf('[') >= 0;
            bool starts = pattern.StartsWith("%");
            bool ends = pattern.EndsWith("%");
            result.U = inner;
            if (wildcards)
            {
                result.k = 5;
                result.U = pattern;
            }
            else if (starts && ends)
            {
                result.k = 4;
            }
            else if (ends)
            {
                result.k = 2;
            }
            else if (starts)
            {
                result.k = 3;
            }
            else
            {
                result.k = 1;
            }
            return result;
        }
    }
}
