namespace syleto
{
    /// <summary>
    /// The provider connection a result set belongs to (uZ); the catalog engine's rows belong to
    /// none.
    /// </summary>
    internal abstract class fv
    {
    }
}
