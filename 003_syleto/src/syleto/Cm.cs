namespace syleto
{
    /// <summary>
    /// The names of the engine options (LJp.V).
    /// </summary>
    internal static class Cm
    {
        // conditions added to every INFORMATION_SCHEMA query
        public const string InformationSchema = "InformationSchema";
    }
}
