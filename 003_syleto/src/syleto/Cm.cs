namespace syleto
{
    /// <summary>
    /// The engine options (LJp.V), named by their names or numbered.
    /// </summary>
    internal enum Cm
    {
        // conditions added to every INFORMATION_SCHEMA query
        InformationSchema
    }
}
