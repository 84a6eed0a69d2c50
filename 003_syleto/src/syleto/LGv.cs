namespace syleto
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Applies the LIKE or WHERE condition of a SHOW to the names or rows it lists. A LIKE pattern
    /// takes % and _ as wildcards and compares ignoring case; no condition keeps everything.
    /// </summary>
    internal sealed class LGv
    {
        // the names that meet the condition, added to output
        public static void W(string[] names, HL condition, dmL output)
        {
            foreach (string name in names)
            {
                if (Matches(condition, null, name))
                {
                    output.Add(name);
                }
            }
        }

        // whether a row meets the condition; column is the value an unnamed condition tests
        public static bool O(HL condition, duL record, string column)
        {
            return Matches(condition, record, record.FX(column));
        }

        // the rows that meet the condition, added to output
        public static void x(duL[] records, string column, HL condition, dmL output)
        {
            foreach (duL record in records)
            {
                if (O(condition, record, column))
                {
                    output.Add(record);
                }
            }
        }

        private static bool Matches(HL condition, duL record, string value)
        {
            Hy comparison = condition as Hy;
            if (comparison == null)
            {
                return true;
            }
            string pattern = ((Sf)comparison.E()).R();
            string column = comparison.W();
            bool named = !string.IsNullOrEmpty(column);
            if (named && record != null)
            {
                string named_value = null;
                try
                {
                    named_value = record.FX(column);
                }
                catch (Exception)
                {
                }
                if (named_value != null)
                {
                    value = named_value;
                }
            }
            if (value == null || pattern == null)
            {
                return false;
            }
            if (comparison.d() == Gd.EQU && named)
            {
                return string.Equals(value, pattern, StringComparison.OrdinalIgnoreCase);
            }
            return Like(value, pattern);
        }

        internal static bool Like(string value, string pattern)
        {
            StringBuilder expression = new StringBuilder("^");
            for (int index = 0; index < pattern.Length; index++)
            {
                char c = pattern[index];
                if (c == '\\' && index + 1 < pattern.Length)
                {
                    expression.Append(Regex.Escape(pattern[++index].ToString()));
                }
                else if (c == '%')
                {
                    expression.Append(".*");
                }
                else if (c == '_')
                {
                    expression.Append('.');
                }
                else
                {
                    expression.Append(Regex.Escape(c.ToString()));
                }
            }
            expression.Append('$');
            return Regex.IsMatch(value, expression.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }
}
