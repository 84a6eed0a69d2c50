namespace syleto
{
    /// <summary>
    /// A condition (the LIKE or WHERE of a SHOW).
    /// </summary>
    internal abstract class HL : Gp
    {
    }
}
