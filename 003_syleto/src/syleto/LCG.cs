namespace syleto {

    /// <summary>
    /// Column descriptions of the results the TDS service builds itself: P makes one, V turns an
    /// array of them into the description rows LSO reads.
    /// </summary>
    internal sealed class LCG {

        public static LSC P(string name, byte type, int size, byte precision, byte scale, bool nullable, bool readOnly, bool key) {
            LSC column = new LSC();
            column.U = name;
            column.dbg = type;
            column.dbh = size;
            column.i = precision;
            column.c = scale;
            column.k = nullable;
            column.d = readOnly;
            column.L = key;
            return column;
        }

        /// <summary>
        /// One description row per column, in order; empty slots are left out.
        /// </summary>
        public static dmL V(LSC[] columns, Gv statement) {
            dmL rows = new dmL();
            for (int index = 0; index < columns.Length; index++) {
                if (columns[index] != null) {
                    rows.Add(LSO.y(columns[index]));
                }
            }
            return rows;
        }

        /// <summary>
        /// The columns of the tables rowset (sp_tables_rowset, sp_tables_rowset2, sp_tables).
        /// </summary>
        public static LSC[] N = new LSC[] {
            P("TABLE_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_TYPE", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_GUID", 0x24, 16, 0, 0, true, true, false),
            P("DESCRIPTION", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_PROPID", 0x26, 4, 0, 0, true, true, false),
            P("DATE_CREATED", 0x6F, 8, 0, 0, true, true, false),
            P("DATE_MODIFIED", 0x6F, 8, 0, 0, true, true, false)
        };

        /// <summary>
        /// The columns of the foreign keys rowsets (sp_foreign_keys_rowset, 2 and 3).
        /// </summary>
        public static LSC[] u = new LSC[] {
            P("PK_TABLE_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("PK_TABLE_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("PK_TABLE_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("PK_COLUMN_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("PK_COLUMN_GUID", 0x24, 16, 0, 0, true, true, false),
            P("PK_COLUMN_PROPID", 0x26, 4, 0, 0, true, true, false),
            P("FK_TABLE_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("FK_TABLE_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("FK_TABLE_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("FK_COLUMN_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("FK_COLUMN_GUID", 0x24, 16, 0, 0, true, true, false),
            P("FK_COLUMN_PROPID", 0x26, 4, 0, 0, true, true, false),
            P("ORDINAL", 0x26, 4, 0, 0, true, true, false),
            P("UPDATE_RULE", 0xE7, 256, 0, 0, true, true, false),
            P("DELETE_RULE", 0xE7, 256, 0, 0, true, true, false),
            P("PK_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("FK_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("DEFERRABILITY", 0x26, 2, 0, 0, true, true, false)
        };

        /// <summary>
        /// The columns of the indexes rowsets (sp_indexes_100_rowset, sp_indexes_100_rowset2).
        /// </summary>
        public static LSC[] F = new LSC[] {
            P("TABLE_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("INDEX_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("INDEX_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("INDEX_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("PRIMARY_KEY", 0x68, 1, 0, 0, true, true, false),
            P("UNIQUE", 0x68, 1, 0, 0, true, true, false),
            P("CLUSTERED", 0x68, 1, 0, 0, true, true, false),
            P("TYPE", 0x26, 2, 0, 0, true, true, false),
            P("FILL_FACTOR", 0x26, 4, 0, 0, true, true, false),
            P("INITIAL_SIZE", 0x26, 4, 0, 0, true, true, false),
            P("NULLS", 0x26, 4, 0, 0, true, true, false),
            P("SORT_BOOKMARKS", 0x68, 1, 0, 0, true, true, false),
            P("AUTO_UPDATE", 0x68, 1, 0, 0, true, true, false),
            P("NULL_COLLATION", 0x26, 4, 0, 0, true, true, false),
            P("ORDINAL_POSITION", 0x26, 4, 0, 0, true, true, false),
            P("COLUMN_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("COLUMN_GUID", 0x24, 16, 0, 0, true, true, false),
            P("COLUMN_PROPID", 0x26, 4, 0, 0, true, true, false),
            P("COLLATION", 0x26, 2, 0, 0, true, true, false),
            P("CARDINALITY", 0x26, 8, 0, 0, true, true, false),
            P("PAGES", 0x26, 4, 0, 0, true, true, false),
            P("FILTER_CONDITION", 0xE7, 256, 0, 0, true, true, false),
            P("INTEGRATED", 0x68, 1, 0, 0, true, true, false)
        };

        /// <summary>
        /// The columns of the schema owner row.
        /// </summary>
        public static LSC[] E = new LSC[] {
            P("IS_OWNER", 0xE7, 256, 0, 0, true, true, false),
            P("SCHEMA_OWNER", 0xE7, 256, 0, 0, true, true, false)
        };

        /// <summary>
        /// The columns of the catalogs rowsets (sp_catalogs_rowset, sp_catalogs_rowset2).
        /// </summary>
        public static LSC[] S = new LSC[] {
            P("CATALOG_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("DESCRIPTION", 0xE7, 256, 0, 0, true, true, false)
        };

        /// <summary>
        /// The columns of the tables info rowsets (sp_tables_info_90_rowset, _64).
        /// </summary>
        public static LSC[] X = new LSC[] {
            P("TABLE_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_TYPE", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_GUID", 0x24, 16, 0, 0, true, true, false),
            P("BOOKMARKS", 0x68, 1, 0, 0, true, true, false),
            P("BOOKMARK_TYPE", 0x26, 4, 0, 0, true, true, false),
            P("BOOKMARK_DATATYPE", 0x26, 2, 0, 0, true, true, false),
            P("BOOKMARK_MAXIMUM_LENGTH", 0x26, 4, 0, 0, true, true, false),
            P("BOOKMARK_INFORMATION", 0x26, 4, 0, 0, true, true, false),
            P("TABLE_VERSION", 0x26, 8, 0, 0, true, true, false),
            P("CARDINALITY", 0x26, 8, 0, 0, true, true, false),
            P("DESCRIPTION", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_PROPID", 0x26, 4, 0, 0, true, true, false),
            P("TABLE_FLAGS", 0x26, 4, 0, 0, true, true, false)
        };

        /// <summary>
        /// The columns of the table statistics rowset (sp_table_statistics2_rowset).
        /// </summary>
        public static LSC[] J = new LSC[] {
            P("TABLE_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("STATISTICS_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("STATISTICS_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("STATISTICS_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("STATISTICS_TYPE", 0x26, 2, 0, 0, true, true, false),
            P("COLUMN_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("COLUMN_GUID", 0x24, 16, 0, 0, true, true, false),
            P("COLUMN_PROPID", 0x26, 4, 0, 0, true, true, false),
            P("ORDINAL_POSITION", 0x26, 4, 0, 0, true, true, false),
            P("SAMPLE_PCT", 0x26, 2, 0, 0, true, true, false),
            P("LAST_UPDATE_TIME", 0x6F, 8, 0, 0, true, true, false),
            P("NO_OF_RANGES", 0x26, 4, 0, 0, true, true, false),
            P("COLUMN_CARDINALITY", 0x26, 8, 0, 0, true, true, false),
            P("TUPLE_CARDINALITY", 0x26, 8, 0, 0, true, true, false),
            P("TABLE_CARDINALITY", 0x26, 8, 0, 0, true, true, false),
            P("AVG_COLUMN_LENGTH", 0x26, 4, 0, 0, true, true, false)
        };

        /// <summary>
        /// The columns of the columns rowsets (sp_columns_100_rowset, sp_columns_100_rowset2).
        /// </summary>
        public static LSC[] G = new LSC[] {
            P("TABLE_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("COLUMN_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("COLUMN_GUID", 0x24, 16, 0, 0, true, true, false),
            P("COLUMN_PROPID", 0x26, 4, 0, 0, true, true, false),
            P("ORDINAL_POSITION", 0x26, 4, 0, 0, true, true, false),
            P("COLUMN_HASDEFAULT", 0x68, 1, 0, 0, true, true, false),
            P("COLUMN_DEFAULT", 0xE7, 256, 0, 0, true, true, false),
            P("COLUMN_FLAGS", 0x26, 4, 0, 0, true, true, false),
            P("IS_NULLABLE", 0x68, 1, 0, 0, true, true, false),
            P("DATA_TYPE", 0x26, 2, 0, 0, true, true, false),
            P("TYPE_GUID", 0x24, 16, 0, 0, true, true, false),
            P("CHARACTER_MAXIMUM_LENGTH", 0x26, 4, 0, 0, true, true, false),
            P("CHARACTER_OCTET_LENGTH", 0x26, 4, 0, 0, true, true, false),
            P("NUMERIC_PRECISION", 0x26, 2, 0, 0, true, true, false),
            P("NUMERIC_SCALE", 0x26, 2, 0, 0, true, true, false),
            P("DATETIME_PRECISION", 0x26, 4, 0, 0, true, true, false),
            P("CHARACTER_SET_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("CHARACTER_SET_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("CHARACTER_SET_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("COLLATION_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("COLLATION_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("COLLATION_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("DOMAIN_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("DOMAIN_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("DOMAIN_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("DESCRIPTION", 0xE7, 256, 0, 0, true, true, false),
            P("COLUMN_LCID", 0x26, 4, 0, 0, true, true, false),
            P("COLUMN_COMPFLAGS", 0x26, 4, 0, 0, true, true, false),
            P("COLUMN_SORTID", 0x26, 4, 0, 0, true, true, false),
            P("COLUMN_TDSCOLLATION", 0x26, 8, 0, 0, true, true, false),
            P("IS_COMPUTED", 0x68, 1, 0, 0, true, true, false),
            P("SS_XML_SCHEMACOLLECTION_CATALOGNAME", 0xE7, 256, 0, 0, true, true, false),
            P("SS_XML_SCHEMACOLLECTION_SCHEMANAME", 0xE7, 256, 0, 0, true, true, false),
            P("SS_XML_SCHEMACOLLECTIONNAME", 0xE7, 256, 0, 0, true, true, false),
            P("SS_UDT_CATALOGNAME", 0xE7, 256, 0, 0, true, true, false),
            P("SS_UDT_SCHEMANAME", 0xE7, 256, 0, 0, true, true, false),
            P("SS_UDT_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("SS_UDT_ASSEMBLY_TYPENAME", 0xE7, 256, 0, 0, true, true, false),
            P("SS_IS_SPARSE", 0x68, 1, 0, 0, true, true, false),
            P("SS_IS_COLUMN_SET", 0x68, 1, 0, 0, true, true, false)
        };

        /// <summary>
        /// The columns of the provider types rowset (sp_provider_types_100_rowset).
        /// </summary>
        public static LSC[] D = new LSC[] {
            P("TYPE_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("DATA_TYPE", 0x26, 2, 0, 0, true, true, false),
            P("COLUMN_SIZE", 0x26, 4, 0, 0, true, true, false),
            P("LITERAL_PREFIX", 0xE7, 256, 0, 0, true, true, false),
            P("LITERAL_SUFFIX", 0xE7, 256, 0, 0, true, true, false),
            P("CREATE_PARAMS", 0xE7, 256, 0, 0, true, true, false),
            P("IS_NULLABLE", 0x68, 1, 0, 0, true, true, false),
            P("CASE_SENSITIVE", 0x68, 1, 0, 0, true, true, false),
            P("SEARCHABLE", 0x26, 4, 0, 0, true, true, false),
            P("UNSIGNED_ATTRIBUTE", 0x68, 1, 0, 0, true, true, false),
            P("FIXED_PREC_SCALE", 0x68, 1, 0, 0, true, true, false),
            P("AUTO_UNIQUE_VALUE", 0x68, 1, 0, 0, true, true, false),
            P("LOCAL_TYPE_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("MINIMUM_SCALE", 0x26, 2, 0, 0, true, true, false),
            P("MAXIMUM_SCALE", 0x26, 2, 0, 0, true, true, false),
            P("GUID", 0x24, 16, 0, 0, true, true, false),
            P("TYPELIB", 0xE7, 256, 0, 0, true, true, false),
            P("VERSION", 0xE7, 256, 0, 0, true, true, false),
            P("IS_LONG", 0x68, 1, 0, 0, true, true, false),
            P("BEST_MATCH", 0x68, 1, 0, 0, true, true, false),
            P("IS_FIXEDLENGTH", 0x68, 1, 0, 0, true, true, false)
        };

        /// <summary>
        /// The columns of the check constraints by table rowset (sp_check_constbytable_rowset).
        /// </summary>
        public static LSC[] dcm = new LSC[] {
            P("TABLE_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("TABLE_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("CONSTRAINT_CATALOG", 0xE7, 256, 0, 0, true, true, false),
            P("CONSTRAINT_SCHEMA", 0xE7, 256, 0, 0, true, true, false),
            P("CONSTRAINT_NAME", 0xE7, 256, 0, 0, true, true, false),
            P("CHECK_CLAUSE", 0xE7, 256, 0, 0, true, true, false),
            P("DESCRIPTION", 0xE7, 256, 0, 0, true, true, false)
        };
    }
}
