namespace syleto
{
    /// <summary>
    /// A catalog connection that reads part of a query's condition itself: LU gives the rest, the
    /// restriction the engine has to apply to the rows it answers (dyi).
    /// </summary>
    internal interface Av
    {
        XG LU(CT catalog);
    }
}
