/*
 * Runs an updategram: the text from B.iq().u() is parsed into mW, and each sync block is executed
 * in order while affected-row counts are summed into an mH result. More than one sync is rejected
 * when the enablemultiplesyncs setting says false. A failure inside one sync is recorded as
 * "Sync[n]: message" and the remaining syncs still run. After the loop, all recorded errors are
 * thrown together as one ExecutionException.
 */
using System;
namespace syleto
{
	internal sealed class EW : fv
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
			SX info = B.iq();
			mW updategram = new mW(info.u());
			dmO errors = new dmO();
			int syncNumber = 1;
			mu[] syncs = updategram.d();
			if (!(syncs.Length <= 1 || this.MultipleSyncsEnabled()))
			{
				throw AL.i("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.", new object[0]);
			}
			int affected = 0;
			mu[] array = syncs;
			for (int num = 0; num < array.Length; num++)
			{
				mu sync = array[num];
				try
				{
					// Multi-statement syncs require LJp.V.O(Cm.bt); this throw is caught below and
					// recorded for this sync like any other error.
					if (sync.V() > 1 && !LJp.V.O(Cm.bt))
					{
						throw AL.i("ExecutionException", "Batch operations are not supported.", new object[0]);
					}
					bool isBatch = sync.V() > 1;
					if (isBatch)
					{
						diu<mG> groups = mG.i(sync);
						int groupIndex = 0;
						int firstStatement = 0;
						while (groupIndex < groups.m())
						{
							mG group = groups.Yr(groupIndex);
							// firstStatement is the position of the group's first statement in the
							// sync and advances by each group's statement count. With groups of 2
							// and 3 statements, the temp table names come from W(0) and W(2).
							string tempTable = sync.W(firstStatement).I + "#Temp";
							int statementIndex = 0;
							while (statementIndex < group.A.m())
							{
								diu<mv> parameters = group.A.Yr(statementIndex);
								// U is cleared and refilled for every statement, so the previous
								// statement's parameters are not carried over.
								this.U.Clear();
								using (dmv<mv> enumer = parameters.x())
								{
									while (enumer.MoveNext())
									{
										mv parameter = enumer.Current;
										this.U.Add(new CH(parameter.P, parameter.F));
									}
								}
								string sql = group.k.Yr(statementIndex);
								// When the Cm.bq setting is on, the SQL is rewritten through Qy.J
								// and fv.a().eM before execution.
								if (LJp.V.C(Cm.bq, false))
								{
									sql = fv.a().eM(Qy.J(sql).E());
								}
								this.Execute(sql, this.U);
								statementIndex++;
							}
							// The group's closing SQL from f() runs with an empty parameter list,
							// and its temp table is dropped afterwards.
							this.U.Clear();
							string finalSql = group.f();
							if (LJp.V.C(Cm.bq, false))
							{
								finalSql = fv.a().eM(Qy.J(finalSql).E());
							}
							affected += this.ExecuteAndDropTemp(finalSql, this.U, tempTable);
							firstStatement += group.A.m();
							groupIndex++;
						}
					}
					else
					{
						bool flag = sync.V() == 1;
						if (flag)
						{
							mm statement = sync.W(0);
							string sql = statement.a(false);
							if (LJp.V.C(Cm.bq, false))
							{
								sql = fv.a().eM(Qy.J(sql).E());
							}
							diu<mv> parameters = statement.L;
							this.U.Clear();
							using (dmv<mv> enumer = parameters.x())
							{
								while (enumer.MoveNext())
								{
									mv parameter = enumer.Current;
									this.U.Add(new CH(parameter.P, parameter.F));
								}
							}
							Nv result = this.Execute(sql, this.U);
							// Only positive counts are added.
							if (result.rk() > 0)
							{
								affected += result.rk();
							}
						}
					}
				}
				catch (Exception ex)
				{
					if (errors.a() > 0)
					{
						errors.Uj(Environment.NewLine);
					}
					errors.Uj(string.Concat(new object[]
					{
						"Sync[",
						syncNumber,
						"]: ",
						ib.jW(ex)
					}));
				}
				syncNumber++;
			}
			bool flag2 = errors.a() > 0;
			if (flag2)
			{
				throw AL.i("ExecutionException", "Updategrams error: {0}", new object[]
				{
					errors.ToString()
				});
			}
			Nv outcome = new mH(affected);
			return outcome;
		}
		private Nv Execute(string sql, CQ parameters)
		{
			fv command = new yZ().M(this.i, 1, sql);
			Nv result = command.rM(parameters);
			return result;
		}
		private int ExecuteAndDropTemp(string sql, CQ parameters, string tempTable)
		{
			Nv executed;
			int result;
			// The DROP runs in finally, so it also happens when the statement fails, and errors
			// from the DROP itself are ignored. The result is the count when it is positive,
			// otherwise 0.
			try
			{
				executed = this.Execute(sql, parameters);
				bool flag = executed.rk() > 0;
				if (flag)
				{
					result = executed.rk();
					return result;
				}
			}
			finally
			{
				try
				{
					bool flag = !ib.TO(tempTable);
					if (flag)
					{
						this.Execute("DROP TABLE " + tempTable, parameters);
					}
				}
				catch (Exception)
				{
				}
			}
			result = 0;
			return result;
		}
		private bool MultipleSyncsEnabled()
		{
			// A missing or empty setting means enabled; otherwise it is read through ib.J with
			// default false.
			string setting = this.i.rr("enablemultiplesyncs");
			bool enabled = true;
			bool flag = setting != null && setting.Length > 0;
			if (flag)
			{
				enabled = ib.J(setting, false);
			}
			bool result = enabled;
			return result;
		}
	}
}
