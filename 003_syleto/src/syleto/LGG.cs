/*
 * Holds and builds arrays of LmZ column descriptors. The static constructor fills twenty-two
 * shared public arrays and one private array once, from literal table names, column names and
 * numeric attributes, and every caller reading those fields gets the same array instances. The
 * factory methods build new descriptors on each call instead: J from a bool alone, O and the
 * string overloads of i from caller strings, a from a variable name, i(Nv, int) from the CA list
 * an Nv source returns, and d from one duL row. Both i(Nv, int) and d derive a flags value by
 * OR-ing bits taken from nullability and key information.
 */
using System;

namespace syleto
{
    /// <summary>
    /// Sealed and internal, with static factories and static arrays reached through the type name;
    /// triggerColumns is its only instance member.
    /// </summary>
    internal sealed class LGG
    {
        /// <summary>
        /// Twenty-nine descriptors in the eight-argument form (two strings, five integers, a bool);
        /// the first five pass ROUTINES as their first string and the other twenty-four pass
        /// TABLES.
        /// </summary>
        public static LmZ[] b;

        /// <summary>
        /// Eleven REFERENTIAL_CONSTRAINTS descriptors, from CONSTRAINT_CATALOG through
        /// REFERENCED_TABLE_NAME, all in the eight-argument form.
        /// </summary>
        public static LmZ[] L;

        /// <summary>
        /// Twelve KEY_COLUMN_USAGE descriptors; ORDINAL_POSITION and POSITION_IN_UNIQUE_CONSTRAINT
        /// are the only two with type argument 3 instead of 15.
        /// </summary>
        public static LmZ[] r;

        /// <summary>
        /// Six TABLE_CONSTRAINTS descriptors that share the numbers 33, 64, 15, 1, 0, except
        /// CONSTRAINT_CATALOG, which has length 512.
        /// </summary>
        public static LmZ[] C;

        /// <summary>
        /// Twenty-one TABLES descriptors; the numeric and time entries pass 63 as their first
        /// integer, while the text entries pass 33.
        /// </summary>
        public static LmZ[] h;

        /// <summary>
        /// Ten VIEWS descriptors, the only array here built with the seven-argument form that has
        /// no trailing bool.
        /// </summary>
        public static LmZ[] F;

        /// <summary>
        /// Nineteen COLUMNS descriptors; ORDINAL_POSITION and the four length, precision and scale
        /// entries pass 63 with type 8, and the rest pass 33 with type 253 or 252.
        /// </summary>
        public static LmZ[] p;

        /// <summary>
        /// Twenty-two TRIGGERS descriptors; ACTION_ORDER and CREATED are the two that pass 63, and
        /// ACTION_CONDITION and ACTION_STATEMENT are the two with length 589815.
        /// </summary>
        public static LmZ[] A;

        /// <summary>
        /// Sixteen STATISTICS descriptors; the first three and COLUMN_NAME pass 1 as their fourth
        /// integer, and the rest pass 0.
        /// </summary>
        public static LmZ[] D;

        /// <summary>
        /// Thirty-eight FILES descriptors in the ten-argument form, each using one string for name,
        /// label and original name; being private, it can be read only from inside this class.
        /// </summary>
        private static LmZ[] fileColumns;

        /// <summary>
        /// Five SCHEMATA descriptors; SQL_PATH is the only one whose fourth integer is 0.
        /// </summary>
        public static LmZ[] k;

        /// <summary>
        /// Four CHARACTER_SETS descriptors in the ten-argument form, whose labels (Charset,
        /// Description, Default collation, Maxlen) differ from their names.
        /// </summary>
        public static LmZ[] g;

        /// <summary>
        /// Six COLLATIONS descriptors; ID and SORTLEN pass 63 with type 8, and the other four pass
        /// 83 with type 253.
        /// </summary>
        public static LmZ[] cyd;

        /// <summary>
        /// Two descriptors with empty table strings and 31 in the last position, labelled Table and
        /// Create Table.
        /// </summary>
        public static LmZ[] s;

        /// <summary>
        /// Thirteen STATISTICS descriptors in the ten-argument form, with mixed-case labels such as
        /// Key_name, whose original names can differ from their names (KEY_NAME maps to
        /// INDEX_NAME).
        /// </summary>
        public static LmZ[] Y;

        /// <summary>
        /// Eleven ROUTINES descriptors, labelled Db through Database Collation.
        /// </summary>
        public static LmZ[] v;

        /// <summary>
        /// The same eleven ROUTINES descriptors as v, argument for argument, but built as separate
        /// LmZ instances, so replacing an element of one array leaves the other unchanged.
        /// </summary>
        public static LmZ[] x;

        /// <summary>
        /// Eighteen TABLES descriptors labelled Name through Comment; NAME maps to the original
        /// name TABLE_NAME and ROWS maps to TABLE_ROWS.
        /// </summary>
        public static LmZ[] e;

        /// <summary>
        /// Two VARIABLES descriptors, labelled Variable_name and Value.
        /// </summary>
        public static LmZ[] M;

        /// <summary>
        /// Three descriptors with empty table strings, labelled Level, Code and Message.
        /// </summary>
        public static LmZ[] n;

        /// <summary>
        /// Two descriptors that match M argument for argument, except that both table strings are
        /// SESSION instead of VARIABLES.
        /// </summary>
        public static LmZ[] o;

        /// <summary>
        /// A single-element array whose descriptor has empty table strings and passes 63, length 21
        /// and type 8.
        /// </summary>
        public static LmZ[] w;

        /// <summary>
        /// A single-element array whose descriptor has empty name and table strings and the label
        /// help.
        /// </summary>
        public static LmZ[] Q;

        /// <summary>
        /// Builds a new array on each call, so a caller can keep or change the result without
        /// affecting other callers. With full set to true it returns nine descriptors, placing
        /// collation third after field and type and appending privileges and comment. With full set
        /// to false it returns six: field, type, null, key, default, extra. All nine descriptors
        /// are constructed in both cases.
        /// </summary>
        public static LmZ[] J(bool full)
        {
            // The ten-argument form takes the order that i(Nv, int) fills from its named locals:
            // name, table, original table, label, original name, collation id, length, type,
            // flags, decimals. Every descriptor here uses table COLUMNS and collation id 83.
            LmZ field = new LmZ("FIELD", "COLUMNS", "COLUMNS", "Field", "COLUMN_NAME", 83, 192, 253, 1, 0);
            LmZ type = new LmZ("TYPE", "COLUMNS", "COLUMNS", "Type", "COLUMN_TYPE", 83, 589815, 252, 1, 0);
            LmZ nullColumn = new LmZ("NULL", "COLUMNS", "COLUMNS", "Null", "IS_NULLABLE", 83, 9, 253, 1, 0);
            LmZ key = new LmZ("KEY", "COLUMNS", "COLUMNS", "Key", "COLUMN_KEY", 83, 9, 253, 1, 0);
            // DEFAULT and COLLATION pass 0 in the flags position, where the other seven pass 1.
            LmZ defaultColumn = new LmZ("DEFAULT", "COLUMNS", "COLUMNS", "Default", "COLUMN_DEFAULT", 83, 589815, 252, 0, 0);
            LmZ extra = new LmZ("EXTRA", "COLUMNS", "COLUMNS", "Extra", "EXTRA", 83, 81, 253, 1, 0);
            LmZ collation = new LmZ("COLLATION", "COLUMNS", "COLUMNS", "Collation", "COLLATION_NAME", 83, 96, 253, 0, 0);
            LmZ privileges = new LmZ("PRIVILEGES", "COLUMNS", "COLUMNS", "Privileges", "PRIVILEGES", 83, 240, 253, 1, 0);
            LmZ comment = new LmZ("COMMENT", "COLUMNS", "COLUMNS", "Comment", "COLUMN_COMMENT", 83, 3072, 253, 1, 0);
            
            LmZ[] result;
            if (full)
            {
                result = new LmZ[9] { field, type, collation, nullColumn, key, defaultColumn, extra, privileges, comment };
            }
            else
            {
                result = new LmZ[6] { field, type, nullColumn, key, defaultColumn, extra };
            }
            return result;
        }

