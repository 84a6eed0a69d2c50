namespace syleto
{
    /// <summary>
    /// The context a statement is run in (Gv.Ae).
    /// </summary>
    internal class fT
    {
    }
}
