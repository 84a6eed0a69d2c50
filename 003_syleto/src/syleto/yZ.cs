namespace syleto
{
    /// <summary>
    /// The description of a connection factory's connections that adds nothing to yO.
    /// </summary>
    internal sealed class yZ : yO
    {
        public yZ()
        {
        }
    }
}
