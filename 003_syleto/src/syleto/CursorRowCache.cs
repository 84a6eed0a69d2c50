/*
 * Caches the rows read so far from a result reader and tracks a cursor position over them. Each
 * cached row is paired with the locator the factory builds from it. Add copies every column of the
 * reader's current row into a new array and appends its locator, so rows and locators grow
 * together and share indexes. GetRow and GetLocator return null for an index outside the cached
 * range instead of throwing. The position starts at -1, before the first row, and Clear returns
 * the cache to that state.
 */
namespace syleto
{
    sealed class CursorRowCache
    {
        private readonly RowLocatorFactory factory;
        private readonly diu<object[]> rows = new diu<object[]>();
        private readonly diu<RowLocator> locators = new diu<RowLocator>();
        /// <summary>
        /// -1 means before the first row; the first successful MoveNext moves it to 0.
        /// </summary>
        private int position = -1;
        public CursorRowCache(RowLocatorFactory locatorFactory)
        {
            factory = locatorFactory;
        }
        public int Count()
        {
            int count = rows.m();
            return count;
        }
        /// <summary>
        /// Reads from the reader's current row, so the caller must already have advanced the reader
        /// onto a row.
        /// </summary>
        public void Add(Nv reader)
        {
            int columnCount = reader.rv();
            object[] row = new object[columnCount];
            for (int column = 0; column < columnCount; column++)
            {
                row[column] = reader.rY(column);
            }
            rows.Add(row);
            locators.Add(factory.Create(row));
        }
        public object[] GetRow(int index)
        {
            bool outOfRange = index < 0 || index >= rows.m();
            object[] result;
            if (outOfRange)
            {
                result = null;
            }
            else
            {
                result = rows.Yr(index);
            }
            return result;
        }
        public RowLocator GetLocator(int index)
        {
            bool outOfRange = index < 0 || index >= rows.m();
            RowLocator result;
            if (outOfRange)
            {
                result = null;
            }
            else
            {
                result = locators.Yr(index);
            }
            return result;
        }
        public bool MoveNext()
        {
            bool empty = rows.m() == 0;
            bool result;
            if (empty)
            {
                result = false;
            }
            else
            {
                empty = this.position >= rows.m();
                if (empty)
                {
                    result = false;
                }
                else
                {
                    // Pre-increment example: with 3 rows and position 2, position becomes 3 and
                    // the result is false. Later calls then fail the guard above and leave the
                    // position at 3.
                    result = ++this.position < rows.m();
                }
            }
            return result;
        }
        public int Position()
        {
            int current = position;
            return current;
        }
        public void SetPosition(int index)
        {
            // No range check is made; for an index past the cache, GetRow and GetLocator later
            // answer null.
            position = index;
        }
        public void Clear()
        {
            rows.Clear();
            locators.Clear();
            position = -1;
        }
    }
}
