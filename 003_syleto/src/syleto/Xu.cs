namespace syleto
{
    /// <summary>
    /// Builds the statements the broker answers itself (SHOW, SET, USE ...) from a token stream;
    /// null leaves the text to the standard statements.
    /// </summary>
    internal abstract class Xu
    {
        public abstract Gv LM(QS a);
    }
}
