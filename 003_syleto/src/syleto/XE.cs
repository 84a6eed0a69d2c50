namespace syleto
{
    using System.Collections.Generic;

    /// <summary>
    /// Wraps a catalog connection and evaluates the client's SELECT over the rows it answers: the
    /// rows in the order of ORDER BY, at most maxRows of them (0 for all), with the columns the
    /// select items ask for (* for all) under the names they give. A WHERE or ORDER BY of a form
    /// the SELECT could not read is not supported.
    /// </summary>
    internal sealed class XE : iC
    {
        private readonly iC inner;

        public XE(iC inner)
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
            uZ table = result as uZ;
            QE select = catalog.W() == null ? null : catalog.W().d();
            if (table == null || select == null)
            {
                return result;
            }
            if (select is Qb && ((Qb)select).Unread)
            {
                throw new LC("INFORMATION_SCHEMA", ResourceMessages.Format("The SQL statement '{0}' is not supported.", catalog.W().p()));
            }
            GC<GO> source = table.Statement.Iv();
            GC<GO> columns = new GC<GO>();
            foreach (GO item in select.Iv())
            {
                if (item.R() == "*")
                {
                    columns.AddRange(source);
                    continue;
                }
                GO column = null;
                foreach (GO candidate in source)
                {
                    if (column == null && ib.dk(candidate.R(), item.R()))
                    {
                        column = candidate;
                    }
                }
                if (column == null || item is Hm)
                {
                    throw new LC("INFORMATION_SCHEMA", ResourceMessages.Format("Unknown column '{0}' in 'field list'.", item.R()));
                }
                CA declaration = uZ.Column(column);
                GO named = new GO(null, item.V(), column.R());
                named.i(new Hk(new CA(declaration.f(), declaration.T(), declaration.H(), declaration.N(), declaration.K(), item.V(),
                    declaration.O(), declaration.g(), declaration.x(), declaration.Lf(), declaration.LT(), declaration.LH(), declaration.LN(),
                    declaration.LK(), declaration.LJ(), declaration.LE(), declaration.Ld(), declaration.LO(), declaration.Lm(), declaration.Lg(), declaration.Lx())));
                columns.Add(named);
            }
            Qb statement = new Qb((Xu)null);
            statement.AZ(columns);

            List<duL> rows = new List<duL>();
            using (dmv<duL> all = table.Rows.x())
            {
                while (all.MoveNext())
                {
                    rows.Add(all.Current);
                }
            }
            Qb order = select as Qb;
            if (order != null && order.Order.Count > 0)
            {
                string[] keys = new string[order.Order.Count];
                for (int index = 0; index < keys.Length; index++)
                {
                    keys[index] = OrderColumn(columns, source, order.Order[index].R());
                }
                // a stable sort: rows equal under every key keep their order
                List<duL> sorted = new List<duL>();
                foreach (duL row in rows)
                {
                    int position = sorted.Count;
                    while (position > 0 && CompareRows(sorted[position - 1], row, keys, order.Descending) > 0)
                    {
                        position--;
                    }
                    sorted.Insert(position, row);
                }
                rows = sorted;
            }
            diu<duL> answer = new diu<duL>();
            foreach (duL row in rows)
            {
                if (maxRows > 0 && answer.m() >= maxRows)
                {
                    break;
                }
                answer.Add(row);
            }
            return new uZ(answer, statement, (NZ)null, (fv)null);
        }

        private static GO Find(GC<GO> columns, string name)
        {
            foreach (GO column in columns)
            {
                if (ib.dk(column.V(), name))
                {
                    return column;
                }
            }
            return null;
        }

        // the row key of an ORDER BY item: a position in the select list, a name it gives or a column
        private static string OrderColumn(GC<GO> columns, GC<GO> source, string name)
        {
            int position;
            if (int.TryParse(name, out position) && position >= 1 && position <= columns.Count)
            {
                return columns[position - 1].R();
            }
            GO column = Find(columns, name) ?? Find(source, name);
            if (column == null)
            {
                throw new LC("INFORMATION_SCHEMA", ResourceMessages.Format("Unknown column '{0}' in 'order clause'.", name));
            }
            return column.R();
        }

        // nulls come first
        private static int CompareRows(duL a, duL b, string[] keys, List<bool> descending)
        {
            for (int index = 0; index < keys.Length; index++)
            {
                string x = a.FX(keys[index]);
                string y = b.FX(keys[index]);
                int order = x == null ? (y == null ? 0 : -1) : (y == null ? 1 : dyi.Compare(x, y));
                if (order != 0)
                {
                    return descending[index] ? -order : order;
                }
            }
            return 0;
        }
    }
}
