/*
 * Builds routine-list rows. For each schema from sM, IA is given the schema's b() and C() values,
 * and each returned CJ becomes one row. The specific and routine catalog, schema and name take the
 * same three values. The remaining fields are fixed constants. The rows are cached after the first
 * nonempty build until PL clears them.
 */
namespace syleto
{
	internal sealed class LJm:LJd
	{
		private diu<duL> rows = new diu<duL>();

		public LJm(LvL owner, CA[] columns) : base(owner, columns)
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
				CJ[] routines = this.q.IA(schema.b(), schema.C());
				CJ[] routineList = routines;
				for (int j = 0; j < routineList.Length; j++)
				{
					CJ routine = routineList[j];
					duL row = mk.S();
					this.rows.Add(row);
					row.Ar("SPECIFIC_CATALOG", routine.i());
					row.Ar("SPECIFIC_SCHEMA", routine.E());
					row.Ar("SPECIFIC_NAME", routine.p());
					row.Ar("ROUTINE_CATALOG", routine.i());
					row.Ar("ROUTINE_SCHEMA", routine.E());
					row.Ar("ROUTINE_NAME", routine.p());
					row.Ar("ROUTINE_TYPE", routine.J());
					row.Ar("IS_DETERMINISTIC", "NO");
					row.Ar("SQL_DATA_ACCESS", "MODIFIES");
					row.Ar("SCHEMA_LEVEL_ROUTINE", "YES");
					row.Ar("MAX_DYNAMIC_RESULT_SETS", "-1");
					row.Ar("IS_USER_DEFINED_CAST", "NO");
					row.Ar("IS_IMPLICITLY_INVOCABLE", "NO");
				}
			}
			return new LJC(this.ddg, this.rows, Ai.q);
		}

		public override void PL()
		{
			this.rows.Clear();
		}
	}
}
