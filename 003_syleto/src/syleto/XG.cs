namespace syleto
{
    /// <summary>
    /// A restriction: the parts of a query (conditions, tables, variables) that the engine has to
    /// apply itself to the rows a catalog connection answers.
    /// </summary>
    internal abstract class XG
    {
        public abstract GC<Gp> Av();
    }
}
