namespace syleto
{
    /// <summary>
    /// One row of the provider types rowset (LCG.D), in its column order; -1 in the unsigned
    /// attribute and the scale bounds stands for null.
    /// </summary>
    internal sealed class LCr
    {
        private readonly object[] values;

        public LCr(string typeName, int dataType, int columnSize, string literalPrefix, string literalSuffix, string createParams, int nullable, int caseSensitive, int searchable, int unsigned, int fixedPrecisionScale, int autoUnique, string localTypeName, int minimumScale, int maximumScale, string guid, string typeLib, string version, int isLong, int bestMatch, int fixedLength)
        {
            this.values = new object[] { typeName, dataType, columnSize, literalPrefix, literalSuffix, createParams, nullable, caseSensitive, searchable, Nullable(unsigned), fixedPrecisionScale, autoUnique, localTypeName, Nullable(minimumScale), Nullable(maximumScale), guid, typeLib, version, isLong, bestMatch, fixedLength };
        }

        private static object Nullable(int value)
        {
            return value == -1 ? null : (object)value;
        }

        // the data type
        public int x()
        {
            return (int)this.values[1];
        }

        // the best match flag
        public int a()
        {
            return (int)this.values[19];
        }

        public dmL O()
        {
            dmL row = new dmL();
            foreach (object value in this.values)
            {
                row.Add(value);
            }
            return row;
        }
    }
}
