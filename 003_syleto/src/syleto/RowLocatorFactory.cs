/*
 * For each cached row, builds a condition that matches the row by its key columns, and later
 * recovers the query parameters from such a condition. The constructor looks up each key column's
 * position among the result columns once. Create reads the row values at those positions and joins
 * one equality per found key with And. Each equality is bound to a parameter named "@" plus the
 * column name. GetParameters walks the same And tree to collect those parameters from left to
 * right, and GetKeyColumns selects the columns whose Ld() is true.
 */
namespace syleto
{
    sealed class RowLocatorFactory
    {
        private readonly CA[] keyColumns;
        private readonly CA[] resultColumns;
        private readonly int[] keyPositions;
        public RowLocatorFactory(CA[] keys, CA[] columns)
        {
            keyColumns = keys;
            resultColumns = columns;
            keyPositions = new int[keys.Length];
            for (int index = 0; index < keyColumns.Length; index++)
            {
                CA key = keyColumns[index];
                int position = IndexOf(resultColumns, key.E());
                // A position of -1 means the key is not among the result columns, and Create then
                // skips it.
                keyPositions[index] = position;
            }
        }
        public RowLocator Create(object[] row)
        {
            // Stays null when no key column appears in the result, so the locator then carries a
            // null condition.
            Gp condition = null;
            for (int index = 0; index < keyColumns.Length; index++)
            {
                CA key = keyColumns[index];
                int position = keyPositions[index];
                bool missing = position == -1;
                if (!missing)
                {
                    // The value is taken from the row array at creation time and stored in the
                    // condition.
                    Sy value = new Sy(key.O(), row[position], new string[0]);
                    Sf parameter = new Sf("@" + key.E(), value);
                    Hy comparison = new Hy(new HH(key.E()), Gd.Equal, parameter);
                    bool combine = condition != null;
                    if (combine)
                    {
                        // The result nests to the left: keys a, b and c give ((a And b) And c).
                        condition = new Hi(condition, Hp.And, (Gp)comparison);
                    }
                    else
                    {
                        condition = comparison;
                    }
                }
            }
            RowLocator locator = new ConditionRowLocator(condition);
            return locator;
        }
        /// <summary>
        /// Linear search that compares names with ib.dk and returns the first match, or -1.
        /// </summary>
        private static int IndexOf(CA[] columns, string name)
        {
            int index = 0;
            while (index < columns.Length)
            {
                CA column = columns[index];
                bool match = ib.dk(column.E(), name);
                if (match)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
        /// <summary>
        /// Keeps the input order of the columns whose Ld() is true.
        /// </summary>
        public static CA[] GetKeyColumns(CA[] columns)
        {
            ES keys = new ES();
            CA[] array = columns;
            for (int index = 0; index < array.Length; index++)
            {
                CA column = array[index];
                bool isKey = column.Ld();
                if (isKey)
                {
                    keys.R(column);
                }
            }
            CA[] result = keys.N();
            return result;
        }
        public static CQ GetParameters(Gp condition)
        {
            CQ parameters = new CQ();
            RowLocatorFactory.CollectParameters(parameters, condition);
            CQ result = parameters;
            return result;
        }
        /// <summary>
        /// Expects each comparison's right side to be an Sf, as Create builds it; nodes that are
        /// neither Hy nor Hi add nothing.
        /// </summary>
        private static void CollectParameters(CQ parameters, Gp condition)
        {
            bool isComparison = condition is Hy;
            if (isComparison)
            {
                Hy comparison = (Hy)condition;
                Sf parameter = (Sf)comparison.E();
                parameters.Add(new CH(parameter.R(), parameter.Q()));
            }
            else
            {
                bool isCombination = condition is Hi;
                if (isCombination)
                {
                    RowLocatorFactory.CollectParameters(parameters, ((Hi)condition).i());
                    RowLocatorFactory.CollectParameters(parameters, ((Hi)condition).E());
                }
            }
        }
    }
}
