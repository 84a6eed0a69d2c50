namespace syleto
{
    /// <summary>
    /// A query statement (SELECT): the statement a query stands for when it returns rows (Qy.d).
    /// </summary>
    internal abstract class QE : Gv
    {
        protected QE(Xu factory)
            : base(factory)
        {
        }
    }
}
