/*
 * Builds a fixed, process-wide table of XML script texts, keyed first by service name and then by
 * an upper-case ".RSD" file name, and hands out iGG instances bound to one service's set. The
 * static constructor runs once and writes every entry. Each script declares the read-only columns
 * of one SQL Server catalog or INFORMATION_SCHEMA view, sets the schema and table names, and
 * defines a GET script that pushes the op coreDaemonSysOperation. Callers first get an instance
 * from J, or from O for "SQLBroker", and then query it through W, Q and m. Service keys and
 * resource keys are upper-cased both when stored and when looked up, so callers need not match
 * letter case.
 */
using System;
using System.Configuration.Install;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;

namespace syleto
{
    /// <summary>
    /// Instances come only from J. The static serviceResources map is shared by all of them, while
    /// each instance reads only the map placed in its own resources field.
    /// </summary>
    internal class iGG
    {
        /// <summary>
        /// Only the static constructor writes to this map. Both levels of key are stored
        /// upper-case, which lets J and W upper-case their input and still match.
        /// </summary>
        private static dNk<string, dNk<string, string>> serviceResources = new dNk<string, dNk<string, string>>(); //<service,<resourceName,content>>    
        /// <summary>
        /// A new, empty map for each instance. J replaces it only when the requested service key
        /// exists, so an instance for an unknown service keeps this empty one.
        /// </summary>
        private dNk<string, string> resources = new dNk<string, string>();
        /// <summary>
        /// Private, so the only way to get an instance is J (or O through J), which is also where
        /// resources gets set.
        /// </summary>
        private iGG()
        {

        }
        /// <summary>
        /// Runs once, before the first use of iGG, and is the only code that fills
        /// serviceResources. If it throws, every later use of iGG fails with
        /// TypeInitializationException.
        /// </summary>
        static iGG()
        {
            // This first instance is the one passed under the service key on the next line.
            dNk<string, string> TDS = new dNk<string, string>();
            // "SQLBroker".ToUpper() gives "SQLBROKER". J upper-cases its argument the same way, so
            // J("SQLBroker") or J("sqlbroker") both look up this key.
            serviceResources.d("SQLBroker".ToUpper(), TDS);

            {
                // A single builder variable is reused for each multi-line script. Every block
                // assigns it a new StringBuilder before appending, so no text carries over from
                // one script to the next.
                System.Text.StringBuilder sb = null;

                TDS = new dNk<string, string>();
                {
                    // The Append calls add no line breaks, so the finished text is one long line,
                    // the same shape as the scripts passed below as single literals.
                    sb = new System.Text.StringBuilder();
                        // The outer rsb:script element wraps everything. The rsb:info element
                        // inside it lists one attr per column of the view.
                        sb.Append("<rsb:script>");
                        sb.Append("  <rsb:info title=\"columns\" description=\"Returns a row for each column of an object that has columns, such as views or tables.\">");
                        // Each attr gives a column name, an xs:type and readonly="True". The tabs
                        // between attributes inside these literals become part of the stored text.
                        sb.Append("    <attr name=\"object_id\" xs:type=\"int\"	readonly=\"True\"	description=\"ID of the object to which this column belongs.\"/>");
                        sb.Append("    <attr name=\"name\" xs:type=\"string\"	readonly=\"True\"	description=\"Name of the column. Is unique within the object.\"/>");
                        sb.Append("    <attr name=\"column_id\" xs:type=\"int\"	readonly=\"True\"	description=\"ID of the column. Is unique within the object.\"/>");
                        sb.Append("    <attr name=\"system_type_id\" xs:type=\"tinyint\"	readonly=\"True\"	description=\"ID of the system type of the column.\"/>");
                        sb.Append("    <attr name=\"user_type_id\" xs:type=\"int\"	readonly=\"True\"	description=\"ID of the type of the column as defined by the user.\"/>");
                        sb.Append("    <attr name=\"max_length\" xs:type=\"smallint\" readonly=\"True\"	description=\"Maximum length (in bytes) of the column.\"/>");
                        sb.Append("    <attr name=\"precision\" xs:type=\"tinyint\" readonly=\"True\"	description=\"Precision of the column if numeric-based; otherwise, 0.\"/>");
                        sb.Append("    <attr name=\"scale\" xs:type=\"tinyint\" readonly=\"True\"	description=\"Scale of column if numeric-based; otherwise, 0.\"/>");
                        sb.Append("    <attr name=\"collation_name\" xs:type=\"string\" readonly=\"True\"	description=\"Name of the collation of the column if character-based; otherwise, NULL.\"/>");
                        sb.Append("    <attr name=\"is_nullable\" xs:type=\"boolean\" readonly=\"True\"	description=\"Column is nullable.\"/>");
                        sb.Append("    <attr name=\"is_ansi_padded\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_rowguidcol\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_identity\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_computed\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_filestream\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_replicated\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_non_sql_subscribed\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_merge_published\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_dts_replicated\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_xml_document\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"xml_collection_id\" xs:type=\"int\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"default_object_id\" xs:type=\"int\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"rule_object_id\" xs:type=\"int\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_sparse\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_column_set\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"generated_always_type\" xs:type=\"tinyint\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"generated_always_type_desc\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"encryption_type\" xs:type=\"int\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"encryption_type_desc\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"encryption_algorithm_name\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"column_encryption_key_id\" xs:type=\"int\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"column_encryption_key_database_name\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_hidden\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_masked\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        // is_key appears only in the COLUMNS script. The COMPUTED_COLUMNS script
                        // repeats the other attributes but not this one.
                        sb.Append("    <attr name=\"is_key\" xs:type=\"boolean\" readonly=\"True\"	description=\"use internally\"/>");
                        sb.Append("  </rsb:info>");
                        // The two rsb:set elements name the schema and the table the script refers
                        // to, here sys and columns.
                        sb.Append("    <rsb:set attr=\"schema\" value=\"sys\"/>");
                        sb.Append("  <rsb:set attr=\"table\" value=\"columns\"/>");
                        // A nested script with method GET whose only step pushes the op
                        // coreDaemonSysOperation. The same ending is used in every script in this
                        // constructor.
                        sb.Append("  <rsb:script method=\"GET\">");
                        sb.Append("  <rsb:push op=\"coreDaemonSysOperation\"/>");
                        // The first closing tag ends the nested GET script and the second ends the
                        // outer rsb:script. Dropping either would leave the XML unbalanced.
                        sb.Append("</rsb:script>");
                        sb.Append("</rsb:script>");
                        sb.Append("");
                    // Stored under the upper-case key "COLUMNS.RSD". W("columns.rsd") upper-cases
                    // its argument to this same key.
                    TDS.d("COLUMNS.RSD", sb.ToString());
                    }
                    {
                    // A new builder again, so the COMPUTED_COLUMNS text does not start with the
                    // COLUMNS text built above.
                    sb = new System.Text.StringBuilder();
                        sb.Append("<rsb:script>");
                        sb.Append("  <rsb:info title=\"computed_columns\" description=\"Returns a row for each column of an object that has columns, such as views or tables.\">");
                        sb.Append("    <attr name=\"object_id\" xs:type=\"int\"	readonly=\"True\"	description=\"ID of the object to which this column belongs.\"/>");
                        sb.Append("    <attr name=\"name\" xs:type=\"string\"	readonly=\"True\"	description=\"Name of the column. Is unique within the object.\"/>");
                        sb.Append("    <attr name=\"column_id\" xs:type=\"int\"	readonly=\"True\"	description=\"ID of the column. Is unique within the object.\"/>");
                        sb.Append("    <attr name=\"system_type_id\" xs:type=\"tinyint\"	readonly=\"True\"	description=\"ID of the system type of the column.\"/>");
                        sb.Append("    <attr name=\"user_type_id\" xs:type=\"int\"	readonly=\"True\"	description=\"ID of the type of the column as defined by the user.\"/>");
                        sb.Append("    <attr name=\"max_length\" xs:type=\"smallint\" readonly=\"True\"	description=\"Maximum length (in bytes) of the column.\"/>");
                        sb.Append("    <attr name=\"precision\" xs:type=\"tinyint\" readonly=\"True\"	description=\"Precision of the column if numeric-based; otherwise, 0.\"/>");
                        sb.Append("    <attr name=\"scale\" xs:type=\"tinyint\" readonly=\"True\"	description=\"Scale of column if numeric-based; otherwise, 0.\"/>");
                        sb.Append("    <attr name=\"collation_name\" xs:type=\"string\" readonly=\"True\"	description=\"Name of the collation of the column if character-based; otherwise, NULL.\"/>");
                        sb.Append("    <attr name=\"is_nullable\" xs:type=\"boolean\" readonly=\"True\"	description=\"Column is nullable.\"/>");
                        sb.Append("    <attr name=\"is_ansi_padded\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_rowguidcol\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_identity\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_computed\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_filestream\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_replicated\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_non_sql_subscribed\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_merge_published\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_dts_replicated\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_xml_document\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"xml_collection_id\" xs:type=\"int\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"default_object_id\" xs:type=\"int\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"rule_object_id\" xs:type=\"int\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_sparse\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_column_set\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"generated_always_type\" xs:type=\"tinyint\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"generated_always_type_desc\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"encryption_type\" xs:type=\"int\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"encryption_type_desc\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"encryption_algorithm_name\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"column_encryption_key_id\" xs:type=\"int\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"column_encryption_key_database_name\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_hidden\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_masked\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        // These three attributes, definition, uses_database_collation and
                        // is_persisted, are what this script adds after the attribute list it
                        // shares with COLUMNS.
                        sb.Append("    <attr name=\"definition\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"uses_database_collation\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("    <attr name=\"is_persisted\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>");
                        sb.Append("  </rsb:info>");
                        sb.Append("    <rsb:set attr=\"schema\" value=\"sys\"/>");
                        // The table name here is computed_columns, which differs from the title
                        // only in letter case.
                        sb.Append("  <rsb:set attr=\"table\" value=\"computed_columns\"/>");
                        sb.Append("  <rsb:script method=\"GET\">");
                        sb.Append("  <rsb:push op=\"coreDaemonSysOperation\"/>");
                        sb.Append("</rsb:script>");
                        sb.Append("</rsb:script>");
                        sb.Append("");
                    // Second resource key passed for the TDS set. Every key in this constructor
                    // ends in ".RSD" and is written in upper case.
                    TDS.d("COMPUTED_COLUMNS.RSD", sb.ToString());
                }
                    // The shorter scripts are passed as one literal each. They have the same
                    // structure as the built ones: an info block, schema and table sets, then the
                    // GET script.
                    TDS.d("DATABASES.RSD", "<rsb:script>  <rsb:info title=\"databases\" description=\"Contains one row per database in the instance of SQL Server.\">    <attr name=\"name\" xs:type=\"string\"	readonly=\"True\"	description=\"Name of database, unique within an instance of SQL Server or within a Azure SQL Database server.\"/>    <attr name=\"is_distributor\" xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>    <attr name=\"state\" xs:type=\"tinyint\"	readonly=\"True\"	description=\"\"/>     </rsb:info>    <rsb:set attr=\"schema\" value=\"sys\"/>  <rsb:set attr=\"table\" value=\"databases\"/>  <rsb:script method=\"GET\">  <rsb:push op=\"coreDaemonSysOperation\"/></rsb:script></rsb:script>");
                    // Lists the default_constraints columns, with schema sys and table
                    // default_constraints.
                    TDS.d("DEFAULT_CONSTRAINTS.RSD", "<rsb:script>  <rsb:info title=\"default_constraints\" description=\"Contains one row per database in the instance of SQL Server.\">    <attr name=\"name\" xs:type=\"string\"	readonly=\"True\"	description=\"Object name.\"/>    <attr name=\"object_id\" xs:type=\"int\"	readonly=\"True\"	description=\"Object identification number. Is unique within a database.\"/>    <attr name=\"principal_id\"	xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"schema_id\"	xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"parent_object_id\"	xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"type\"	xs:type=\"string\"	readonly=\"True\"	description=\"\"/>    <attr name=\"type_desc\"	xs:type=\"string\"	readonly=\"True\"	description=\"\"/>    <attr name=\"create_date\"	xs:type=\"datetime\"	readonly=\"True\"	description=\"\"/>    <attr name=\"modify_date\"	xs:type=\"datetime\"	readonly=\"True\"	description=\"\"/>    <attr name=\"is_ms_shipped\"	xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>    <attr name=\"is_published\"	xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>    <attr name=\"is_schema_published\"	xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>    <attr name=\"parent_column_id\" xs:type=\"int\"	readonly=\"True\"	description=\"Name of database, unique within an instance of SQL Server or within a Azure SQL Database server.\"/>    <attr name=\"Definition\" xs:type=\"string\"	readonly=\"True\"	description=\"\"/>    <attr name=\"is_system_named\" xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>     </rsb:info>    <rsb:set attr=\"schema\" value=\"sys\"/>  <rsb:set attr=\"table\" value=\"default_constraints\"/>  <rsb:script method=\"GET\">  <rsb:push op=\"coreDaemonSysOperation\"/></rsb:script></rsb:script>");
                    // Lists the extended_properties columns class, class_desc, major_id, minor_id,
                    // name and value, with schema sys.
                    TDS.d("EXTENDED_PROPERTIES.RSD", "<rsb:script>  <rsb:info title=\"extended_properties\" description=\"Returns a row for each extended property in the current database.\">    <attr name=\"class\"	xs:type=\"tinyint\"	readonly=\"True\"	description=\"Identifies the class of item on which the property exists.\"/>    <attr name=\"class_desc\" xs:type=\"string\"	readonly=\"True\"	description=\"\"/>    <attr name=\"major_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>       <attr name=\"minor_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>       <attr name=\"name\" xs:type=\"string\"	readonly=\"True\"	description=\"\"/>    <attr name=\"value\" xs:type=\"string\"	readonly=\"True\"	description=\"\"/>  </rsb:info>    <rsb:set attr=\"schema\" value=\"sys\"/>  <rsb:set attr=\"table\" value=\"extended_properties\"/>  <rsb:script method=\"GET\">  <rsb:push op=\"coreDaemonSysOperation\"/></rsb:script></rsb:script>");
            {
                // A new builder for the FOREIGN_KEYS script.
                sb = new System.Text.StringBuilder();
                    sb.Append("<rsb:script>");
                    // The description attribute is empty here and in several scripts below. Only
                    // the title and the attr list identify the view.
                    sb.Append("  <rsb:info title=\"foreign_keys\" description=\"\">");
                    sb.Append("    <attr name=\"name\" xs:type=\"string\"	readonly=\"True\"	description=\"Object name.\"/>");
                    sb.Append("    <attr name=\"object_id\" xs:type=\"int\"	readonly=\"True\"	description=\"Object identification number. Is unique within a database.\"/>");
                    sb.Append("    <attr name=\"principal_id\"	xs:type=\"int\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"schema_id\"	xs:type=\"int\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"parent_object_id\"	xs:type=\"int\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"type\"	xs:type=\"string\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"type_desc\"	xs:type=\"string\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"create_date\"	xs:type=\"datetime\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"modify_date\"	xs:type=\"datetime\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"is_ms_shipped\"	xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"is_published\"	xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"is_schema_published\"	xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"referenced_object_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("       <attr name=\"key_index_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"is_disabled\" xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"is_not_for_replication\" xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("        <attr name=\"is_not_trusted\" xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"delete_referential_action\" xs:type=\"string\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"update_referential_action\" xs:type=\"tinyint\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"update_referential_action_desc\" xs:type=\"string\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"is_system_named\" xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("  </rsb:info>");
                    // Schema sys and table foreign_keys. In the line after these, the GET script
                    // opens without leading spaces, which changes only whitespace in the stored
                    // text.
                    sb.Append("    <rsb:set attr=\"schema\" value=\"sys\"/>");
                    sb.Append("  <rsb:set attr=\"table\" value=\"foreign_keys\"/>");
                    sb.Append("<rsb:script method=\"GET\">");
                    sb.Append("  <rsb:push op=\"coreDaemonSysOperation\"/>");
                    sb.Append("</rsb:script>");
                    sb.Append("</rsb:script>");
                    sb.Append("");
                // Stored under "FOREIGN_KEYS.RSD". This is a different key from
                // "FOREIGN_KEY_COLUMNS.RSD" on the next statement.
                TDS.d("FOREIGN_KEYS.RSD", sb.ToString());

            }
                // Lists the constraint, parent and referenced object and column ids for
                // foreign_key_columns, with schema sys.
                TDS.d("FOREIGN_KEY_COLUMNS.RSD", "<rsb:script>  <rsb:info title=\"foreign_key_columns\" description=\"\">    <attr name=\"constraint_object_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>       <attr name=\"constraint_column_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"parent_object_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"parent_column_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>        <attr name=\"referenced_object_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"referenced_column_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>  </rsb:info>    <rsb:set attr=\"schema\" value=\"sys\"/>  <rsb:set attr=\"table\" value=\"foreign_key_columns\"/><rsb:script method=\"GET\">  <rsb:push op=\"coreDaemonSysOperation\"/></rsb:script></rsb:script>");
                    // Lists the sys.indexes columns, from object_id and index_id through
                    // filter_definition and auto_created.
                    TDS.d("INDEXES.RSD", "<rsb:script>  <rsb:info title=\"indexes\" description=\"\">    <attr name=\"object_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"name\" xs:type=\"string\"	readonly=\"True\"	description=\"\"/>    <attr name=\"index_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"type\" xs:type=\"tinyint\"	readonly=\"True\"	description=\"\"/>    <attr name=\"type_desc\" xs:type=\"string\"	readonly=\"True\"	description=\"\"/>    <attr name=\"is_unique\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>    <attr name=\"data_space_id\" xs:type=\"int\" readonly=\"True\"	description=\"\"/>    <attr name=\"ignore_dup_key\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>    <attr name=\"is_primary_key\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>    <attr name=\"is_unique_constraint\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>    <attr name=\"fill_factor\" xs:type=\"tinyint\" readonly=\"True\"	description=\"\"/>    <attr name=\"is_padded\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>    <attr name=\"is_disabled\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>    <attr name=\"is_hypothetical\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>    <attr name=\"allow_row_locks\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>    <attr name=\"allow_page_locks\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>    <attr name=\"has_filter\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>    <attr name=\"filter_definition\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>    <attr name=\"auto_created\" xs:type=\"boolean\" readonly=\"True\"	description=\"\"/>  </rsb:info>    <rsb:set attr=\"schema\" value=\"sys\"/>  <rsb:set attr=\"table\" value=\"indexes\"/>  <rsb:script method=\"GET\">  <rsb:push op=\"coreDaemonSysOperation\"/></rsb:script></rsb:script>");
                    // Lists the sys.index_columns columns, including key_ordinal,
                    // partition_ordinal and the descending and included flags.
                    TDS.d("INDEX_COLUMNS.RSD", "<rsb:script>  <rsb:info title=\"index_columns\" description=\"\">    <attr name=\"object_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>       <attr name=\"index_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"index_column_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"column_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>        <attr name=\"key_ordinal\" xs:type=\"tinyint\"	readonly=\"True\"	description=\"\"/>    <attr name=\"partition_ordinal\" xs:type=\"tinyint\"	readonly=\"True\"	description=\"\"/>    <attr name=\"is_descending_key\" xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>    <attr name=\"is_included_column\" xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>  </rsb:info>    <rsb:set attr=\"schema\" value=\"sys\"/>  <rsb:set attr=\"table\" value=\"index_columns\"/><rsb:script method=\"GET\">  <rsb:push op=\"coreDaemonSysOperation\"/></rsb:script></rsb:script>");
                    // Lists the shared object columns, from name through is_schema_published, for
                    // sys.objects.
                    TDS.d("OBJECTS.RSD", "<rsb:script>  <rsb:info title=\"objects\" description=\"Contains a row for each user-defined, schema-scoped object that is created within a database, including natively compiled scalar user-defined function.\">    <attr name=\"name\" xs:type=\"string\"	readonly=\"True\"	description=\"Object name.\"/>    <attr name=\"object_id\" xs:type=\"int\"	readonly=\"True\"	description=\"Object identification number. Is unique within a database.\"/>    <attr name=\"principal_id\"	xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"schema_id\"	xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"parent_object_id\"	xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"type\"	xs:type=\"string\"	readonly=\"True\"	description=\"\"/>    <attr name=\"type_desc\"	xs:type=\"string\"	readonly=\"True\"	description=\"\"/>    <attr name=\"create_date\"	xs:type=\"datetime\"	readonly=\"True\"	description=\"\"/>    <attr name=\"modify_date\"	xs:type=\"datetime\"	readonly=\"True\"	description=\"\"/>    <attr name=\"is_ms_shipped\"	xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>    <attr name=\"is_published\"	xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>    <attr name=\"is_schema_published\"	xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>  </rsb:info>    <rsb:set attr=\"schema\" value=\"sys\"/>  <rsb:set attr=\"table\" value=\"objects\"/>  <rsb:script method=\"GET\">  <rsb:push op=\"coreDaemonSysOperation\"/></rsb:script></rsb:script>");
            {
                // A new builder for the ROUTINES script, which is the longest attr list in this
                // constructor.
                sb = new System.Text.StringBuilder();
                    sb.Append("<rsb:script>");
                    // Upper-case title and column names, matching the INFORMATION_SCHEMA view this
                    // script sets below.
                    sb.Append("  <rsb:info title=\"ROUTINES\" description=\"\">");
                    sb.Append("    <attr name=\"SPECIFIC_CATALOG\" xs:type=\"string\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"SPECIFIC_SCHEMA\" xs:type=\"string\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"SPECIFIC_NAME\" xs:type=\"string\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"ROUTINE_CATALOG\" xs:type=\"string\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"ROUTINE_SCHEMA\" xs:type=\"string\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"ROUTINE_NAME\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"ROUTINE_TYPE\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"MODULE_CATALOG\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("        <attr name=\"MODULE_SCHEMA\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"MODULE_NAME\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"UDT_CATALOG\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"UDT_SCHEMA\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"UDT_NAME\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"DATA_TYPE\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"CHARACTER_MAXIMUM_LENGTH\" xs:type=\"int\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"CHARACTER_OCTET_LENGTH\" xs:type=\"int\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"COLLATION_CATALOG\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"COLLATION_SCHEMA\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"COLLATION_NAME\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"CHARACTER_SET_CATALOG\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"CHARACTER_SET_SCHEMA\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"CHARACTER_SET_NAME\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"NUMERIC_PRECISION\" xs:type=\"smallint\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"NUMERIC_PRECISION_RADIX\" xs:type=\"smallint\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"NUMERIC_SCALE\" xs:type=\"smallint\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"DATETIME_PRECISION\" xs:type=\"smallint\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"INTERVAL_TYPE\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"INTERVAL_PRECISION\" xs:type=\"smallint\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"TYPE_UDT_CATALOG\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"TYPE_UDT_SCHEMA\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"TYPE_UDT_NAME\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"SCOPE_CATALOG\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"SCOPE_SCHEMA\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"SCOPE_NAME\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"MAXIMUM_CARDINALITY\" xs:type=\"bigint\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"DTD_IDENTIFIER\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"ROUTINE_BODY\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"ROUTINE_DEFINITION\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"EXTERNAL_NAME\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"EXTERNAL_LANGUAGE\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"PARAMETER_STYLE\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"IS_DETERMINISTIC\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"SQL_DATA_ACCESS\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"IS_NULL_CALL\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"SQL_PATH\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"SCHEMA_LEVEL_ROUTINE\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"MAX_DYNAMIC_RESULT_SETS\" xs:type=\"smallint\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"IS_USER_DEFINED_CAST\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"IS_IMPLICITLY_INVOCABLE\" xs:type=\"string\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"CREATED\" xs:type=\"datetime\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"LAST_ALTERED\" xs:type=\"datetime\" readonly=\"True\"	description=\"\"/>");
                    sb.Append("  </rsb:info>");
                    // One of two scripts that set schema INFORMATION_SCHEMA instead of sys. The
                    // other is TABLES.
                    sb.Append("    <rsb:set attr=\"schema\" value=\"INFORMATION_SCHEMA\"/>");
                    sb.Append("  <rsb:set attr=\"table\" value=\"ROUTINES\"/>");
                    sb.Append("  <rsb:script method=\"GET\">");
                    sb.Append("  <rsb:push op=\"coreDaemonSysOperation\"/>");
                    sb.Append("</rsb:script>");
                    sb.Append("</rsb:script>");
                    sb.Append("");
                // Stored under "ROUTINES.RSD". Because the key is upper-case, W("Routines.rsd")
                // finds it.
                TDS.d("ROUTINES.RSD", sb.ToString());

            }
                // Lists name, schema_id and principal_id for sys.schemas.
                TDS.d("SCHEMAS.RSD", "<rsb:script>  <rsb:info title=\"schemas\" description=\"Contains a row for each database schema.\">    <attr name=\"name\"	xs:type=\"string\"	readonly=\"True\"	description=\"Name of database, unique within an instance of SQL Server or within a Azure SQL Database server.\"/>    <attr name=\"schema_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>    <attr name=\"principal_id\" xs:type=\"int\"	readonly=\"True\"	description=\"\"/>     </rsb:info>    <rsb:set attr=\"schema\" value=\"sys\"/>  <rsb:set attr=\"table\" value=\"schemas\"/>  <rsb:script method=\"GET\">  <rsb:push op=\"coreDaemonSysOperation\"/></rsb:script></rsb:script>");
                // Unlike the others, each attr here also carries key="false". The script sets
                // schema INFORMATION_SCHEMA and table TABLES.
                TDS.d("TABLES.RSD", "<rsb:script>  <rsb:info title=\"TABLES\" description=\"\">    <attr name=\"TABLE_CATALOG\"	key=\"false\"	xs:type=\"string\"	readonly=\"True\"	description=\"Table qualifier.\"/>    <attr name=\"TABLE_SCHEMA\"	key=\"false\"	xs:type=\"string\"	readonly=\"True\"	description=\"Name of schema that contains the table.\"/>    <attr name=\"TABLE_NAME\"	key=\"false\"	xs:type=\"string\"	readonly=\"True\"	description=\"Table name.\"/>    <attr name=\"TABLE_TYPE\"	key=\"false\"	xs:type=\"string\"	readonly=\"True\"	description=\"Type of table. Can be VIEW or BASE TABLE.\"/>  </rsb:info>    <rsb:set attr=\"schema\" value=\"INFORMATION_SCHEMA\"/>  <rsb:set attr=\"table\" value=\"TABLES\"/>  <rsb:script method=\"GET\">  <rsb:push op=\"coreDaemonSysOperation\"/></rsb:script></rsb:script>");
                {
                // A new builder for the TYPES script, which is the last of the fourteen resource
                // keys passed for this set.
                sb = new System.Text.StringBuilder();
                    sb.Append("<rsb:script>");
                    // Unlike most of the attr lists above, the types columns carry filled-in
                    // descriptions for the first ten attributes.
                    sb.Append("  <rsb:info title=\"types\" description=\"Contains a row for each system and user-defined type.\">");
                    sb.Append("    <attr name=\"name\"	xs:type=\"string\"	readonly=\"True\"	description=\"Name of the type. Is unique within the schema.\"/>");
                    sb.Append("    <attr name=\"system_type_id\" xs:type=\"tinyint\"	readonly=\"True\"	description=\"ID of the internal system-type of the type.\"/>");
                    sb.Append("    <attr name=\"user_type_id\" xs:type=\"int\"	readonly=\"True\"	description=\"ID of the type. Is unique within the database. For system data types, user_type_id = system_type_id.\"/>");
                    sb.Append("    <attr name=\"schema_id\"	xs:type=\"int\"	readonly=\"True\"	description=\"ID of the schema to which the type belongs.\"/>");
                    sb.Append("    <attr name=\"principal_id\"	xs:type=\"int\"	readonly=\"True\"	description=\"ID of the individual owner if different from schema owner.\"/>");
                    sb.Append("    <attr name=\"max_length\"	xs:type=\"smallint\"	readonly=\"True\"	description=\"Maximum length (in bytes) of the type.\"/>");
                    sb.Append("    <attr name=\"precision\"	xs:type=\"tinyint\"	readonly=\"True\"	description=\"Max precision of the type if it is numeric-based; otherwise, 0.\"/>");
                    sb.Append("    <attr name=\"scale\"	xs:type=\"tinyint\"	readonly=\"True\"	description=\"Max scale of the type if it is numeric-based; otherwise, 0.\"/>");
                    sb.Append("    <attr name=\"collation_name\"	xs:type=\"string\"	readonly=\"True\"	description=\"Name of the collation of the type if it is character-based; other wise, NULL.\"/>");
                    sb.Append("    <attr name=\"is_nullable\"	xs:type=\"boolean\"	readonly=\"True\"	description=\"Type is nullable.\"/>");
                    sb.Append("    <attr name=\"is_user_defined\"	xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"is_assembly_type\"	xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"default_object_id\"	xs:type=\"int\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"rule_object_id\"	xs:type=\"int\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("    <attr name=\"is_table_type\"	xs:type=\"boolean\"	readonly=\"True\"	description=\"\"/>");
                    sb.Append("  </rsb:info>");
                    // Schema sys and table types, followed by the same GET script that pushes
                    // coreDaemonSysOperation.
                    sb.Append("    <rsb:set attr=\"schema\" value=\"sys\"/>");
                    sb.Append("  <rsb:set attr=\"table\" value=\"types\"/>");
                    sb.Append("  <rsb:script method=\"GET\">");
                    sb.Append("  <rsb:push op=\"coreDaemonSysOperation\"/>");
                    sb.Append("</rsb:script>");
                    sb.Append("</rsb:script>");
                    sb.Append("");
                // The last resource key added before the whole set is registered on the next
                // statement.
                TDS.d("TYPES.RSD", sb.ToString());

                    
                }
                // Registered under "TDS", already upper-case, so J("tds") or J("TDS") both reach
                // this set of fourteen resource keys.
                serviceResources.d("TDS", TDS);//resource content             

            }
            
        }
        /// <summary>
        /// Returns the script text for a resource name, or null. It returns null for a null or
        /// empty name, and also when the name is absent from this instance's map.
        /// </summary>
        public string W(string resourceName)
        {
            string content = null;

            // Returns before ToUpper is called, so a null name gives null instead of a
            // NullReferenceException.
            if (string.IsNullOrEmpty(resourceName))
            {
                return content;
            }

            // The stored keys are upper-case, so for example "types.rsd" becomes "TYPES.RSD" and
            // matches.
            var key = resourceName.ToUpper();

            // Checking ContainsKey first means a missing name leaves content as null instead of
            // reading from the map.
            if (this.resources.ContainsKey(key))
            {
                content = this.resources.W(key);

            }

            // content is null unless the key was found, so callers must check for null or use Q
            // first.
            return content;
        }

        /// <summary>
        /// True exactly when W returns non-null. For example, Q("") is false, Q("objects.rsd") on
        /// the TDS instance is true, and Q("x.rsd") is false.
        /// </summary>
        public bool Q(string resourceName)
        {
            // Since every stored text comes from a literal or StringBuilder.ToString, W is
            // non-null here only when the key is present.
            return !(this.W(resourceName) == null);
        }

        /// <summary>
        /// Collects the resource names of this instance into a new array, in the order the loop
        /// below yields them.
        /// </summary>
        public string[] m()
        {
            // The loop relies on the object from C() and its members Uo and UU, all called on this
            // instance's map.
            var enumerator = this.resources.C();
            // The array length comes from u(), and i advances once per pass. If the loop yields
            // more items than that length, names[i++] throws IndexOutOfRangeException. If it
            // yields fewer, the tail slots stay null.
            var names = new string[this.resources.u()]; int i = 0;
            while (enumerator.Uo())
            {
                // The cast throws InvalidCastException if an item is not a string.
                names[i++] = (string)enumerator.UU();
            }


            // A new array on each call, so changing it does not alter the stored names.
            return names;
        }


        /// <summary>
        /// A shortcut for the "SQLBroker" service. It is the same as calling J("SQLBroker").
        /// </summary>
        public static iGG O()
        {
            return iGG.J("SQLBroker");
        }


        /// <summary>
        /// Creates a new iGG on every call and binds it to the named service's map when that
        /// service key exists. A null service throws NullReferenceException at ToUpper.
        /// </summary>
        public static iGG J(string service)
        {
            // Matches the upper-case service keys stored by the static constructor. For example,
            // "tds" becomes "TDS".
            var serviceKey = service.ToUpper();
            // A new instance each time, whose resources starts as the empty map from the field
            // initializer.
            var result = new iGG();

            // An unknown service is not an error. The instance keeps its empty map, so W returns
            // null and Q returns false for every name.
            if (serviceResources.ContainsKey(serviceKey))
            {
                // Replaces the empty per-instance map with the one registered for this service.
                result.resources = serviceResources.W(serviceKey);
            }

            // Never null. A failed service lookup shows up only as empty results from W, Q and m.
            return result;
        }



    }

}
