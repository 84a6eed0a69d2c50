using System;
using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// The IServiceClient of a connection: tables held for the connection's life, such as a
	/// temporary table (name#TEMP) whose rows an INSERT ... SELECT sends in one batch, and
	/// LastResultInfo, where the batch operations write the outcome of each row. Query runs
	/// SELECT columns FROM table on them.
	/// </summary>
	internal class SessionTables : IServiceClient {
		private Dictionary<string, List<ParameterSet>> tables = new Dictionary<string, List<ParameterSet>>(StringComparer.OrdinalIgnoreCase);
		private string current = "";

		public ParameterSet[] j(string sql) {
			RequestContext2 select = SqlParser.Parse(sql).JJ();
			if (select == null || select.gf() != null || select.wT().F() > 0 || select.H() > -1 || select.O() > -1) {
				throw new ProviderException("Only SELECT columns FROM table can run on the connection's tables: " + sql);
			}
			List<ParameterSet> rows;
			if (!tables.TryGetValue(select.j(), out rows)) {
				throw ResourceStrings.CreateError("ResourceLoader", "Unable to find the table {0}.", select.j());
			}
			List<ParameterSet> result = new List<ParameterSet>();
			foreach (ParameterSet row in rows) {
				ParameterSet values = new ParameterSet();
				for (int i = 0; i < select.gp().F(); i++) {
					SyntaxNode item = select.gp().s(i);
					if (item is NullLiteralNode) {
						values.rT(row);
					} else {
						values.Set(StringUtil.UV(item.Alias) ? item.R() : item.Alias, row.Get(item.R()));
					}
				}
				result.Add(values);
			}
			return result.ToArray();
		}

		public ParameterSet[] Query(string sql) {
			return j(sql);
		}

		public void y(string name) {
			current = name;
			if (tables.ContainsKey(name)) {
				tables[name].Clear();
			}
		}

		public void Use(string name) {
			y(name);
		}

		public void V(ColumnInfo[] columns) {
			tables[current] = new List<ParameterSet>();
		}

		public void CreateTable(ColumnInfo[] columns) {
			V(columns);
		}

		public void x(string table, ParameterSet row) {
			List<ParameterSet> rows;
			if (!tables.TryGetValue(table, out rows)) {
				throw ResourceStrings.CreateError("ResourceLoader", "Unable to find the table {0}.", table);
			}
			rows.Add(row);
		}

		public void Insert(string table, ParameterSet row) {
			x(table, row);
		}
	}
}
