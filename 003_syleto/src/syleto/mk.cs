namespace syleto
{
    /// <summary>
    /// Makes the rows the broker answers itself.
    /// </summary>
    internal static class mk
    {
        // a new empty row
        public static duL S()
        {
            return new LmS();
        }
    }
}
