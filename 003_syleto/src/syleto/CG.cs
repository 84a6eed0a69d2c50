namespace syleto
{
    /// <summary>
    /// A constraint of a table, as a catalog engine connection lists them (InnerConnection.Y).
    /// </summary>
    internal class CG
    {
    }
}
