/*
 * Builds column-catalog rows for every table and view. It reads the schema rows into an id-to-name
 * map, reads the object rows into four-field entries, keeps only objects typed "U" or "V", and
 * writes one row for each CA that qG returns for such an object. The type fields come from LJf.m.
 * The rows are built on the first Pr call and reused by later calls until PL clears them, and LJW
 * reads these rows to find the key columns.
 */
using System;
using System.Linq;

namespace syleto
{
	internal sealed class LJE:LJd
	{
		private readonly LJi objects;

		private readonly LJN schemas;

		/// <summary>
		/// Cache of the built rows. When it is nonempty, Pr returns it as is; PL empties it so the
		/// next Pr rebuilds.
		/// </summary>
		private diu<duL> rows = new diu<duL>();

		public LJE(LvL owner, CA[] columns, LJi objects, LJN schemas) : base(owner, columns)
		{
			this.objects = objects;
			this.schemas = schemas;
		}

		public override Nv Pr()
		{
			// If no table or view yields any column, the list stays empty and every call repeats
			// the full scan.
			if (this.rows.m() > 0)
			{
				return new LJC(this.ddg, this.rows, Ai.q);
			}
			Nv schemaReader = this.schemas.Pr();
			// Maps schema id to schema name, because each object row carries only a schema id.
			dNk<string, string> schemaNames = new dNk<string, string>();
			while (schemaReader.rM())
			{
				// The wG results are cast to string, so a non-string value throws
				// InvalidCastException.
				object schemaName = schemaReader.wG(0, 16);
				object schemaId = schemaReader.wG(1, 16);
				schemaNames.d((string)schemaId, (string)schemaName);
			}
			schemaReader.rP();
			Nv objectReader = this.objects.Pr();
			diu<string[]> tables = new diu<string[]>();
			// Positions inside each four-field entry built below.
			int nameIndex = 0;
			int idIndex = 1;
			int schemaIndex = 2;
			int typeIndex = 3;
			while (objectReader.rM())
			{
				// Positions 0, 1, 3 and 5 of each object row become name, object id, schema id
				// (for the name lookup) and type.
				object name = objectReader.wG(0, 16);
				object schemaId = objectReader.wG(3, 16);
				object objectId = objectReader.wG(1, 16);
				object type = objectReader.wG(5, 16);
				object schemaName = schemaNames.W((string)schemaId);
				diu<string[]> target = tables;
				string[] entry = new string[4];
				entry[0] = (string)name;
				entry[1] = (string)objectId;
				entry[2] = (string)schemaName;
				entry[3] = (string)type;
				target.Add(entry);
			}
			objectReader.rP();
			for (int i = 0; i < tables.m(); i++)
			{
				string[] table = tables.Yr(i);
				string tableName = table[nameIndex];
				string schema = table[schemaIndex];
				string objectId = table[idIndex];
				string type = table[typeIndex];
				// Only types "U" and "V" pass; any other type, null included, is skipped.
				bool skip = !"U".Equals(type) && !"V".Equals(type);
				if (!skip)
				{
					CA[] tableColumns = this.q.qG(null, schema, tableName);
					for (int j = 0; j < tableColumns.Length; j++)
					{
						CA column = tableColumns[j];
						duL row = mk.S();
						this.rows.Add(row);
						row.Ar("object_id", objectId);
						row.Ar("name", column.E());
						// column_id is f() plus one, so a column with f() == 0 is written as "1".
						row.Ar("column_id", string.Concat(column.f() + 1));
						// The shared LJf array supplies the user type id at index 2, max length at
						// 5, precision at 6, scale at 7 and collation at 8; a null collation
						// leaves collation_name unset.
						object[] typeInfo = LJf.m(column);
						row.Ar("user_type_id", string.Concat(typeInfo[2]));
						row.Ar("max_length", string.Concat(typeInfo[5]));
						row.Ar("precision", string.Concat(typeInfo[6]));
						row.Ar("scale", string.Concat(typeInfo[7]));
						bool hasCollation = typeInfo[8] != null;
						if (hasCollation)
						{
							row.Ar("collation_name", string.Concat(typeInfo[8]));
						}
						bool notNullable = column.Ld();
						if (notNullable)
						{
							row.Ar("is_nullable", "0");
						}
						else
						{
							row.Ar("is_nullable", "1");
						}
						// The remaining flags are the same constant "0" for every column.
						row.Ar("is_ansi_padded", "0");
						row.Ar("is_rowguidcol", "0");
						row.Ar("is_identity", "0");
						row.Ar("is_computed", "0");
						row.Ar("is_filestream", "0");
						row.Ar("is_replicated", "0");
						row.Ar("is_non_sql_subscribed", "0");
						row.Ar("is_merge_published", "0");
						row.Ar("is_dts_replicated", "0");
						row.Ar("is_xml_document", "0");
						row.Ar("xml_collection_id", "0");
						row.Ar("default_object_id", "0");
						row.Ar("rule_object_id", "0");
						row.Ar("is_sparse", "0");
						row.Ar("is_column_set", "0");
						row.Ar("generated_always_type", "0");
						row.Ar("is_hidden", "0");
						row.Ar("is_masked", "0");
						// is_key reuses the same Ld() result, so a row has is_key "1" exactly when
						// its is_nullable is "0".
						bool isKey = column.Ld();
						if (isKey)
						{
							row.Ar("is_key", "1");
						}
						else
						{
							row.Ar("is_key", "0");
						}
					}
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
