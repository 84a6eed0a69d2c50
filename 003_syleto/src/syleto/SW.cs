namespace syleto
{
    /// <summary>
    /// Kinds of token (QQ.a).
    /// </summary>
    internal sealed class SW
    {
        // end of input
        public const int End = 0;

        // a word: keyword or plain name
        public const int Word = 1;

        // a name in backquotes or double quotes
        public const int Quoted = 2;

        // a string in single quotes
        public const int String = 3;

        public const int Number = 4;

        // @name or @@scope.name
        public const int Variable = 5;

        // the ? parameter marker
        public const int Parameter = 6;

        // an operator or punctuation
        public const int Symbol = 7;
    }
}
