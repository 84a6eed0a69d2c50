namespace syleto
{
    /// <summary>
    /// Condition operators.
    /// </summary>
    internal sealed class Gd
    {
        // equality; against the unnamed column of a listing it is the LIKE of a SHOW
        public const int EQU = 1;

        public const int Equal = EQU;

        public const int LIKE = 2;

        // <> or !=
        public const int NE = 3;

        // >
        public const int H = 4;

        // >=
        public const int J = 5;

        // <
        public const int Q = 6;

        // <=
        public const int LE = 7;
    }
}
