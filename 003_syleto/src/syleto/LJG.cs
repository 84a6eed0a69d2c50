/*
 * Builds table-list rows with TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME and TABLE_TYPE for every
 * schema from sM. Each schema contributes one row per Cp from Ir and then one per Cp from IL, so
 * within a schema the Ir results come first. The rows are cached after the first nonempty build
 * until PL clears them.
 */
namespace syleto
{
	internal sealed class LJG:LJd
	{
		private diu<duL> rows = new diu<duL>();

		public LJG(LvL owner, CA[] columns) : base(owner, columns)
		{
		}

		public override Nv Pr()
		{
			if (this.rows.m() > 0)
			{
				return new LJC(this.ddg, this.rows, Ai.q);
			}
			CC[] schemas = this.q.sM(null);
			CC[] schemaList = schemas;
			for (int i = 0; i < schemaList.Length; i++)
			{
				CC schema = schemaList[i];
				Cp[] tables = this.q.Ir(null, schema.C());
				Cp[] tableList = tables;
				for (int j = 0; j < tableList.Length; j++)
				{
					Cp table = tableList[j];
					duL row = mk.S();
					this.FillRow(row, table);
					this.rows.Add(row);
				}
				// The second pass over the same schema writes IL's results with the same FillRow
				// layout.
				tables = this.q.IL(null, schema.C());
				tableList = tables;
				for (int j = 0; j < tableList.Length; j++)
				{
					Cp table = tableList[j];
					duL row = mk.S();
					this.FillRow(row, table);
					this.rows.Add(row);
				}
			}
			return new LJC(this.ddg, this.rows, Ai.q);
		}

		private void FillRow(duL row, Cp table)
		{
			row.Ar("TABLE_CATALOG", table.u());
			row.Ar("TABLE_SCHEMA", table.C());
			row.Ar("TABLE_NAME", table.d());
			row.Ar("TABLE_TYPE", table.f());
		}

		public override void PL()
		{
			this.rows.Clear();
		}
	}
}
