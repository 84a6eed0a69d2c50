/*
 * Runs a replicate statement inside a session that vH.W opens and vH.C closes in finally. When the
 * statement neither targets all tables (u()) nor lists any in g(), the whole statement B is
 * replicated once. Otherwise it resolves the table list and builds one per-table QA copy with its
 * table set and include columns attached. Each copy becomes a query through AJ, and the row counts
 * are summed.
 */
using System;
namespace syleto
{
	internal sealed class Ev : fv
	{
		protected internal override void Lo()
		{
		}
		protected internal Nv rP(Nv value)
		{
			Nv result = value;
			return result;
		}
		protected internal override Nv LP()
		{
			string session = vH.W(this, LZ.J());
			Nv result;
			try
			{
				QA statement = B.iL();
				int total = 0;
				bool flag = !statement.u() && !(statement.g().d() > 0);
				if (flag)
				{
					result = this.Replicate(session, this.B);
				}
				else
				{
					dNk<string, GC<GO>> includes = this.GroupColumnsByTable(statement.a());
					GC<QG> tables = this.ResolveTables(this.i, statement.u(), statement.g(), statement.R());
					int index = 0;
					while (index < tables.d())
					{
						QG table = tables.i(index);
						string tableName = table.H();
						// Options are copied from the original, then b, d and S are reset to null,
						// V to false, and the table is replaced by this single one.
						QA tableStatement = new QA(null);
						tableStatement.p(statement.y());
						tableStatement.b(statement.K());
						tableStatement.H(statement.O());
						tableStatement.T(statement.V());
						tableStatement.R(statement.T());
						tableStatement.l(statement.i());
						tableStatement.Q(statement.d());
						tableStatement.b(null);
						tableStatement.d(null);
						tableStatement.S(null);
						tableStatement.V(false);
						tableStatement.Ir(new QG(table.H()));
						// Include columns are matched by lowercased table name; a table without
						// any keeps the value copied from statement.T() through R.
						bool flag2 = includes.Contains(tableName.ToLower());
						if (flag2)
						{
							GC<GO> columns = includes.W(tableName.ToLower());
							tableStatement.R(columns);
						}
						AJ builder = AJ.J();
						builder.p(tableStatement);
						Nv replicated = this.Replicate(session, Qy.J(builder.a()));
						total += replicated.rk();
						index++;
					}
					result = new mH(total);
					return result;
				}
			}
			finally
			{
				vH.C(session);
			}
			return result;
		}
		private Nv Replicate(string session, Qy query)
		{
			ZX executor = new ZX(this.i, query);
			Nv result = executor.O(session);
			return result;
		}
		private GC<QG> ResolveTables(NZ connection, bool allTables, GC<QG> tables, GC<QG> excluded)
		{
			// With allTables, the passed list is replaced by every base table and then every view
			// that IsExcluded does not reject.
			bool flag = allTables;
			if (flag)
			{
				tables = new GC<QG>();
				Cp[] baseTables = connection.wF(null, null);
				Cp[] views = connection.wU(null, null);
				for (int s = 0; s < baseTables.Length; s++)
				{
					QG table = new QG(baseTables[s].u(), baseTables[s].C(), baseTables[s].d());
					flag = !this.IsExcluded(excluded, table);
					if (flag)
					{
						tables.Add(table);
					}
				}
				for (int s = 0; s < views.Length; s++)
				{
					QG table = new QG(views[s].u(), views[s].C(), views[s].d());
					flag = !this.IsExcluded(excluded, table);
					if (flag)
					{
						tables.Add(table);
					}
				}
			}
			// Tables named in the Cm.tA setting are removed, and the loop runs backwards so
			// RemoveAt does not skip the next entry. Without allTables, the removals apply to the
			// list that was passed in.
			string[] ignored = LJp.V.W(Cm.tA, new string[0]);
			for (int z = tables.d() - 1; z >= 0; z--)
			{
				QG table = tables.i(z);
				for (int s = 0; s < ignored.Length; s++)
				{
					flag = ib.dk(table.H(), ignored[s]);
					if (flag)
					{
						tables.RemoveAt(z);
						break;
					}
				}
			}
			GC<QG> result = tables;
			return result;
		}
		private bool IsExcluded(GC<QG> excluded, QG table)
		{
			using (Gr<QG> enumer = excluded.C())
			{
				while (enumer.MoveNext())
				{
					QG candidate = enumer.Current;
					// A null C() or b() in the excluded entry matches any value, so an entry
					// holding only a name excludes that name in every C() and b().
					bool flag = (candidate.C() == null || ib.dk(table.C(), candidate.C())) && (candidate.b() == null || ib.dk(table.b(), candidate.b())) && ib.dk(table.H(), candidate.H());
					if (flag)
					{
						bool result = true;
						return result;
					}
				}
			}
			bool result2 = false;
			return result2;
		}
		private dNk<string, GC<GO>> GroupColumnsByTable(GC<GO> columns)
		{
			dNk<string, GC<GO>> groups = new dNk<string, GC<GO>>();
			int index = 0;
			while (index < columns.d())
			{
				GO column = columns.i(index);
				// Every include column must name its table; the first one without it aborts the
				// statement with an LC.
				bool flag = ib.TO(column.g());
				if (flag)
				{
					throw new LC("ReplicateStatement", ib.dr("The '{0}' column name in include expression MUST contains tableName. Such as Table1.Column1", new string[]
					{
						column.V()
					}));
				}
				// Grouping keys are lowercased table names, and columns keep their order within a
				// group.
				string key = column.g().ToLower();
				GC<GO> group;
				flag = groups.Contains(key);
				if (flag)
				{
					group = groups.W(key);
				}
				else
				{
					group = new GC<GO>();
					groups.d(key, group);
				}
				group.Add(column);
				index++;
			}
			dNk<string, GC<GO>> result = groups;
			return result;
		}
	}
}
