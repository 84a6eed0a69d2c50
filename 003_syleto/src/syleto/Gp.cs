namespace syleto
{
    /// <summary>
    /// A part of an expression.
    /// </summary>
    internal abstract class Gp
    {
        // a copy
        public virtual object IP()
        {
            return this.MemberwiseClone();
        }
    }
}
