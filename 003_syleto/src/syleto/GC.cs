namespace syleto
{
    using System.Collections.Generic;

    /// <summary>
    /// A typed list of statement parts.
    /// </summary>
    internal class GC<T> : List<T>
    {
        // the number of items
        public int d()
        {
            return this.Count;
        }

        public T i(int index)
        {
            return this[index];
        }

        // a typed enumerator over the items
        public dmv<T> C()
        {
            return new dmv<T>(this.GetEnumerator());
        }
    }
}
