namespace syleto
{
    /// <summary>
    /// Kinds of value in a statement (Sf).
    /// </summary>
    internal sealed class SE
    {
        public const int NSTRING = 1;

        public const int Integer = 2;

        // a ? marker
        public const int Parameter = 3;

        // a name or another expression, kept as written
        public const int Name = 4;
    }
}
