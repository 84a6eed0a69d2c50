using System;

using syleto;

namespace MySQL.Data.Client
{
    internal sealed class DatabaseInfo
    {
        public LmQ Name;
        public LvL Connection;

        public DatabaseInfo()
        {
        }
    }

    /// <summary>
    /// Holds the registered databases in the order they were added.
    /// </summary>
    internal sealed class InfoSchemaDatabases
    {
        public readonly diu<DatabaseInfo> aDatabases = new diu<DatabaseInfo>();

        /// <summary>
        /// Returns the first database whose name matches under ib.dd, or null when none matches.
        /// </summary>
        public DatabaseInfo FindDatabase(String p)
        {
            using (dmv<DatabaseInfo> iDatabases = aDatabases.x())
            {
                while (iDatabases.MoveNext())
                {
                    DatabaseInfo aDatabase = iDatabases.Current;
                    if (ib.dd(p, aDatabase.Name.a))
                        return aDatabase;
                }
            }
            return null;
        }
    }

    internal abstract class NestedSelect
    {
        protected readonly LmZ[] aExpectedColumns;
        protected readonly InfoSchemaDatabases aDatabases;
        protected readonly QE aSelect;
        public abstract Nv Execute();

        protected NestedSelect(QE aSelect, InfoSchemaDatabases aDatabases, LmZ[] aExpectedColumns)
        {
            this.aSelect = aSelect;
            this.aDatabases = aDatabases;
            this.aExpectedColumns = aExpectedColumns;
        }

        /// <summary>
        /// Retypes the select's columns to the expected layout. The subclasses that need it call
        /// this from their constructors.
        /// </summary>
        protected void SetColumns(Gv aNested)
        {
            Target aTarget = new Target(aExpectedColumns);
            aNested.Ae(aTarget);
        }
    }

    internal sealed class SelectReferentialConstraint : NestedSelect
    {
        public SelectReferentialConstraint(QE aSelect, InfoSchemaDatabases aDatabases)
            : base(aSelect, aDatabases, LGG.L)
        {
        }

        public override Nv Execute()
        {
            Nv aContent = new uZ(new diu<duL>(), aSelect, (NZ)null, (fv)null);
            return aContent;
        }
    }

    internal sealed class SelectRoutine : NestedSelect
    {
        public SelectRoutine(QE aSelect, InfoSchemaDatabases aDatabases)
            : base(aSelect, aDatabases, LGG.b)
        {
        }

        public override Nv Execute()
        {
            Nv aContent = new uZ(new diu<duL>(), aSelect, (NZ)null, (fv)null);
            return aContent;
        }
    }

    /// <summary>
    /// Lists only the primary key of each base table as KEY_COLUMN_USAGE. Foreign keys are never
    /// reported.
    /// </summary>
    internal sealed class SelectKeyColumn : NestedSelect
    {
        private readonly String aDatabaseName;
        private readonly String aTableName;

        public SelectKeyColumn(QE aSelect, InfoSchemaDatabases aDatabases, String aDatabaseName, String aTableName)
            : base(aSelect, aDatabases, LGG.r)
        {
            this.aDatabaseName = aDatabaseName;
            this.aTableName = aTableName;
            SetColumns(aSelect);
        }

