namespace syleto {

    /// <summary>
    /// The context an expression is evaluated in (Xy.P).
    /// </summary>
    internal abstract class NZ {
    }
}
