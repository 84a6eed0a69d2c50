namespace syleto
{
    /// <summary>
    /// Condition operators.
    /// </summary>
    internal sealed class Gd
    {
        // equality; against the unnamed column of a listing it is the LIKE of a SHOW
        public const int EQU = 1;

        public const int LIKE = 2;
    }
}
