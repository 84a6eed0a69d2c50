/*
 * Column collection over CA items, keyed by the column name E(). Most public members fetch one
 * column by position through base.p or by name through l and return one of its getters. Bad
 * positions and names therefore reach the Lr and LL overrides, which throw an SqlException LC that
 * names the first column's table when any column exists. It also finds columns by name, alias and
 * table, and x(tableName, includeHidden, source) builds a new filtered collection.
 */
using System;
namespace syleto
{
	internal class ES : EH<CA>
	{
		public ES(CA[] columns) : base(columns)
		{
		}
		public ES() : base(new CA[0])
		{
		}
		public CA a(int index)
		{
			CA column = base.p(index);
			return column;
		}
		public CA R(string name)
		{
			CA column = this.l(name);
			return column;
		}
		public int g(int index)
		{
			int value = base.p(index).f();
			return value;
		}
		public string u(int index)
		{
			string value = base.p(index).H();
			return value;
		}
		public string V(int index)
		{
			string value = base.p(index).N();
			return value;
		}
		public string y(int index)
		{
			string value = base.p(index).K();
			return value;
		}
		public string K(int index)
		{
			string value = base.p(index).E();
			return value;
		}
		public string C(int index)
		{
			string value = base.p(index).d();
			return value;
		}
		public int f(int index)
		{
			int value = base.p(index).O();
			return value;
		}
		public int b(string name)
		{
			int value = this.l(name).O();
			return value;
		}
		public string N(int index)
		{
			string value = base.p(index).LT();
			return value;
		}
		public bool p(int index)
		{
			bool value = base.p(index).LH();
			return value;
		}
		public bool H(int index)
		{
			bool value = base.p(index).LN();
			return value;
		}
		public bool i(int index)
		{
			bool value = base.p(index).LJ();
			return value;
		}
		public bool Ra(int index)
		{
			bool value = base.p(index).LE();
			return value;
		}
		public bool RR(string name)
		{
			bool value = this.l(name).LE();
			return value;
		}
		public bool Rs(int index)
		{
			bool value = base.p(index).Ld();
			return value;
		}
		public bool Rg(string name)
		{
			bool value = this.l(name).Ld();
			return value;
		}
		public bool a(string columnName, string alias)
		{
			bool found = this.x(columnName, alias) != null;
			return found;
		}
		/// <summary>
		/// Maps a property name for k filtering: CatalogName to H, SchemaName to N, TableName to K,
		/// ColumnName to E, and any other name also to K.
		/// </summary>
		protected internal override string wh(CA column, string property)
		{
			string result;
			bool flag = ib.dk("CatalogName", property);
			if (flag)
			{
				result = column.H();
			}
			else
			{
				flag = ib.dk("SchemaName", property);
				if (flag)
				{
					result = column.N();
				}
				else
				{
					flag = ib.dk("TableName", property);
					if (flag)
					{
						result = column.K();
					}
					else
					{
						flag = ib.dk("ColumnName", property);
						if (flag)
						{
							result = column.E();
						}
						else
						{
							result = column.K();
						}
					}
				}
			}
			return result;
		}
		public CA x(string columnName, string alias)
		{
			int index = this.m(columnName, alias);
			CA column;
			try
			{
				// Returns null rather than throwing when no column matches or p raises LC.
				column = ((index > -1) ? base.p(index) : null);
			}
			catch (LC)
			{
				column = null;
			}
			return column;
		}
		public int m(string columnName, string alias)
		{
			int index = this.a(null, columnName, alias);
			return index;
		}
		public int a(string tableName, string columnName, string alias)
		{
			int result;
			try
			{
				// Alias matching applies only when alias passes the ib.TO check and differs from
				// columnName by dmr.u. For example, alias "total" with columnName "amount" looks
				// for a column whose d() matches "total", while an alias equal to the column name
				// falls back to matching E().
				bool byAlias = !ib.TO(alias) && !dmr.u(alias, columnName);
				for (int i = 0; i < this.V(); i++)
				{
					CA column = base.p(i);
					// A given tableName skips columns whose J() does not match it by dmr.u.
					bool flag = !ib.TO(tableName) && !dmr.u(tableName, column.J());
					if (flag)
					{
						continue;
					}
					if (byAlias)
					{
						flag = dmr.u(alias, column.d());
						if (flag)
						{
							result = i;
							return result;
						}
					}
					else
					{
						flag = (columnName != null && dmr.u(columnName, column.E()));
						if (flag)
						{
							result = i;
							return result;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			// Reached when nothing matched, and also when any exception was raised during the
			// scan.
			result = -1;
			return result;
		}
		public CA[] N()
		{
			CA[] columns = this.alt.u();
			return columns;
		}
		public ES x(string tableName, bool includeHidden, string source)
		{
			bool flag = tableName == null;
			if (flag)
			{
				tableName = "";
			}
			diu<CA> selected = new diu<CA>();
			try
			{
				dNk<string, diu<Wk>> filtersByTable = new dNk<string, diu<Wk>>();
				using (dmv<CA> enumer = this.alt.x())
				{
					while (enumer.MoveNext())
					{
						CA column = enumer.Current;
						// Pseudo columns, flagged by the IsPseudoColumn value read through ib.J
						// with default false, are kept only if bZ.Q accepts their name against the
						// filters for their table.
						flag = ib.J(column.i("IsPseudoColumn"), false);
						if (flag)
						{
							// A column with no K() uses tableName, which was turned into "" if it
							// was null.
							string table = (column.K() == null) ? tableName : column.K();
							diu<Wk> filters;
							// bZ.C runs at most once per uppercased table name; later columns of
							// the same table reuse the cached filters.
							flag = filtersByTable.ContainsKey(table.ToUpper());
							if (flag)
							{
								filters = filtersByTable.W(table.ToUpper());
							}
							else
							{
								filters = bZ.C(source, table);
								filtersByTable.d(table.ToUpper(), filters);
							}
							flag = !bZ.Q(filters, column.E());
							if (flag)
							{
								continue;
							}
						}
						// Columns whose LK() is true are dropped unless includeHidden is set.
						flag = (includeHidden || !column.LK());
						if (flag)
						{
							selected.Add(column);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure in the scan, including one from bZ, is rethrown as a
				// ConnectionException LC.
				throw new LC("ConnectionException", dHQ.R(ex));
			}
			ES result = new ES(selected.R(typeof(CA)));
			return result;
		}
		public override string wn(int index, string property)
		{
			string value = base.p(index).i(property);
			return value;
		}
		public override string wn(string name, string property)
		{
			string value = this.l(name).i(property);
			return value;
		}
		public override string[] wB(int index, string property)
		{
			string[] values = base.p(index).fY();
			return values;
		}
		public override string[] Lq(string name)
		{
			string[] values = this.l(name).fY();
			return values;
		}
		public override int wk(CA first, CA second)
		{
			int result;
			bool flag = first != null && second != null;
			if (flag)
			{
				// Orders by E() with string CompareTo; a null item compares equal to anything.
				result = first.E().CompareTo(second.E());
			}
			else
			{
				result = 0;
			}
			return result;
		}
		protected internal override string LA(CA column)
		{
			string name = column.E();
			return name;
		}
		protected internal override void Lr(int index)
		{
			// The count check keeps y(0) from being called on an empty collection, where it would
			// call back into Lr.
			bool flag = this.V() > 0;
			if (flag)
			{
				throw new LC("SqlException", ResourceMessages.Format("Invalid column index [{0}] for table '{1}'.", new object[]
				{
					index,
					this.y(0)
				}));
			}
			throw new LC("SqlException", ResourceMessages.Format("Invalid column index [{0}]", new object[]
			{
				index
			}));
		}
		protected internal override void LL(string name)
		{
			bool flag = this.V() > 0;
			if (flag)
			{
				throw new LC("SqlException", ResourceMessages.Format("Invalid column name '{0}' for table '{1}'.", new object[]
				{
					name,
					this.y(0)
				}));
			}
			throw new LC("SqlException", ResourceMessages.Format("Invalid column name '{0}'.", new object[]
			{
				name
			}));
		}
	}
}
