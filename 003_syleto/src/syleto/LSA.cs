namespace syleto {

    /// <summary>
    /// A row source written as a TDS result: its columns (Pw), the table it reads (Pj, may be
    /// null), moving to the next row (MZ) and the value of a column in the current row (Mw).
    /// </summary>
    internal interface LSA {

        LSC[] Pw();

        QG Pj();

        bool MZ();

        object Mw(int idx);
    }
}
