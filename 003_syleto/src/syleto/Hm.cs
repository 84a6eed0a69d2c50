namespace syleto
{
    /// <summary>
    /// A function call in a select list; V() is the function's name.
    /// </summary>
    internal class Hm : GO
    {
        public Hm(string function, string text)
            : base(null, function, text)
        {
        }
    }
}
