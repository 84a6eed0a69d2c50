namespace syleto
{
    /// <summary>
    /// A listener of a catalog engine connection (InnerConnection.qG, wk).
    /// </summary>
    internal interface iS
    {
    }
}
