namespace syleto {

    /// <summary>
    /// Column descriptions of the results the TDS service builds itself: P makes one, V turns an
    /// array of them into the description rows LSO reads.
    /// </summary>
    internal sealed class LCG {

        public static LSC P(string name, byte type, int size, byte precision, byte scale, bool nullable, bool readOnly, bool key) {
            LSC column = new LSC();
            column.U = name;
            column.dbg = type;
            column.dbh = size;
            column.i = precision;
            column.c = scale;
            column.k = nullable;
            column.d = readOnly;
            column.L = key;
            return column;
        }

        /// <summary>
        /// One description row per column, in order; empty slots are left out.
        /// </summary>
        public static dmL V(LSC[] columns, Gv statement) {
            dmL rows = new dmL();
            for (int index = 0; index < columns.Length; index++) {
                if (columns[index] != null) {
                    rows.Add(LSO.y(columns[index]));
                }
            }
            return rows;
        }
    }
}
