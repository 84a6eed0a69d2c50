namespace syleto
{
    /// <summary>
    /// A connection of the catalog engine: qr opens it, qD hands it the factory that makes further
    /// connections of its kind, and X answers a query (CT) with rows. The wrappers (dyi, XE) and
    /// the innermost connection (InnerConnection) implement it.
    /// </summary>
    internal interface iC
    {
        Nv X(CT catalog, CQ parameters, int maxRows);

        void qD(Nb factory);

        void qr();
    }
}
