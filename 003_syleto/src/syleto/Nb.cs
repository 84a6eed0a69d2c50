namespace syleto
{
    /// <summary>
    /// The factory a catalog engine connection is handed (iC.qD); NZ implements it.
    /// </summary>
    internal interface Nb
    {
    }
}
