namespace syleto
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A result set read row by row: rM moves to the next row, rY and wG read a column of the
    /// current row, rt describes the columns and rP closes the set.
    /// </summary>
    internal abstract class Nv
    {
        // next row; false after the last
        public abstract bool rM();

        // close
        public abstract void rP();

        // the value of a column of the current row; null for a database null
        public abstract object rY(int column);

        // rows affected by the statement
        public abstract int rk();

        // the column descriptors
        public abstract CA[] rt();

        // the number of columns
        public abstract int rv();

        /// <summary>
        /// The value of a column converted to a type code (DbType numbering, e.g. 16 = String,
        /// 11 = Int32). Dates become text as yyyy-MM-dd HH:mm:ss, numbers use the invariant culture.
        /// </summary>
        public virtual object wG(int column, int type)
        {
            object value = this.rY(column);
            if (value == null || value is DBNull)
            {
                return null;
            }
            if (type == 16 || type == 0)
            {
                if (value is DateTime)
                {
                    return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                if (value is byte[])
                {
                    return System.Text.Encoding.UTF8.GetString((byte[])value);
                }
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            Type target = bZ.J(type);
            if (target == null || target.IsInstanceOfType(value))
            {
                return value;
            }
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