        public override Nv Execute()
        {
            diu<duL> oRows = new diu<duL>();

            bool bDatabase = true;

            if (ib.TO(aDatabaseName))
                bDatabase = false;

            // Specific catalog specified?
            InfoSchemaDatabases oCatalogs = new InfoSchemaDatabases();
            if (bDatabase)
            {
                DatabaseInfo oMatch = this.aDatabases.FindDatabase(aDatabaseName);
                if (oMatch != null)
                    oCatalogs.aDatabases.Add(oMatch);
            }
            else
                oCatalogs = this.aDatabases;

            bool bTable = true;

            if (ib.TO(aTableName))
                bTable = false;

            using (dmv<DatabaseInfo> iCatalogs = oCatalogs.aDatabases.x())
            {
                while (iCatalogs.MoveNext())
                {
                    DatabaseInfo oCatalog = iCatalogs.Current;
                    Cp[] oBaseTables = oCatalog.Connection.Ir(null, null);
                    foreach (Cp oTable in oBaseTables)
                    {
                        // The declarations are fetched before the table filter is checked, so they
                        // are fetched even for tables that get skipped.
                        CA[] oDeclarations = oCatalog.Connection.qG(null, null, oTable.d());
                        if (bTable && !ib.dk(aTableName, oTable.d()))
                            continue;

                        // One row for each primary-key column, so a composite key yields a row per column.
                        foreach (CA oPrimary in oDeclarations)
                        {
                            if (oPrimary.Ld())
                            {
                                duL aRow = mk.S();
                                aRow.Ar("CONSTRAINT_CATALOG", "def"); // Primary keys always in the "def" catalog
                                aRow.Ar("CONSTRAINT_SCHEMA", oCatalog.Name.a);
                                aRow.Ar("CONSTRAINT_NAME", "PRIMARY");
                                aRow.Ar("TABLE_CATALOG", "def"); // Primary keys always in the "def" catalog
                                aRow.Ar("TABLE_SCHEMA", oCatalog.Name.a);
                                aRow.Ar("TABLE_NAME", oTable.d());
                                aRow.Ar("COLUMN_NAME", oPrimary.E());
                                aRow.Ar("ORDINAL_POSITION", oPrimary.f().ToString());
                                aRow.Ar("POSITION_IN_UNIQUE_CONSTRAINT", (String)null);
                                aRow.Ar("REFERENCED_TABLE_SCHEMA", (String)null);
                                aRow.Ar("REFERENCED_TABLE_NAME", (String)null);
                                aRow.Ar("REFERENCED_COLUMN_NAME", (String)null);
                                oRows.Add(aRow);
                            }
                        }
                    }
                }
            }

            Nv oContent = new uZ(oRows, aSelect, (NZ)null, (fv)null);

            return oContent;
        }
    }

    /// <summary>
    /// Reports a PRIMARY KEY constraint for each base table that has at least one primary-key
    /// column. No other kinds of constraint appear.
    /// </summary>
    internal sealed class SelectConstraint : NestedSelect
    {
        private readonly String aDatabaseName;
        private readonly String aTableName;

        public SelectConstraint(QE aSelect, InfoSchemaDatabases aDatabases, String aDatabaseName, String aTableName)
            : base(aSelect, aDatabases, LGG.C)
        {
            this.aDatabaseName = aDatabaseName;
            this.aTableName = aTableName;
            SetColumns(aSelect);
        }

        public override Nv Execute()
        {
            diu<duL> oRows = new diu<duL>();

            bool bDatabase = true;

            if (ib.TO(aDatabaseName))
                bDatabase = false;

            // Specific catalog specified?
            InfoSchemaDatabases oCatalogs = new InfoSchemaDatabases();
            if (bDatabase)
            {
                DatabaseInfo oMatch = this.aDatabases.FindDatabase(aDatabaseName);
                if (oMatch != null)
                    oCatalogs.aDatabases.Add(oMatch);
            }
            else
                oCatalogs = this.aDatabases;

            bool bTable = true;

            if (ib.TO(aTableName))
                bTable = false;

            using (dmv<DatabaseInfo> iCatalogs = oCatalogs.aDatabases.x())
            {
                while (iCatalogs.MoveNext())
                {
                    DatabaseInfo oCatalog = iCatalogs.Current;
                    Cp[] oBaseTables = oCatalog.Connection.Ir(null, null);
                    foreach (Cp oTable in oBaseTables)
                    {
                        CA[] oDeclarations = oCatalog.Connection.qG(null, null, oTable.d());
                        if (bTable && !ib.dk(aTableName, oTable.d()))
                            continue;

                        bool bHasPrimary = false;
                        foreach (CA oDeclaration in oDeclarations)
                        {
                            if (oDeclaration.Ld())
                            {
                                bHasPrimary = true;
                                break;
                            }
                        }
                        if (bHasPrimary)
                        {
                            duL aRow = mk.S();
                            aRow.Ar("CONSTRAINT_SCHEMA", oCatalog.Name.a);
                            aRow.Ar("CONSTRAINT_NAME", "PRIMARY");
                            aRow.Ar("CONSTRAINT_TYPE", "PRIMARY KEY");
                            aRow.Ar("TABLE_SCHEMA", oCatalog.Name.a);
                            aRow.Ar("TABLE_NAME", oTable.d());
                            oRows.Add(aRow);
                        }
                    }
                }
            }

            Nv aContent = new uZ(oRows, aSelect, (NZ)null, (fv)null);

            return aContent;
        }
    }
}