        /// <summary>
        /// Returns a new one-element array over SCHEMATA whose name, label and original name come
        /// from the caller, with the same numbers as field in J (83, 192, 253, 1, 0).
        /// </summary>
        public static LmZ[] O(string name, string displayName, string originalName)
        {
            LmZ[] result = new LmZ[1]
            {
                new LmZ(name, "SCHEMATA", "SCHEMATA", displayName, originalName, 83, 192, 253, 1, 0)
            };
            return result;
        }

        /// <summary>
        /// Builds a TABLE_NAMES descriptor from the caller's three strings. When withType is true,
        /// a fixed TABLE_TYPE descriptor is added as the second element; otherwise the array holds
        /// only the name column.
        /// </summary>
        public static LmZ[] i(bool withType, string name, string displayName, string originalName)
        {
            LmZ nameColumn = new LmZ(name, "TABLE_NAMES", "TABLE_NAMES", displayName, originalName, 83, 192, 253, 1, 0);
            LmZ[] result;
            if (withType)
            {
                result = new LmZ[2] { nameColumn, new LmZ("TABLE_TYPE", "TABLE_NAMES", "TABLE_NAMES", "TABLE_TYPE", "TABLE_TYPE", 83, 192, 253, 1, 0) };
            }
            else
            {
                result = new LmZ[1] { nameColumn };
            }
            return result;
        }

        /// <summary>
        /// Builds a one-element array for an arbitrary name: empty table and original-name strings,
        /// the name reused as the label, collation 83, length 28, type 253, flags 0 and decimals
        /// 31.
        /// </summary>
        public static LmZ[] i(string name)
        {
            LmZ[] result = new LmZ[1]{
                new LmZ(name, "", "", name, "", 83, 28, 253, 0, 31)
            };
            return result;
        }

        public static LmZ[] a(string variable)
        {
            LmZ[] result;
            if (dmr.u(variable, "SQL_MODE"))
            {
                result = new LmZ[1]
                {
                    new LmZ("SQL_MODE", "", "", "@@SQL_MODE", "", 33, 186, 253, 0, 31)
                };
            }
            else
            {
                result = i(variable);
            }
            return result;
        }

        /// <summary>
        /// Converts the CA list returned by source.rt() into descriptors, one per CA and in the
        /// same order, each stamped with the caller's collationId. A null list yields an empty
        /// array rather than null, so callers can loop over the result without a null check. Any
        /// exception in the body is caught and rethrown as an LC built from "Connection" and
        /// dHQ.R(ex). This includes an exception from rt() and the one raised when source is null.
        /// </summary>
        public static LmZ[] i(Nv source, int collationId)
        {
            try
            {
                CA[] columns = source.rt();
                if (columns == null)
                {
                    return new LmZ[0];
                }
                // An empty list gives count 0, so the loop never runs and a zero-length array is
                // returned.
                int count = columns.Length;
                LmZ[] result = new LmZ[count];
                for (int index = 0; index < count; index++)
                {
                    string columnName = columns[index].d();
                    // The int returned by SqlTypeConverter.GetFieldType for LT() becomes the type
                    // code passed to the descriptor.
                    int dataType = SqlTypeConverter.GetFieldType(columns[index].LT());
                    string tableName = columns[index].K();
                    // Length and decimals pass through unchanged; unlike d, this method applies no
                    // per-character scaling.
                    int length = columns[index].g();
                    int decimals = columns[index].Lf();
                    bool nullable = columns[index].LJ();
                    bool primaryKey = columns[index].Ld();
                    bool autoIncrement = columns[index].LO();
                    // Uniqueness is not read from the CA. It copies primaryKey, so every
                    // primary-key column also gets bit 4 and no other column does.
                    bool unique = primaryKey;
                    // Flag bits: 1 when not nullable, 2 for a primary key, 512 for auto-increment,
                    // 4 for unique. For example, a non-nullable auto-increment primary key gives
                    // 1|2|512|4 = 519, and a nullable non-key column gives 0.
                    int flags = 0;
                    if (!nullable)
                    {
                        flags |= 1;
                    }
                    if (primaryKey)
                    {
                        flags |= 2;
                    }
                    if (autoIncrement)
                    {
                        flags |= 512;
                    }
                    if (unique)
                    {
                        flags |= 4;
                    }
                    // The original table and original name are copies of the table and column
                    // names, and the label reuses the column name, so every descriptor has name,
                    // label and original name equal.
                    string originalTable = tableName;
                    string originalName = columnName;
                    result[index] = new LmZ(columnName, tableName, originalTable, columnName, originalName, collationId, length, dataType, flags, decimals);
                }
                return result;
            }
            catch (Exception ex)
            {
                // Every failure becomes one exception type; the original exception survives only
                // as whatever dHQ.R(ex) returns.
                throw new LC("Connection", dHQ.R(ex));
            }
        }

