namespace syleto
{
    using System;
    using System.Data.Common;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Connection-string and SQL parameter helpers: the pairs of a connection string (C), and
    /// parameter values put into the ? markers of a parsed statement (d) or of an SQL text (S),
    /// in order.
    /// </summary>
    internal static class fk
    {
        // the "key=value;..." pairs of a connection string, keys in lower case
        public static dmW C(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            dmW result = new dmW();
            foreach (string key in builder.Keys)
            {
                result.H(key.ToLowerInvariant(), Convert.ToString(builder[key]));
            }
            return result;
        }

        /// <summary>
        /// Gives the markers of the query's statement the values of the parameters, in order.
        /// Parameters whose names are listed in skipped leave their marker as it is.
        /// </summary>
        public static void d(Qy query, CQ parameters, string[] skipped)
        {
            if (parameters == null || query.E() == null)
            {
                return;
            }
            GC<Sf> markers = query.E().Markers;
            for (int index = 0; index < markers.Count && index < parameters.Count; index++)
            {
                CH parameter = parameters.i(index);
                if (Array.IndexOf(skipped, parameter.y()) < 0)
                {
                    markers.i(index).Fill(parameter.R());
                }
            }
        }

        /// <summary>
        /// The text with each ? marker (outside strings and names) replaced by the value of the
        /// parameter at its position as an SQL literal; markers without a parameter stay.
        /// </summary>
        public static string S(string text, CQ parameters)
        {
            if (parameters == null || parameters.Count == 0 || text == null)
            {
                return text;
            }
            StringBuilder result = new StringBuilder();
            int copied = 0;
            int position = 0;
            foreach (QQ token in new QS(text).Tokens())
            {
                if (token.a == SW.Parameter && position < parameters.Count)
                {
                    result.Append(text, copied, token.Start - copied);
                    result.Append(Literal(parameters.i(position).R()));
                    copied = token.End;
                    position++;
                }
            }
            result.Append(text, copied, text.Length - copied);
            return result.ToString();
        }

        /// <summary>
        /// A value as an SQL literal: NULL, a number, 1/0, a quoted date or a quoted string with
        /// its quotes doubled.
        /// </summary>
        internal static string Literal(object value)
        {
            if (value == null || value is DBNull)
            {
                return "NULL";
            }
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            string text;
            if (value is DateTime)
            {
                text = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            else if (value is byte[])
            {
                text = Encoding.UTF8.GetString((byte[])value);
            }
            else
            {
                text = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return "'" + text.Replace("'", "''") + "'";
        }
    }
}
