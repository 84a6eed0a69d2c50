/*
 * Builds index rows for primary keys. Object rows typed "PK" are grouped by the parent id at
 * position 4. Each one becomes a clustered, unique, primary-key row with index_id 1 under its
 * parent's object_id. The rows are cached after the first nonempty build until PL clears them.
 */
using System;
using System.Linq;

namespace syleto
{
	internal sealed class LJb:LJd
	{
		private readonly LJi objects;

		private diu<duL> rows = new diu<duL>();

		public LJb(LvL owner, CA[] columns, LJi objects) : base(owner, columns)
		{
			this.objects = objects;
		}

		/// <summary>
		/// Joins owner and name after a "PK_" prefix: u("dbo", "Orders") gives "PK_dbo_Orders", and
		/// a null part adds nothing.
		/// </summary>
		public static string u(string owner, string name)
		{
			string result = "PK_" + owner + "_" + name;
			return result;
		}

		public override Nv Pr()
		{
			if (this.rows.m() > 0)
			{
				return new LJC(this.ddg, this.rows, Ai.q);
			}
			Nv objectReader = this.objects.Pr();
			// Each grouped entry stores position 1 at index 0 and the name at index 1, so
			// nameIndex selects the name.
			int nameIndex = 1;
			dNk<object, diu<object[]>> keysByParent = new dNk<object, diu<object[]>>();
			while (objectReader.rM())
			{
				object type = objectReader.wG(5, 16);
				// Only rows whose position-5 value equals "PK" are kept; a null type is dropped.
				bool isNotKey = !"PK".Equals(type);
				if (!isNotKey)
				{
					object parentId = objectReader.rY(4);
					object name = objectReader.rY(0);
					diu<object[]> keys;
					// Keys under one parent share a list, so a parent with two PK rows yields two
					// index rows, both with index_id 1.
					bool known = keysByParent.ContainsKey(parentId);
					if (known)
					{
						keys = keysByParent.W(parentId);
					}
					else
					{
						keys = new diu<object[]>();
						keysByParent.d(parentId, keys);
					}
					diu<object[]> target = keys;
					object[] entry = new object[2];
					entry[0] = objectReader.rY(1);
					entry[1] = name;
					target.Add(entry);
				}
			}
			objectReader.rP();
			dmf enumerator = keysByParent.C();
			while (enumerator.Uo())
			{
				object parentId = enumerator.UU();
				diu<object[]> parentKeys = keysByParent.W(parentId);
				for (int j = 0; j < parentKeys.m(); j++)
				{
					object[] entry = parentKeys.Yr(j);
					duL row = mk.S();
					this.rows.Add(row);
					row.Ar("object_id", string.Concat(parentId));
					row.Ar("name", string.Concat(entry[nameIndex]));
					row.Ar("index_id", string.Concat(1));
					row.Ar("type", string.Concat(1));
					row.Ar("type_desc", "CLUSTERED");
					row.Ar("is_unique", string.Concat(1));
					row.Ar("data_space_id", string.Concat(1));
					row.Ar("ignore_dup_key", string.Concat(0));
					row.Ar("is_primary_key", string.Concat(1));
					row.Ar("is_unique_constraint", string.Concat(0));
					row.Ar("fill_factor", string.Concat(0));
					row.Ar("is_padded", string.Concat(0));
					row.Ar("is_disabled", string.Concat(0));
					row.Ar("is_hypothetical", string.Concat(0));
					row.Ar("allow_row_locks", string.Concat(1));
					row.Ar("allow_page_locks", string.Concat(1));
					row.Ar("has_filter", string.Concat(0));
					row.Ar("filter_definition", string.Concat(0));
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
