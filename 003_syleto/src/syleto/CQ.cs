namespace syleto
{
    using System.Collections.Generic;

    /// <summary>
    /// The parameters of a statement, in order.
    /// </summary>
    internal class CQ : List<CH>
    {
        // the number of parameters
        public int d()
        {
            return this.Count;
        }

        public CH i(int index)
        {
            return this[index];
        }

        // a typed enumerator over the parameters
        public dmv<CH> C()
        {
            return new dmv<CH>(this.GetEnumerator());
        }
    }
}