        /// <summary>
        /// Builds one descriptor from a duL row, looking up the keys TableName, ColumnName,
        /// ColumnSize, MySqlDataType, IsNullable and IsKey through row.FX and passing each value to
        /// an ib helper along with a second argument. Unlike i(Nv, int), it scales the size by
        /// bytesPerChar for some types, derives three flag bits from a single key test and fixes
        /// decimals at 5.
        /// </summary>
        public static LmZ d(duL row, int collationId, int bytesPerChar)
        {
            // The original table and original name reuse the looked-up table and column names.
            string tableName = ib.p(row.FX("TableName"), "");
            string originalTable = tableName;
            string columnName = ib.p(row.FX("ColumnName"), "");
            string originalName = columnName;
            int columnSize = ib.S(row.FX("ColumnSize"), 0);
            // The MySqlDataType value goes through SqlTypeConverter.GetFieldType, and the switch
            // below tests the result.
            int dataType = SqlTypeConverter.GetFieldType(ib.p(row.FX("MySqlDataType"), ""));
            // For type codes 15, 253 and 254 only, the size is multiplied by bytesPerChar; for
            // example, ColumnSize 64 with bytesPerChar 3 gives 192. Every other type keeps
            // ColumnSize as read. A bytesPerChar of 0 makes the size 0 for these three types.
            switch (dataType)
            {
                case 15:
                case 253:
                case 254:
                    columnSize *= bytesPerChar;
                    break;
            }
            int flags = 0;
            // Bit 1 is set when the IsNullable value passed through ib.J comes back false.
            if (!ib.J(row.FX("IsNullable"), false))
            {
                flags |= 1;
            }
            // A single IsKey test sets bits 2, 4 and 512 together, the same three bits that i(Nv,
            // int) sets separately for primary key, unique and auto-increment. A non-nullable key
            // column therefore gives 1|2|4|512 = 519.
            if (ib.J(row.FX("IsKey"), false))
            {
                flags |= 2;
                flags |= 4;
                flags |= 512;
            }
            // Decimals is always the constant 5, whatever the row holds.
            int decimals = 5;
            LmZ result = new LmZ(columnName, tableName, originalTable, columnName, originalName, collationId, columnSize, dataType, flags, decimals);
            return result;
        }

        /// <summary>
        /// Eleven TRIGGERS descriptors in the ten-argument form. As an instance field initializer,
        /// this builds a fresh array for each LGG instance rather than once, as the static arrays
        /// are built. CREATED alone uses 63 with type 12 and flags 0.
        /// </summary>
        private LmZ[] triggerColumns = new LmZ[11]
        {
            new LmZ("TRIGGER", "TRIGGERS", "TRIGGERS", "Trigger", "TRIGGER_NAME", 83, 192, 253, 1, 0),
            new LmZ("EVENT", "TRIGGERS", "TRIGGERS", "Event", "EVENT_MANIPULATION", 83, 18, 253, 1, 0),
            new LmZ("TABLE", "TRIGGERS", "TRIGGERS", "Table", "EVENT_OBJECT_TABLE", 83, 192, 253, 1, 0),
            new LmZ("STATEMENT", "TRIGGERS", "TRIGGERS", "Statement", "ACTION_STATEMENT", 83, 589815, 252, 1, 0),
            new LmZ("TIMING", "TRIGGERS", "TRIGGERS", "Timing", "ACTION_TIMING", 83, 18, 253, 1, 0),
            new LmZ("CREATED", "TRIGGERS", "TRIGGERS", "Created", "CREATED", 63, 19, 12, 0, 0),
            new LmZ("SQL_MODE", "TRIGGERS", "TRIGGERS", "sql_mode", "SQL_MODE", 83, 24576, 253, 1, 0),
            new LmZ("DEFINER", "TRIGGERS", "TRIGGERS", "Definer", "DEFINER", 83, 231, 253, 1, 0),
            new LmZ("CHARACTER_SET_CLIENT", "TRIGGERS", "TRIGGERS", "character_set_client", "CHARACTER_SET_CLIENT", 83, 96, 253, 1, 0),
            new LmZ("COLLATION_CONNECTION", "TRIGGERS", "TRIGGERS", "collation_connection", "COLLATION_CONNECTION", 83, 96, 253, 1, 0),
            new LmZ("DATABASE_COLLATION", "TRIGGERS", "TRIGGERS", "Database Collation", "DATABASE_COLLATION", 83, 96, 253, 1, 0)
        };

