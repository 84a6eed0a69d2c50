namespace syleto
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Wraps a catalog connection and applies the restriction it leaves (Av.LU) to the rows it
    /// answers: a row is kept when every condition of the restriction holds for it.
    /// </summary>
    internal sealed class dyi : iC
    {
        private readonly iC inner;

        public dyi(iC inner)
        {
            this.inner = inner;
        }

        public void qD(Nb factory)
        {
            this.inner.qD(factory);
        }

        public void qr()
        {
            this.inner.qr();
        }

        public Nv X(CT catalog, CQ parameters, int maxRows)
        {
            Nv result = this.inner.X(catalog, parameters, maxRows);
            Av source = this.inner as Av;
            uZ table = result as uZ;
            if (source == null || table == null)
            {
                return result;
            }
            XG restriction = source.LU(catalog);
            if (restriction == null || restriction.Av().Count == 0)
            {
                return result;
            }
            diu<duL> kept = new diu<duL>();
            using (dmv<duL> rows = table.Rows.x())
            {
                while (rows.MoveNext())
                {
                    bool match = true;
                    foreach (Gp part in restriction.Av())
                    {
                        if (part is HL && !Matches((HL)part, rows.Current))
                        {
                            match = false;
                            break;
                        }
                    }
                    if (match)
                    {
                        kept.Add(rows.Current);
                    }
                }
            }
            return new uZ(kept, table.Statement, (NZ)null, (fv)null);
        }

        /// <summary>
        /// A comparison of a column with a value (equal and LIKE ignore case; two numbers compare
        /// as numbers), or two conditions joined by AND or OR. A null value matches nothing.
        /// </summary>
        internal static bool Matches(HL condition, duL row)
        {
            Hi combination = condition as Hi;
            if (combination != null)
            {
                bool left = combination.i() is HL && Matches((HL)combination.i(), row);
                if (combination.W() == (int)Hp.Or)
                {
                    return left || (combination.E() is HL && Matches((HL)combination.E(), row));
                }
                return left && combination.E() is HL && Matches((HL)combination.E(), row);
            }
            Hy comparison = condition as Hy;
            if (comparison == null)
            {
                return true;
            }
            Sf operand = comparison.E() as Sf;
            string value = row.FX(comparison.W());
            string pattern = operand == null ? null : operand.R();
            if (value == null || pattern == null)
            {
                return false;
            }
            if (comparison.d() == Gd.LIKE)
            {
                return LGv.Like(value, pattern);
            }
            int order = Compare(value, pattern);
            switch (comparison.d())
            {
                case Gd.EQU: return order == 0;
                case Gd.NE: return order != 0;
                case Gd.H: return order > 0;
                case Gd.J: return order >= 0;
                case Gd.Q: return order < 0;
                case Gd.LE: return order <= 0;
            }
            return false;
        }

        internal static int Compare(string a, string b)
        {
            decimal x;
            decimal y;
            if (decimal.TryParse(a, NumberStyles.Number, CultureInfo.InvariantCulture, out x)
                && decimal.TryParse(b, NumberStyles.Number, CultureInfo.InvariantCulture, out y))
            {
                return x.CompareTo(y);
            }
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
