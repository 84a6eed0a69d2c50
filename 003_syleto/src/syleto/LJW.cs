/*
 * Derives index-column rows from LJE's column rows. It groups the column ids of rows flagged as
 * keys by their object id, then writes one row per key column in the order they were read. The
 * rows are cached after the first nonempty build until PL clears them.
 */
using System;
using System.Linq;

namespace syleto
{
	internal sealed class LJW:LJd
	{
		private readonly LJE tableColumns;

		private diu<duL> rows = new diu<duL>();

		public LJW(LvL owner, CA[] columns, LJE tableColumns) : base(owner, columns)
		{
			this.tableColumns = tableColumns;
		}

		public override Nv Pr()
		{
			if (this.rows.m() > 0)
			{
				return new LJC(this.ddg, this.rows, Ai.q);
			}
			// Calling LJE.Pr builds LJE's column cache if it is empty, so these rows always
			// reflect LJE's current rows.
			Nv columnReader = this.tableColumns.Pr();
			int columnIdIndex = 0;
			dNk<object, diu<object[]>> keyColumns = new dNk<object, diu<object[]>>();
			while (columnReader.rM())
			{
				object isKey = columnReader.wG(34, 16);
				// Any value other than "0" at position 34, null included, counts as a key column.
				bool notKey = "0".Equals(isKey);
				if (!notKey)
				{
					object objectId = columnReader.rY(0);
					object columnId = columnReader.rY(2);
					diu<object[]> keys;
					bool known = keyColumns.ContainsKey(objectId);
					if (known)
					{
						keys = keyColumns.W(objectId);
					}
					else
					{
						keys = new diu<object[]>();
						keyColumns.d(objectId, keys);
					}
					diu<object[]> target = keys;
					object[] entry = new object[1];
					entry[0] = columnId;
					target.Add(entry);
				}
			}
			columnReader.rP();
			dmf enumerator = keyColumns.C();
			while (enumerator.Uo())
			{
				object objectId = enumerator.UU();
				diu<object[]> tableKeys = keyColumns.W(objectId);
				for (int i = 0; i < tableKeys.m(); i++)
				{
					object[] entry = tableKeys.Yr(i);
					duL row = mk.S();
					this.rows.Add(row);
					row.Ar("object_id", string.Concat(objectId));
					// index_id is fixed at 1, the same value LJb uses for its primary-key rows.
					row.Ar("index_id", string.Concat(1));
					// index_column_id and key_ordinal are the 1-based position within the object's
					// group. For example, an object with key columns 1 and then 3 gets rows with
					// ordinals 1 and 2.
					row.Ar("index_column_id", string.Concat(i + 1));
					row.Ar("column_id", string.Concat(entry[columnIdIndex]));
					row.Ar("key_ordinal", string.Concat(i + 1));
					row.Ar("partition_ordinal", "0");
					row.Ar("is_descending_key", "0");
					row.Ar("is_included_column", "0");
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
