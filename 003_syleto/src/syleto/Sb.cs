namespace syleto
{
    /// <summary>
    /// Kinds of query (Qy.J()).
    /// </summary>
    internal sealed class Sb
    {
        // a statement in SQL
        public const int X = 0;

        // a stored procedure, given by its name alone
        public const int G = 1;
    }
}
