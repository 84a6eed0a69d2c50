namespace syleto
{
    /// <summary>
    /// Checks the select items of a query the broker answers itself before it runs: the broker
    /// gives back columns (or *), it evaluates no function.
    /// </summary>
    internal static class ST
    {
        public static void O(GC<GO> items)
        {
            foreach (GO item in items)
            {
                if (item is Hm)
                {
                    throw new LC("INFORMATION_SCHEMA", ResourceMessages.Format("The SQL statement '{0}' is not supported.", item.R()));
                }
            }
        }
    }
}
