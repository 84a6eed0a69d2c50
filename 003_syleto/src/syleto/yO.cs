namespace syleto
{
    /// <summary>
    /// What a connection factory tells about the connections it makes (NZ.re).
    /// </summary>
    internal abstract class yO
    {
    }
}
