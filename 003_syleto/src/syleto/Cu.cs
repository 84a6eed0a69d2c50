namespace syleto
{
    /// <summary>
    /// The state a catalog engine connection keeps for its caller (InnerConnection.wn).
    /// </summary>
    internal class Cu
    {
    }
}
