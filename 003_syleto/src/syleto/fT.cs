namespace syleto
{
    /// <summary>
    /// The context a statement is run in (Gv.Ae): the statement hands it its parts, the select
    /// items (GO), the table (QG), itself and its condition (HL).
    /// </summary>
    internal interface fT
    {
        void Lw(GO item);

        void Lw(QG table);

        void Lw(Gv statement);

        void Lw(HL condition);
    }
}
