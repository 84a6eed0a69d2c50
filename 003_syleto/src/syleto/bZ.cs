namespace syleto
{
    using System;

    /// <summary>
    /// Type codes of the data-source layer, numbered as System.Data.DbType (3 Boolean, 5 Date,
    /// 6 DateTime, 7 Decimal, 8 Double, 11 Int32, 12 Int64, 16 String ...), and their names.
    /// </summary>
    internal sealed class bZ
    {
        /// <summary>
        /// The code for a type name: a .NET type name (System.Int64) or an SQL type name, with or
        /// without a size (varchar(20)). Unknown names are strings.
        /// </summary>
        public static int R(string typeName)
        {
            string name = typeName == null ? "" : typeName.Trim().ToUpperInvariant();
            if (name.StartsWith("SYSTEM."))
            {
                name = name.Substring(7);
            }
            int bracket = name.IndexOf('(');
            if (bracket >= 0)
            {
                name = name.Substring(0, bracket).Trim();
            }
            name = name.Replace("UNSIGNED", "").Trim();
            switch (name)
            {
                case "BYTE[]":
                case "BINARY":
                case "VARBINARY":
                case "BLOB":
                case "IMAGE":
                    return 1;
                case "BYTE":
                case "TINYINT":
                    return 2;
                case "BOOLEAN":
                case "BOOL":
                case "BIT":
                    return 3;
                case "DATE":
                    return 5;
                case "DATETIME":
                case "TIMESTAMP":
                case "SMALLDATETIME":
                    return 6;
                case "DECIMAL":
                case "NUMERIC":
                case "MONEY":
                    return 7;
                case "DOUBLE":
                case "FLOAT":
                case "REAL":
                    return 8;
                case "GUID":
                case "UNIQUEIDENTIFIER":
                    return 9;
                case "INT16":
                case "SMALLINT":
                    return 10;
                case "INT32":
                case "INT":
                case "INTEGER":
                case "MEDIUMINT":
                    return 11;
                case "INT64":
                case "BIGINT":
                case "LONG":
                    return 12;
                case "OBJECT":
                    return 13;
                case "SBYTE":
                    return 14;
                case "SINGLE":
                    return 15;
                case "TIME":
                case "TIMESPAN":
                    return 17;
                default:
                    return 16;
            }
        }

        // the name of a type code
        public static string Q(int type)
        {
            switch (type)
            {
                case 1: return "binary";
                case 2: return "byte";
                case 3: return "boolean";
                case 5: return "date";
                case 6: return "datetime";
                case 7: return "decimal";
                case 8: return "double";
                case 9: return "guid";
                case 10: return "short";
                case 11: return "int";
                case 12: return "long";
                case 13: return "object";
                case 14: return "sbyte";
                case 15: return "float";
                case 17: return "time";
                default: return "string";
            }
        }

        // the .NET type of a type code; null when any value will do
        public static Type J(int type)
        {
            switch (type)
            {
                case 1: return typeof(byte[]);
                case 2: return typeof(byte);
                case 3: return typeof(bool);
                case 5:
                case 6: return typeof(DateTime);
                case 7: return typeof(decimal);
                case 8: return typeof(double);
                case 9: return typeof(Guid);
                case 10: return typeof(short);
                case 11: return typeof(int);
                case 12: return typeof(long);
                case 14: return typeof(sbyte);
                case 15: return typeof(float);
                case 17: return typeof(TimeSpan);
                case 0:
                case 16: return typeof(string);
                default: return null;
            }
        }

        /// <summary>
        /// The pseudo-column rules of a table: the rules of a list "table=column, ..." whose table
        /// is the given one or *.
        /// </summary>
        public static diu<Wk> C(string source, string table)
        {
            diu<Wk> rules = new diu<Wk>();
            foreach (string item in (source ?? "").Split(','))
            {
                string[] parts = item.Split('=');
                if (parts.Length == 2 && (parts[0].Trim() == "*" || dmr.u(parts[0].Trim(), table)))
                {
                    rules.Add(new Wk(parts[1].Trim()));
                }
            }
            return rules;
        }

        // whether the rules allow the column: one names it or *
        public static bool Q(diu<Wk> rules, string column)
        {
            using (dmv<Wk> items = rules.x())
            {
                while (items.MoveNext())
                {
                    if (items.Current.Column == "*" || dmr.u(items.Current.Column, column))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