        /// <summary>
        /// Runs once, before the first access to any static member of LGG, so every static array is
        /// filled before a caller can read it. No array refers to another, so the assignments can
        /// be reordered without effect. The w entry reads SqlFunctionDetector.ConnectionIdFunction
        /// at this moment, so it keeps whatever value that had when LGG was first used.
        /// </summary>
        static LGG()
        {
            // The number in brackets must equal the count of initializers or the code does not
            // compile, so adding a descriptor to any array here also means raising that number. In
            // this array, the first four entries pass 1 as their fourth integer and all later ones
            // pass 0. CREATED and LAST_ALTERED are the only entries with type 7.
            b = new LmZ[29]
            {
                new LmZ("ROUTINES", "SPECIFIC_NAME", 33, 64, 15, 1, 0, true),
                new LmZ("ROUTINES", "ROUTINE_CATALOG", 33, 512, 15, 1, 0, true), 
                new LmZ("ROUTINES", "ROUTINE_SCHEMA", 33, 64, 15, 1, 0, true),
                new LmZ("ROUTINES", "ROUTINE_TYPE", 33, 64, 15, 1, 0, true),
                new LmZ("ROUTINES", "DATA_TYPE", 33, 64, 15, 0, 0, true),
                new LmZ("TABLES", "CHARACTER_MAXIMUM_LENGTH", 33, 21, 9, 0, 0, true),
                new LmZ("TABLES", "CHARACTER_OCTET_LENGTH", 33, 21, 9, 0, 0, true),
                new LmZ("TABLES", "NUMERIC_PRECISION", 33, 21, 8, 0, 0, true),
                new LmZ("TABLES", "NUMERIC_SCALE", 33, 21, 9, 0, 0, true),
                new LmZ("TABLES", "DATETIME_PRECISION", 33, 21, 8, 0, 0, true),
                new LmZ("TABLES", "CHARACTER_SET_NAME", 33, 64, 15, 0, 0, true),
                new LmZ("TABLES", "COLLATION_NAME", 33, 64, 15, 0, 0, true),
                new LmZ("TABLES", "DTD_IDENTIFIER", 33, 1024, 15, 0, 0, true),
                new LmZ("TABLES", "ROUTINE_BODY", 33, 8, 15, 0, 0, true),
                new LmZ("TABLES", "ROUTINE_DEFINITION", 33, 1024, 15, 0, 0, true),
                new LmZ("TABLES", "EXTERNAL_NAME", 33, 64, 15, 0, 0, true),
                new LmZ("TABLES", "EXTERNAL_LANGUAGE", 33, 64, 15, 0, 0, true),
                new LmZ("TABLES", "IS_DETERMINISTIC", 33, 3, 15, 0, 0, true),
                new LmZ("TABLES", "SQL_DATA_ACCESS", 33, 64, 15, 0, 0, true),
                new LmZ("TABLES", "SQL_PATH", 33, 64, 15, 0, 0, true),
                new LmZ("TABLES", "SECURITY_TYPE", 33, 7, 15, 0, 0, true),
                new LmZ("TABLES", "CREATED", 33, 7, 7, 0, 0, true),
                new LmZ("TABLES", "LAST_ALTERED", 33, 7, 7, 0, 0, true),
                new LmZ("TABLES", "SQL_MODE", 33, 8192, 15, 0, 0, true),
                new LmZ("TABLES", "ROUTINE_COMMENT", 33, 1024, 15, 0, 0, true),
                new LmZ("TABLES", "DEFINER", 33, 77, 15, 0, 0, true),
                new LmZ("TABLES", "CHARACTER_SET_CLIENT", 33, 32, 15, 0, 0, true),
                new LmZ("TABLES", "COLLATION_CONNECTION", 33, 32, 15, 0, 0, true),
                new LmZ("TABLES", "DATABASE_COLLATION", 33, 32, 15, 0, 0, true)
            };
            // All eleven entries share 33, 15, 1, 0 and true; only the two catalog entries use
            // length 512 instead of 64.
            L = new LmZ[11] { new LmZ("REFERENTIAL_CONSTRAINTS", "CONSTRAINT_CATALOG", 33, 512, 15, 1, 0, true), new LmZ("REFERENTIAL_CONSTRAINTS", "CONSTRAINT_SCHEMA", 33, 64, 15, 1, 0, true), new LmZ("REFERENTIAL_CONSTRAINTS", "CONSTRAINT_NAME", 33, 64, 15, 1, 0, true), new LmZ("REFERENTIAL_CONSTRAINTS", "UNIQUE_CONSTRAINT_CATALOG", 33, 512, 15, 1, 0, true), new LmZ("REFERENTIAL_CONSTRAINTS", "UNIQUE_CONSTRAINT_SCHEMA", 33, 64, 15, 1, 0, true), new LmZ("REFERENTIAL_CONSTRAINTS", "UNIQUE_CONSTRAINT_NAME", 33, 64, 15, 1, 0, true), new LmZ("REFERENTIAL_CONSTRAINTS", "MATCH_OPTION", 33, 64, 15, 1, 0, true), new LmZ("REFERENTIAL_CONSTRAINTS", "UPDATE_RULE", 33, 64, 15, 1, 0, true), new LmZ("REFERENTIAL_CONSTRAINTS", "DELETE_RULE", 33, 64, 15, 1, 0, true), new LmZ("REFERENTIAL_CONSTRAINTS", "TABLE_NAME", 33, 64, 15, 1, 0, true), new LmZ("REFERENTIAL_CONSTRAINTS", "REFERENCED_TABLE_NAME", 33, 64, 15, 1, 0, true) };
            // Length is 512 for CONSTRAINT_CATALOG, TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME and
            // COLUMN_NAME, 10 for the two position entries, and 64 for the rest.
            r = new LmZ[12]
            {
                new LmZ("KEY_COLUMN_USAGE", "CONSTRAINT_CATALOG", 33, 512, 15, 1, 0, true),
                new LmZ("KEY_COLUMN_USAGE", "CONSTRAINT_SCHEMA", 33, 64, 15, 1, 0, true),
                new LmZ("KEY_COLUMN_USAGE", "CONSTRAINT_NAME", 33, 64, 15, 1, 0, true),
                new LmZ("KEY_COLUMN_USAGE", "TABLE_CATALOG", 33, 512, 15, 1, 0, true),
                new LmZ("KEY_COLUMN_USAGE", "TABLE_SCHEMA", 33, 512, 15, 1, 0, true),
                new LmZ("KEY_COLUMN_USAGE", "TABLE_NAME", 33, 512, 15, 1, 0, true),
                new LmZ("KEY_COLUMN_USAGE", "COLUMN_NAME", 33, 512, 15, 1, 0, true),
                new LmZ("KEY_COLUMN_USAGE", "ORDINAL_POSITION", 33, 10, 3, 1, 0, true),
                new LmZ("KEY_COLUMN_USAGE", "POSITION_IN_UNIQUE_CONSTRAINT", 33, 10, 3, 1, 0, true),
                new LmZ("KEY_COLUMN_USAGE", "REFERENCED_TABLE_SCHEMA", 33, 64, 15, 1, 0, true),
                new LmZ("KEY_COLUMN_USAGE", "REFERENCED_TABLE_NAME", 33, 64, 15, 1, 0, true),
                new LmZ("KEY_COLUMN_USAGE", "REFERENCED_COLUMN_NAME", 33, 64, 15, 1, 0, true)
            };
            C = new LmZ[6] { new LmZ("TABLE_CONSTRAINTS", "CONSTRAINT_CATALOG", 33, 512, 15, 1, 0, true), new LmZ("TABLE_CONSTRAINTS", "CONSTRAINT_SCHEMA", 33, 64, 15, 1, 0, true), new LmZ("TABLE_CONSTRAINTS", "CONSTRAINT_NAME", 33, 64, 15, 1, 0, true), new LmZ("TABLE_CONSTRAINTS", "TABLE_SCHEMA", 33, 64, 15, 1, 0, true), new LmZ("TABLE_CONSTRAINTS", "TABLE_NAME", 33, 64, 15, 1, 0, true), new LmZ("TABLE_CONSTRAINTS", "CONSTRAINT_TYPE", 33, 64, 15, 1, 0, true) };
            // Each entry passing 63 has 32 as its fourth integer, except the three time entries,
            // which have 128; entries passing 33 have 1 or 0.
            h = new LmZ[21]
            {
                new LmZ("TABLES", "TABLE_CATALOG", 33, 1536, 253, 1, 0, true),
                new LmZ("TABLES", "TABLE_SCHEMA", 33, 192, 253, 1, 0, true),
                new LmZ("TABLES", "TABLE_NAME", 33, 192, 253, 1, 0, true),
                new LmZ("TABLES", "TABLE_TYPE", 33, 192, 253, 1, 0, true),
                new LmZ("TABLES", "ENGINE", 33, 192, 253, 0, 0, true),
                new LmZ("TABLES", "VERSION", 63, 21, 8, 32, 0, true),
                new LmZ("TABLES", "ROW_FORMAT", 33, 30, 253, 0, 0, true),
                new LmZ("TABLES", "TABLE_ROWS", 63, 21, 8, 32, 0, true),
                new LmZ("TABLES", "AVG_ROW_LENGTH", 63, 21, 8, 32, 0, true),
                new LmZ("TABLES", "DATA_LENGTH", 63, 21, 8, 32, 0, true),
                new LmZ("TABLES", "MAX_DATA_LENGTH", 63, 21, 8, 32, 0, true),
                new LmZ("TABLES", "INDEX_LENGTH", 63, 21, 8, 32, 0, true),
                new LmZ("TABLES", "DATA_FREE", 63, 21, 8, 32, 0, true),
                new LmZ("TABLES", "AUTO_INCREMENT", 63, 21, 8, 32, 0, true),
                new LmZ("TABLES", "CREATE_TIME", 63, 19, 12, 128, 0, true),
                new LmZ("TABLES", "UPDATE_TIME", 63, 19, 12, 128, 0, true),
                new LmZ("TABLES", "CHECK_TIME", 63, 19, 12, 128, 0, true),
                new LmZ("TABLES", "TABLE_COLLATION", 33, 96, 253, 0, 0, true),
                new LmZ("TABLES", "CHECKSUM", 63, 21, 8, 32, 0, true),
                new LmZ("TABLES", "CREATE_OPTIONS", 33, 765, 253, 0, 0, true),
                new LmZ("TABLES", "TABLE_COMMENT", 33, 6144, 253, 1, 0, true)
            };
            // VIEW_DEFINITION is the only entry with 17 as its fourth integer, together with
            // length 589815 and type 252.
            F = new LmZ[10]
            {
                new LmZ("VIEWS", "TABLE_CATALOG", 33, 1536, 253, 1, 0),
                new LmZ("VIEWS", "TABLE_SCHEMA", 33, 192, 253, 1, 0),
                new LmZ("VIEWS", "TABLE_NAME", 33, 192, 253, 1, 0),
                new LmZ("VIEWS", "VIEW_DEFINITION", 33, 589815, 252, 17, 0),
                new LmZ("VIEWS", "CHECK_OPTION", 33, 24, 253, 1, 0),
                new LmZ("VIEWS", "IS_UPDATABLE", 33, 9, 253, 1, 0),
                new LmZ("VIEWS", "DEFINER", 33, 231, 253, 1, 0),
                new LmZ("VIEWS", "SECURITY_TYPE", 33, 21, 253, 1, 0),
                new LmZ("VIEWS", "CHARACTER_SET_CLIENT", 33, 96, 253, 1, 0),
                new LmZ("VIEWS", "COLLATION_CONNECTION", 33, 96, 253, 1, 0)
            };
            // COLUMN_DEFAULT passes 16 as its fourth integer, the only value other than 1 or 0 in
            // this array.
            p = new LmZ[19]
            {
                new LmZ("COLUMNS", "TABLE_CATALOG", 33, 512, 253, 1, 0, true),
                new LmZ("COLUMNS", "TABLE_SCHEMA", 33, 64, 253, 1, 0, true),
                new LmZ("COLUMNS", "TABLE_NAME", 33, 64, 253, 1, 0, true),
                new LmZ("COLUMNS", "COLUMN_NAME", 33, 64, 253, 1, 0, true),
                new LmZ("COLUMNS", "ORDINAL_POSITION", 63, 21, 8, 1, 0, true),
                new LmZ("COLUMNS", "COLUMN_DEFAULT", 33, 589815, 252, 16, 0, true),
                new LmZ("COLUMNS", "IS_NULLABLE", 33, 3, 253, 1, 0, true),
                new LmZ("COLUMNS", "DATA_TYPE", 33, 64, 253, 1, 0, true),
                new LmZ("COLUMNS", "CHARACTER_MAXIMUM_LENGTH", 63, 21, 8, 0, 0, true),
                new LmZ("COLUMNS", "CHARACTER_OCTET_LENGTH", 63, 21, 8, 0, 0, true),
                new LmZ("COLUMNS", "NUMERIC_PRECISION", 63, 21, 8, 0, 0, true),
                new LmZ("COLUMNS", "NUMERIC_SCALE", 63, 21, 8, 0, 0, true),
                new LmZ("COLUMNS", "CHARACTER_SET_NAME", 33, 32, 253, 0, 0, true),
                new LmZ("COLUMNS", "COLLATION_NAME", 33, 32, 253, 0, 0, true),
                new LmZ("COLUMNS", "COLUMN_TYPE", 33, 21, 252, 1, 0, true),
                new LmZ("COLUMNS", "COLUMN_KEY", 33, 3, 253, 1, 0, true),
                new LmZ("COLUMNS", "EXTRA", 33, 27, 253, 1, 0, true),
                new LmZ("COLUMNS", "PRIVILEGES", 33, 80, 253, 1, 0, true),
                new LmZ("COLUMNS", "COLUMN_COMMENT", 33, 1024, 253, 1, 0, true)
            };
            // ACTION_CONDITION, ACTION_REFERENCE_OLD_TABLE, ACTION_REFERENCE_NEW_TABLE and CREATED
            // pass 0 as their fourth integer; all other entries pass 1.
            A = new LmZ[22]
            {
                new LmZ("TRIGGERS", "TRIGGER_CATALOG", 33, 512, 253, 1, 0, true),
                new LmZ("TRIGGERS", "TRIGGER_SCHEMA", 33, 64, 253, 1, 0, true),
                new LmZ("TRIGGERS", "TRIGGER_NAME", 33, 64, 253, 1, 0, true),
                new LmZ("TRIGGERS", "EVENT_MANIPULATION", 33, 6, 253, 1, 0, true),
                new LmZ("TRIGGERS", "EVENT_OBJECT_CATALOG", 33, 512, 253, 1, 0, true),
                new LmZ("TRIGGERS", "EVENT_OBJECT_SCHEMA", 33, 64, 253, 1, 0, true),
                new LmZ("TRIGGERS", "EVENT_OBJECT_TABLE", 33, 64, 253, 1, 0, true),
                new LmZ("TRIGGERS", "ACTION_ORDER", 63, 4, 8, 1, 0, true),
                new LmZ("TRIGGERS", "ACTION_CONDITION", 33, 589815, 252, 0, 0, true),
                new LmZ("TRIGGERS", "ACTION_STATEMENT", 33, 589815, 252, 1, 0, true),
                new LmZ("TRIGGERS", "ACTION_ORIENTATION", 33, 9, 253, 1, 0, true),
                new LmZ("TRIGGERS", "ACTION_TIMING", 33, 6, 253, 1, 0, true),
                new LmZ("TRIGGERS", "ACTION_REFERENCE_OLD_TABLE", 33, 64, 253, 0, 0, true),
                new LmZ("TRIGGERS", "ACTION_REFERENCE_NEW_TABLE", 33, 64, 253, 0, 0, true),
                new LmZ("TRIGGERS", "ACTION_REFERENCE_OLD_ROW", 33, 3, 253, 1, 0, true),
                new LmZ("TRIGGERS", "ACTION_REFERENCE_NEW_ROW", 33, 3, 253, 1, 0, true),
                new LmZ("TRIGGERS", "CREATED", 63, 19, 12, 0, 0, true),
                new LmZ("TRIGGERS", "SQL_MODE", 33, 8192, 253, 1, 0, true),
                new LmZ("TRIGGERS", "DEFINER", 33, 77, 253, 1, 0, true),
                new LmZ("TRIGGERS", "CHARACTER_SET_CLIENT", 33, 32, 253, 1, 0, true),
                new LmZ("TRIGGERS", "COLLATION_CONNECTION", 33, 32, 253, 1, 0, true),
                new LmZ("TRIGGERS", "DATABASE_COLLATION", 33, 32, 253, 1, 0, true)
            };
            // NON_UNIQUE, SEQ_IN_INDEX, CARDINALITY and SUB_PART are the four entries with 63 and
            // type 8; the rest pass 33 with type 253.
            D = new LmZ[16]
            {
                new LmZ("STATISTICS", "TABLE_CATALOG", 33, 1536, 253, 1, 0, true),
                new LmZ("STATISTICS", "TABLE_SCHEMA", 33, 192, 253, 1, 0, true),
                new LmZ("STATISTICS", "TABLE_NAME", 33, 192, 253, 1, 0, true),
                new LmZ("STATISTICS", "NON_UNIQUE", 63, 1, 8, 0, 0, true),
                new LmZ("STATISTICS", "INDEX_SCHEMA", 33, 192, 253, 0, 0, true),
                new LmZ("STATISTICS", "INDEX_NAME", 33, 192, 253, 0, 0, true),
                new LmZ("STATISTICS", "SEQ_IN_INDEX", 63, 2, 8, 0, 0, true),
                new LmZ("STATISTICS", "COLUMN_NAME", 33, 192, 253, 1, 0, true),
                new LmZ("STATISTICS", "COLLATION", 33, 3, 253, 0, 0, true),
                new LmZ("STATISTICS", "CARDINALITY", 63, 21, 8, 0, 0, true),
                new LmZ("STATISTICS", "SUB_PART", 63, 3, 8, 0, 0, true),
                new LmZ("STATISTICS", "PACKED", 33, 30, 253, 0, 0, true),
                new LmZ("STATISTICS", "NULLABLE", 33, 9, 253, 0, 0, true),
                new LmZ("STATISTICS", "INDEX_TYPE", 33, 48, 253, 0, 0, true),
                new LmZ("STATISTICS", "COMMENT", 33, 48, 253, 0, 0, true),
                new LmZ("STATISTICS", "INDEX_COMMENT", 33, 3072, 253, 0, 0, true)
            };
            // FILE_ID, FILE_TYPE, TABLE_CATALOG, ENGINE, EXTENT_SIZE and STATUS are the six
            // entries with 1 in the flags position; the other thirty-two have 0.
            fileColumns = new LmZ[38]
            {
                new LmZ("FILE_ID", "FILES", "FILES", "FILE_ID", "FILE_ID", 63, 4, 8, 1, 0),
                new LmZ("FILE_NAME", "FILES", "FILES", "FILE_NAME", "FILE_NAME", 83, 192, 253, 0, 0),
                new LmZ("FILE_TYPE", "FILES", "FILES", "FILE_TYPE", "FILE_TYPE", 83, 60, 253, 1, 0),
                new LmZ("TABLESPACE_NAME", "FILES", "FILES", "TABLESPACE_NAME", "TABLESPACE_NAME", 83, 192, 253, 0, 0),
                new LmZ("TABLE_CATALOG", "FILES", "FILES", "TABLE_CATALOG", "TABLE_CATALOG", 83, 192, 253, 1, 0),
                new LmZ("TABLE_SCHEMA", "FILES", "FILES", "TABLE_SCHEMA", "TABLE_SCHEMA", 83, 192, 253, 0, 0),
                new LmZ("TABLE_NAME", "FILES", "FILES", "TABLE_NAME", "TABLE_NAME", 83, 192, 253, 0, 0),
                new LmZ("LOGFILE_GROUP_NAME", "FILES", "FILES", "LOGFILE_GROUP_NAME", "LOGFILE_GROUP_NAME", 83, 192, 253, 0, 0),
                new LmZ("LOGFILE_GROUP_NUMBER", "FILES", "FILES", "LOGFILE_GROUP_NUMBER", "LOGFILE_GROUP_NUMBER", 63, 4, 8, 0, 0),
                new LmZ("ENGINE", "FILES", "FILES", "ENGINE", "ENGINE", 83, 192, 253, 1, 0),
                new LmZ("FULLTEXT_KEYS", "FILES", "FILES", "FULLTEXT_KEYS", "FULLTEXT_KEYS", 83, 192, 253, 0, 0),
                new LmZ("DELETED_ROWS", "FILES", "FILES", "DELETED_ROWS", "DELETED_ROWS", 63, 4, 8, 0, 0),
                new LmZ("UPDATE_COUNT", "FILES", "FILES", "UPDATE_COUNT", "UPDATE_COUNT", 63, 4, 8, 0, 0),
                new LmZ("FREE_EXTENTS", "FILES", "FILES", "FREE_EXTENTS", "FREE_EXTENTS", 63, 4, 8, 0, 0),
                new LmZ("TOTAL_EXTENTS", "FILES", "FILES", "TOTAL_EXTENTS", "TOTAL_EXTENTS", 63, 4, 8, 0, 0),
                new LmZ("EXTENT_SIZE", "FILES", "FILES", "EXTENT_SIZE", "EXTENT_SIZE", 63, 4, 8, 1, 0),
                new LmZ("INITIAL_SIZE", "FILES", "FILES", "INITIAL_SIZE", "INITIAL_SIZE", 63, 21, 8, 0, 0),
                new LmZ("MAXIMUM_SIZE", "FILES", "FILES", "MAXIMUM_SIZE", "MAXIMUM_SIZE", 63, 21, 8, 0, 0),
                new LmZ("AUTOEXTEND_SIZE", "FILES", "FILES", "AUTOEXTEND_SIZE", "AUTOEXTEND_SIZE", 63, 21, 8, 0, 0),
                new LmZ("CREATION_TIME", "FILES", "FILES", "CREATION_TIME", "CREATION_TIME", 63, 19, 12, 0, 0),
                new LmZ("LAST_UPDATE_TIME", "FILES", "FILES", "LAST_UPDATE_TIME", "LAST_UPDATE_TIME", 63, 19, 12, 0, 0),
                new LmZ("LAST_ACCESS_TIME", "FILES", "FILES", "LAST_ACCESS_TIME", "LAST_ACCESS_TIME", 63, 19, 12, 0, 0),
                new LmZ("RECOVER_TIME", "FILES", "FILES", "RECOVER_TIME", "RECOVER_TIME", 63, 4, 8, 0, 0),
                new LmZ("TRANSACTION_COUNTER", "FILES", "FILES", "TRANSACTION_COUNTER", "TRANSACTION_COUNTER", 63, 4, 8, 0, 0),
                new LmZ("VERSION", "FILES", "FILES", "VERSION", "VERSION", 63, 21, 8, 0, 0),
                new LmZ("ROW_FORMAT", "FILES", "FILES", "ROW_FORMAT", "ROW_FORMAT", 83, 30, 253, 0, 0),
                new LmZ("TABLE_ROWS", "FILES", "FILES", "TABLE_ROWS", "TABLE_ROWS", 63, 21, 8, 0, 0),
                new LmZ("AVG_ROW_LENGTH", "FILES", "FILES", "AVG_ROW_LENGTH", "AVG_ROW_LENGTH", 63, 21, 8, 0, 0),
                new LmZ("DATA_LENGTH", "FILES", "FILES", "DATA_LENGTH", "DATA_LENGTH", 63, 21, 8, 0, 0),
                new LmZ("MAX_DATA_LENGTH", "FILES", "FILES", "MAX_DATA_LENGTH", "MAX_DATA_LENGTH", 63, 21, 8, 0, 0),
                new LmZ("INDEX_LENGTH", "FILES", "FILES", "INDEX_LENGTH", "INDEX_LENGTH", 63, 21, 8, 0, 0),
                new LmZ("DATA_FREE", "FILES", "FILES", "DATA_FREE", "DATA_FREE", 63, 21, 8, 0, 0),
                new LmZ("CREATE_TIME", "FILES", "FILES", "CREATE_TIME", "CREATE_TIME", 63, 19, 12, 0, 0),
                new LmZ("UPDATE_TIME", "FILES", "FILES", "UPDATE_TIME", "UPDATE_TIME", 63, 19, 12, 0, 0),
                new LmZ("CHECK_TIME", "FILES", "FILES", "CHECK_TIME", "CHECK_TIME", 63, 19, 12, 0, 0),
                new LmZ("CHECKSUM", "FILES", "FILES", "CHECKSUM", "CHECKSUM", 63, 21, 8, 0, 0),
                new LmZ("STATUS", "FILES", "FILES", "STATUS", "STATUS", 83, 60, 253, 1, 0),
                new LmZ("EXTRA", "FILES", "FILES", "EXTRA", "EXTRA", 83, 765, 253, 0, 0)
            };
            k = new LmZ[5]
            {
                new LmZ("SCHEMATA", "CATALOG_NAME", 33, 1536, 253, 1, 0, true),
                new LmZ("SCHEMATA", "SCHEMA_NAME", 33, 192, 253, 1, 0, true),
                new LmZ("SCHEMATA", "DEFAULT_CHARACTER_SET_NAME", 33, 96, 253, 1, 0, true),
                new LmZ("SCHEMATA", "DEFAULT_COLLATION_NAME", 33, 96, 253, 1, 0, true),
                new LmZ("SCHEMATA", "SQL_PATH", 33, 1536, 253, 0, 0, true)
            };
            // MAXLEN is the one entry with 63, length 3 and type 8.
            g = new LmZ[4]
            {
                new LmZ("CHARSET", "CHARACTER_SETS", "CHARACTER_SETS", "Charset", "CHARACTER_SET_NAME", 83, 96, 253, 1, 0),
                new LmZ("DESCRIPTION", "CHARACTER_SETS", "CHARACTER_SETS", "Description", "DESCRIPTION", 83, 180, 253, 1, 0),
                new LmZ("DEFAULT_COLLATION", "CHARACTER_SETS", "CHARACTER_SETS", "Default collation", "DEFAULT_COLLATE_NAME", 83, 96, 253, 1, 0),
                new LmZ("MAXLEN", "CHARACTER_SETS", "CHARACTER_SETS", "Maxlen", "MAXLEN", 63, 3, 8, 1, 0)
            };
            cyd = new LmZ[6]
            {
                new LmZ("COLLATION", "COLLATIONS", "COLLATIONS", "Collation", "COLLATION_NAME", 83, 96, 253, 1, 0),
                new LmZ("CHARSET", "COLLATIONS", "COLLATIONS", "Charset", "CHARACTER_SET_NAME", 83, 96, 253, 1, 0),
                new LmZ("ID", "COLLATIONS", "COLLATIONS", "Id", "ID", 63, 11, 8, 1, 0),
                new LmZ("DEFAULT", "COLLATIONS", "COLLATIONS", "Default", "IS_DEFAULT", 83, 9, 253, 1, 0),
                new LmZ("COMPILED", "COLLATIONS", "COLLATIONS", "Compiled", "IS_COMPILED", 83, 9, 253, 1, 0),
                new LmZ("SORTLEN", "COLLATIONS", "COLLATIONS", "Sortlen", "SORTLEN", 63, 3, 8, 1, 0)
            };
            // In this class, 31 in the decimals position appears only on descriptors with empty
            // table strings: both of these, the string overload of i, the SQL_MODE branch of a,
            // and LEVEL and MESSAGE in n.
            s = new LmZ[2]
            {
                new LmZ("TABLE", "", "", "Table", "", 33, 192, 253, 1, 31),
                new LmZ("CREATE_TABLE", "", "", "Create Table", "", 33, 3072, 253, 1, 31)
            };
            // SEQ_IN_INDEX pairs 33 with type 8, while the other type-8 entries in this array pass
            // 63.
            Y = new LmZ[13]
            {
                new LmZ("TABLE", "STATISTICS", "STATISTICS", "Table", "TABLE_NAME", 33, 192, 253, 1, 0),
                new LmZ("NON_UNIQUE", "STATISTICS", "STATISTICS", "Non_unique", "NON_UNIQUE", 63, 1, 8, 1, 0),
                new LmZ("KEY_NAME", "STATISTICS", "STATISTICS", "Key_name", "INDEX_NAME", 33, 192, 253, 1, 0),
                new LmZ("SEQ_IN_INDEX", "STATISTICS", "STATISTICS", "Seq_in_index", "SEQ_IN_INDEX", 33, 2, 8, 1, 0),
                new LmZ("COLUMN_NAME", "STATISTICS", "STATISTICS", "Column_name", "COLUMN_NAME", 33, 192, 253, 1, 0),
                new LmZ("COLLATION", "STATISTICS", "STATISTICS", "Collation", "COLLATION", 33, 3, 253, 0, 0),
                new LmZ("CARDINALITY", "STATISTICS", "STATISTICS", "Cardinality", "CARDINALITY", 63, 21, 8, 0, 0),
                new LmZ("SUB_PART", "STATISTICS", "STATISTICS", "Sub_part", "SUB_PART", 63, 3, 8, 0, 0),
                new LmZ("PACKED", "STATISTICS", "STATISTICS", "Packed", "PACKED", 33, 30, 253, 0, 0),
                new LmZ("NULL", "STATISTICS", "STATISTICS", "Null", "NULLABLE", 33, 9, 253, 1, 0),
                new LmZ("INDEX_TYPE", "STATISTICS", "STATISTICS", "Index_type", "INDEX_TYPE", 33, 48, 253, 1, 0),
                new LmZ("COMMENT", "STATISTICS", "STATISTICS", "Comment", "COMMENT", 33, 48, 253, 0, 0),
                new LmZ("INDEX_COMMENT", "STATISTICS", "STATISTICS", "Index_comment", "INDEX_COMMENT", 33, 3072, 253, 1, 0)
            };
            // MODIFIED and CREATED are the two entries with 63 and type 12; COMMENT uses length
            // 589815 with type 252.
            v = new LmZ[11]
            {
                new LmZ("DB", "ROUTINES", "ROUTINES", "Db", "ROUTINE_SCHEMA", 83, 192, 253, 1, 0),
                new LmZ("NAME", "ROUTINES", "ROUTINES", "Name", "ROUTINE_NAME", 83, 192, 253, 1, 0),
                new LmZ("TYPE", "ROUTINES", "ROUTINES", "Type", "ROUTINE_TYPE", 83, 27, 253, 1, 0),
                new LmZ("DEFINER", "ROUTINES", "ROUTINES", "Definer", "DEFINER", 83, 231, 253, 1, 0),
                new LmZ("MODIFIED", "ROUTINES", "ROUTINES", "Modified", "LAST_ALTERED", 63, 19, 12, 1, 0),
                new LmZ("CREATED", "ROUTINES", "ROUTINES", "Created", "CREATED", 63, 19, 12, 1, 0),
                new LmZ("SECURITY_TYPE", "ROUTINES", "ROUTINES", "Security_type", "SECURITY_TYPE", 83, 21, 253, 1, 0),
                new LmZ("COMMENT", "ROUTINES", "ROUTINES", "Comment", "ROUTINE_COMMENT", 83, 589815, 252, 1, 0),
                new LmZ("CHARACTER_SET_CLIENT", "ROUTINES", "ROUTINES", "character_set_client", "CHARACTER_SET_CLIENT", 83, 96, 253, 1, 0),
                new LmZ("COLLATION_CONNECTION", "ROUTINES", "ROUTINES", "collation_connection", "COLLATION_CONNECTION", 83, 96, 253, 1, 0),
                new LmZ("DATABASE_COLLATION", "ROUTINES", "ROUTINES", "Database Collation", "DATABASE_COLLATION", 83, 96, 253, 1, 0)
            };
            x = new LmZ[11]
            {
                new LmZ("DB", "ROUTINES", "ROUTINES", "Db", "ROUTINE_SCHEMA", 83, 192, 253, 1, 0),
                new LmZ("NAME", "ROUTINES", "ROUTINES", "Name", "ROUTINE_NAME", 83, 192, 253, 1, 0),
                new LmZ("TYPE", "ROUTINES", "ROUTINES", "Type", "ROUTINE_TYPE", 83, 27, 253, 1, 0),
                new LmZ("DEFINER", "ROUTINES", "ROUTINES", "Definer", "DEFINER", 83, 231, 253, 1, 0),
                new LmZ("MODIFIED", "ROUTINES", "ROUTINES", "Modified", "LAST_ALTERED", 63, 19, 12, 1, 0),
                new LmZ("CREATED", "ROUTINES", "ROUTINES", "Created", "CREATED", 63, 19, 12, 1, 0),
                new LmZ("SECURITY_TYPE", "ROUTINES", "ROUTINES", "Security_type", "SECURITY_TYPE", 83, 21, 253, 1, 0),
                new LmZ("COMMENT", "ROUTINES", "ROUTINES", "Comment", "ROUTINE_COMMENT", 83, 589815, 252, 1, 0),
                new LmZ("CHARACTER_SET_CLIENT", "ROUTINES", "ROUTINES", "character_set_client", "CHARACTER_SET_CLIENT", 83, 96, 253, 1, 0),
                new LmZ("COLLATION_CONNECTION", "ROUTINES", "ROUTINES", "collation_connection", "COLLATION_CONNECTION", 83, 96, 253, 1, 0),
                new LmZ("DATABASE_COLLATION", "ROUTINES", "ROUTINES", "Database Collation", "DATABASE_COLLATION", 83, 96, 253, 1, 0)
            };
            // The type-8 and type-12 entries pass 63, and the text entries pass 83.
            e = new LmZ[18]
            {
                new LmZ("NAME", "TABLES", "TABLES", "Name", "TABLE_NAME", 83, 192, 253, 1, 0),
                new LmZ("ENGINE", "TABLES", "TABLES", "Engine", "ENGINE", 83, 192, 253, 0, 0),
                new LmZ("VERSION", "TABLES", "TABLES", "Version", "VERSION", 63, 21, 8, 0, 0),
                new LmZ("ROW_FORMAT", "TABLES", "TABLES", "Row_format", "ROW_FORMAT", 83, 30, 253, 0, 0),
                new LmZ("ROWS", "TABLES", "TABLES", "Rows", "TABLE_ROWS", 63, 21, 8, 0, 0),
                new LmZ("AVG_ROW_LENGTH", "TABLES", "TABLES", "Avg_row_length", "AVG_ROW_LENGTH", 63, 21, 8, 0, 0),
                new LmZ("DATA_LENGTH", "TABLES", "TABLES", "Data_length", "DATA_LENGTH", 63, 21, 8, 0, 0),
                new LmZ("MAX_DATA_LENGTH", "TABLES", "TABLES", "Max_data_length", "MAX_DATA_LENGTH", 63, 21, 8, 0, 0),
                new LmZ("INDEX_LENGTH", "TABLES", "TABLES", "Index_length", "INDEX_LENGTH", 63, 21, 8, 0, 0),
                new LmZ("DATA_FREE", "TABLES", "TABLES", "Data_free", "DATA_FREE", 63, 21, 8, 0, 0),
                new LmZ("AUTO_INCREMENT", "TABLES", "TABLES", "Auto_increment", "AUTO_INCREMENT", 63, 21, 8, 0, 0),
                new LmZ("CREATE_TIME", "TABLES", "TABLES", "Create_time", "CREATE_TIME", 63, 19, 12, 0, 0),
                new LmZ("UPDATE_TIME", "TABLES", "TABLES", "Update_time", "UPDATE_TIME", 63, 19, 12, 0, 0),
                new LmZ("CHECK_TIME", "TABLES", "TABLES", "Check_time", "CHECK_TIME", 63, 19, 12, 0, 0),
                new LmZ("COLLATION", "TABLES", "TABLES", "Collation", "TABLE_COLLATION", 83, 96, 253, 0, 0),
                new LmZ("CHECKSUM", "TABLES", "TABLES", "Checksum", "CHECKSUM", 63, 21, 8, 0, 0),
                new LmZ("CREATE_OPTIONS", "TABLES", "TABLES", "Create_options", "CREATE_OPTIONS", 83, 765, 253, 0, 0),
                new LmZ("COMMENT", "TABLES", "TABLES", "Comment", "TABLE_COMMENT", 83, 6144, 253, 1, 0)
            };
            M = new LmZ[2]
            {
                new LmZ("VARIABLE_NAME", "VARIABLES", "VARIABLES", "Variable_name", "VARIABLE_NAME", 83, 192, 253, 1, 0),
                new LmZ("VALUE", "VARIABLES", "VARIABLES", "Value", "VARIABLE_VALUE", 83, 3072, 253, 0, 0)
            };
            // CODE passes 161 in the flags position and 0 in decimals, while LEVEL and MESSAGE
            // pass 1 and 31.
            n = new LmZ[3]
            {
                new LmZ("LEVEL", "", "", "Level", "", 33, 21, 253, 1, 31),
                new LmZ("CODE", "", "", "Code", "", 63, 4, 3, 161, 0),
                new LmZ("MESSAGE", "", "", "Message", "", 33, 1536, 253, 1, 31)
            };
            o = new LmZ[2]
            {
                new LmZ("VARIABLE_NAME", "SESSION", "SESSION", "Variable_name", "VARIABLE_NAME", 83, 192, 253, 1, 0),
                new LmZ("VALUE", "SESSION", "SESSION", "Value", "VARIABLE_VALUE", 83, 3072, 253, 0, 0)
            };
            // This single column takes both its name and its label from SqlFunctionDetector.ConnectionIdFunction.
            w = new LmZ[1]
            {
                new LmZ(SqlFunctionDetector.ConnectionIdFunction, "", "", SqlFunctionDetector.ConnectionIdFunction, "", 63, 21, 8, 0, 0)
            };
            // The name, table and original-name strings are all empty; only the label help is set,
            // with 63, length 10 and type 253.
            Q = new LmZ[1]
            {
                new LmZ("", "", "", "help", "", 63, 10, 253, 0, 0)
            };
        }
    }
}
