namespace syleto
{
    /// <summary>
    /// Collects rows for a batch insert and sends them in one go.
    /// </summary>
    internal interface Xb
    {
        // add a row from a statement and its values
        void we(Qy statement, CQ values);

        // send the rows held; one count per row
        int[] As();

        // drop the rows held
        void AD();
    }
}
