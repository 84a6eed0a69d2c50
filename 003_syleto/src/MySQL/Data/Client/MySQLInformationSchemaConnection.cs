using System;

using syleto;

namespace MySQL.Data.Client
{
	/// <summary>
	/// Read-only catalog that answers INFORMATION_SCHEMA queries by gathering metadata from every
	/// connection registered through Set and presenting them as one server's schemas.
	/// </summary>
	internal sealed class MySQLInformationSchemaConnection : LvL
	{
		private iC m_aConnection;
		private InnerConnection m_aInnerConnection;

        public MySQLInformationSchemaConnection()
            : base("mysql", "database=INFORMATION_SCHEMA")
		{
			// The inner connection is kept separately so Set can register databases on it after it
			// has been wrapped.
			m_aInnerConnection = new InnerConnection();
			m_aConnection = new dyi(m_aInnerConnection);
			// Each wrapper takes the previous one, so the order of wrapping matters; qr and X
			// below go through the outermost wrapper.
			m_aConnection = new XE(m_aConnection);
			m_aConnection.qD(new ConnectionFactory());
		}

		/// <summary>
		/// Registers one database under its name; adding the same name twice leaves two entries,
		/// and name lookups return the first one.
		/// </summary>
		public void Set(LmQ aDatabaseName, LvL aConnection)
		{
			m_aInnerConnection.Add(aDatabaseName, aConnection);
		}

		#region Connection implementation

		public override void Mo()
		{
		}
		public override void MG()
		{
			m_aConnection.qr();
		}
		public override void MD()
		{
		}
        /// <summary>
        /// The metadata members below always return empty arrays; real metadata comes only from the
        /// catalog queries in qs.
        /// </summary>
        public override String[] Ms()
		{
            String[] aDatabaseNames = new String[0];
			return aDatabaseNames;
		}
		public override CC[] sM(String aDatabaseName)
		{
            CC[] aTables = new CC[0];
            return aTables;
		}
		public override Cp[] Ir(String aDatabaseName, String aTableName)
		{
			Cp[] aTables = new Cp[0];
			return aTables;
		}
		public override Cp[] IL(String aDatabaseName, String aTableName)
		{
			Cp[] aViews = new Cp[0];
			return aViews;
		}
        public override CA[] qG(String aDatabaseName, String aTableName, String aColumnName)
		{
			CA[] aColumns = new CA[0];
			return aColumns;
		}
        public override Cr[] qD(String a_sDatabaseName, String a_sTableName, String a_sConstraintType)
		{
			Cr[] oConstraints = new Cr[0];
			return oConstraints;
		}
		public override CJ[] IA(String aDatabaseName, String aTableName)
		{
			CJ[] oIndexes = new CJ[0];
			return oIndexes;
		}
		#endregion

		/// <summary>
		/// PreQuery must run before the query is sent to the wrapped connection. The row limit is
		/// passed on unchanged.
		/// </summary>
		public override Nv qs(Qy aCatalogName, CQ aQuery, int aMaxRows)
		{
			PreQuery(aCatalogName, aQuery, aMaxRows);
			Nv aDataSet = m_aConnection.X(new CT(aCatalogName, 1), aQuery, aMaxRows);
			return aDataSet;
		}

        public override int II(Qy aCatalogName, CQ aQuery)
        {
			int nCount = 0;
			return nCount;
        }

        public override Nv IY(Qy aCatalogName, CQ aQuery)
		{
			Nv aDataSet = null;
			return aDataSet;
		}

		public override Qy Ic(Qy aCatalogName, CQ aQuery)
		{
			Qy aCatalog = aCatalogName;
			return aCatalog;
		}

		public override Xb MM()
		{
            Xb aParser = null;
            return aParser;
        }

		/// <summary>
		/// Any exception raised while applying the statement to the query is swallowed, so that
		/// statement has no effect on failure.
		/// </summary>
		private void PreQuery(Qy aCatalogName, CQ aQuery, int aMaxRows)
		{
            if (aCatalogName.d() != null)
                ST.O(aCatalogName.d().Iv());

            String[] aStatements = LJp.V.W(Cm.InformationSchema, new String[0]);
            GE aStatement = GE.W(aStatements);
            if (aStatement != null)
            {
                try
                {
                    aCatalogName.Q(aStatement);
                }
                catch (System.Exception) { }
            }
		}

		/// <summary>
		/// Creates fresh connections wrapped the same way as the one built in the constructor.
		/// Those connections start with no registered databases.
		/// </summary>
		public sealed class ConnectionFactory : NZ
		{
			public ConnectionFactory()
				: base("MySQL INFORMATION_SCHEMA Connection")
			{
			}

			public override yO re()
			{
				yO aInfo = new yZ();
				return aInfo;
			}

			public override iC rh()
			{
				iC aConnection = new InnerConnection();
				aConnection = new dyi(aConnection);
				aConnection = new XE(aConnection);
				aConnection.qD(new ConnectionFactory());
				return aConnection;
			}
		}
	}

	/// <summary>
	/// Innermost connection: dispatches each INFORMATION_SCHEMA table name to a builder that fills
	/// rows from the registered databases.
	/// </summary>
	internal sealed class InnerConnection : iC, iS, Av
	{
		private InfoSchemaDatabases m_aData;
		private Nb m_aInterceptor;

		// Constructor
		public InnerConnection()
		{
			m_aData = new InfoSchemaDatabases();
		}

		#region Public
		public void Add(LmQ aDatabaseName, LvL aConnection)
		{
			DatabaseInfo aDatabase = new DatabaseInfo();
			aDatabase.Name = aDatabaseName.u();
			aDatabase.Connection = aConnection;
			m_aData.aDatabases.Add(aDatabase);
		}
		public Cu wn() { return null; }

		/// <summary>
		/// Each call uses a new visitor, so restrictions never carry over between queries.
		/// </summary>
		public XG LU(CT aCatalog)
		{
			MySQLInformationSchemaRestrictionVisitor aVisitor = new MySQLInformationSchemaRestrictionVisitor();
			XG aRestriction = aVisitor.LU(aCatalog);
			return aRestriction;
		}

		public Nb AI() { return m_aInterceptor; }
		public void qD(Nb aInterceptor) { m_aInterceptor = aInterceptor; }

		// Cancel support
		public bool wB() { return false; }
		public void qs(bool a_bCancel) {}
		public void wh() {}
		public void we() {}
		public void wZ() {}

		// Connection properties
		public int qj() { return 0; }
		public void qM(int a_nServerThreadId) {}
		#endregion

		#region Metadata
		public String[] qw() { return new String[0]; }
		public CC[] qP(String aDatabaseName) { return new CC[0]; }
		public Cp[] wj(String aDatabaseName, String aTableName) { return new Cp[0]; }
		public Cp[] ww(String aDatabaseName, String aTableName) { return new Cp[0]; }
		public CA[] I(String aDatabaseName, String aTableName, String aColumnName) { return new CA[0]; }
		public CG[] Y(String aDatabaseName, String aTableName, String aConstraintName) { return new CG[0]; }
		public CJ[] wq(String aDatabaseName, String aTableName) { return new CJ[0]; }
		public Cr[] c(String aDatabaseName, String aTableName, String aConstraintType) { return new Cr[0]; }
		#endregion

		public Nv qt(CT aCatalog) { return null; }

		/// <summary>
		/// Table names are matched with ib.dk, and only the restrictions each view needs are taken
		/// from the WHERE expression. TRIGGERS, ROUTINES and REFERENTIAL_CONSTRAINTS always return
		/// empty results.
		/// </summary>
		public Nv X(CT aCatalog, CQ aQuery, int aMaxRows)
		{
			Qy oQuery = aCatalog.W();
			if (oQuery != null && oQuery.d() != null)
			{
				String sTableName = oQuery.d().O();
				String sDatabaseName = FindRestriction(oQuery.d().Ik(), "TABLE_SCHEMA");

				if (ib.dk("SCHEMATA", sTableName))
					return Schemata();

				if (ib.dk("TABLES", sTableName))
					return Tables(sDatabaseName, FindRestriction(oQuery.d().Ik(), "TABLE_NAME"));

				if (ib.dk("VIEWS", sTableName))
					return Views(sDatabaseName, FindRestriction(oQuery.d().Ik(), "TABLE_NAME"));

				if (ib.dk("COLUMNS", sTableName))
				{
					String sName = FindRestriction(oQuery.d().Ik(), "TABLE_NAME");
					return Columns(sDatabaseName, sName);
				}

				if (ib.dk("TRIGGERS", sTableName))
				{
					String sTriggerName = FindRestriction(oQuery.d().Ik(), "TRIGGER_NAME");
					return Triggers(sDatabaseName, sTriggerName);
				}

				if (ib.dk("STATISTICS", sTableName))
				{
					String sName = FindRestriction(oQuery.d().Ik(), "TABLE_NAME");
					return Statistics(sDatabaseName, sName);
				}

				if (ib.dk("ROUTINES", sTableName))
				{
					NestedSelect oSelect = new SelectRoutine(oQuery.d(), m_aData);
					return oSelect.Execute();
				}

				if (ib.dk("REFERENTIAL_CONSTRAINTS", sTableName))
				{
					NestedSelect oSelect = new SelectReferentialConstraint(oQuery.d(), m_aData);
					return oSelect.Execute();
				}

				if (ib.dk("KEY_COLUMN_USAGE", sTableName))
				{
					String sName = FindRestriction(oQuery.d().Ik(), "TABLE_NAME");
					NestedSelect oSelect = new SelectKeyColumn(oQuery.d(), m_aData, sDatabaseName, sName);
					return oSelect.Execute();
				}

				if (ib.dk("TABLE_CONSTRAINTS", sTableName))
				{
					String sName = FindRestriction(oQuery.d().Ik(), "TABLE_NAME");
					NestedSelect oSelect = new SelectConstraint(oQuery.d(), m_aData, sDatabaseName, sName);
					return oSelect.Execute();
				}
			}
			// This line is reached for an unknown table name and also when the query has no such
			// part. If oQuery is null, oQuery.p() throws instead of reporting the statement.
			throw new LC("INFORMATION_SCHEMA", ResourceMessages.Format("The SQL statement '{0}' is not supported.", new object[] { oQuery.p() }));
		}

		public void qq() {}
		public void qr() {}
		public void qL() {}
		public iC qA() { return null; }
		public void qG(iS aListener) {}
		public iS wk() { return null; }

		/// <summary>
		/// Finds a literal compared with the named column, walking through combined expressions
		/// left side first. It returns null when that column is not restricted. Example:
		/// TABLE_SCHEMA = 'a' AND TABLE_NAME = 'b' gives "a" for TABLE_SCHEMA.
		/// </summary>
		private String FindRestriction(HL aExpression, String aColumnName)
		{
			Hy oComparison = aExpression as Hy;
			if (oComparison != null)
			{
				if (oComparison.i() is HH && oComparison.E() is Sf)
				{
					if (ib.dk(((HH)oComparison.i()).V(), aColumnName))
						return ((Sf)oComparison.E()).Ih().E(null);
				}
			}
			else
			{
				Hi oCombination = aExpression as Hi;
				if (oCombination != null)
				{
					if (oCombination.i() is HL)
					{
						String sValue = FindRestriction((HL)oCombination.i(), aColumnName);
						if (sValue != null)
							return sValue;
					}
					if (oCombination.E() is HL)
					{
						String sValue = FindRestriction((HL)oCombination.E(), aColumnName);
						if (sValue != null)
							return sValue;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Every registered database becomes one schema row under the fixed catalog "def". This
		/// view ignores any schema restriction.
		/// </summary>
		private Nv Schemata()
		{
			Gv oSelect = Select("SCHEMATA", LGG.k);
			diu<duL> aTable = new diu<duL>();

			using (dmv<DatabaseInfo> iCatalogs = m_aData.aDatabases.x())
			{
				while (iCatalogs.MoveNext())
				{
					DatabaseInfo oCatalog = iCatalogs.Current;
					duL aRow = mk.S();
					aRow.Ar("CATALOG_NAME", "def");
					aRow.Ar("SCHEMA_NAME", oCatalog.Name.a);
					aRow.Ar("DEFAULT_CHARACTER_SET_NAME", "utf8");
					aRow.Ar("DEFAULT_COLLATION_NAME", "utf8_general_ci");
					aRow.Ar("SQL_PATH", (String)null);
					aTable.Add(aRow);
				}
			}
			return new uZ(aTable, oSelect, (NZ)null, (fv)null);
		}

        private Nv Tables(String aDatabaseName, String aTableName)
		{
			Gv oSelect = Select("TABLES", LGG.h);
			diu<duL> aTable = new diu<duL>();
			diu<DatabaseInfo> oCatalogs = new diu<DatabaseInfo>();

			// Specific catalog specified?
			if (!ib.TO(aDatabaseName))
			{
				DatabaseInfo oMatch = m_aData.FindDatabase(aDatabaseName);
				if (oMatch != null)
					oCatalogs.Add(oMatch);
			}
			else
				oCatalogs = m_aData.aDatabases;

			using (dmv<DatabaseInfo> iCatalogs = oCatalogs.x())
			{
				while (iCatalogs.MoveNext())
				{
					DatabaseInfo oCatalog = iCatalogs.Current;

					// Base tables
					Cp[] oTables = oCatalog.Connection.Ir(null, null);
					foreach (Cp oTable in oTables)
					{
						if (!ib.TO(aTableName) && !ib.dk(aTableName, oTable.d()))
							continue;
						duL aRow = MakeTableRow(oCatalog, "BASE TABLE", oTable);
						aTable.Add(aRow);
					}

					// Views
					oTables = oCatalog.Connection.IL(null, null);
					foreach (Cp oTable in oTables)
					{
						if (!ib.TO(aTableName) && !ib.dk(aTableName, oTable.d()))
							continue;
						duL aRow = MakeTableRow(oCatalog, "VIEW", oTable);
						aTable.Add(aRow);
					}
				}
			}
			return new uZ(aTable, oSelect, (NZ)null, (fv)null);
		}

		private Nv Views(String aDatabaseName, String aTableName)
		{
			Gv oSelect = Select("VIEWS", LGG.F);
			diu<duL> aTable = new diu<duL>();
			diu<DatabaseInfo> oCatalogs = new diu<DatabaseInfo>();

			// Specific catalog specified?
			if (!ib.TO(aDatabaseName))
			{
				DatabaseInfo oMatch = m_aData.FindDatabase(aDatabaseName);
				if (oMatch != null)
					oCatalogs.Add(oMatch);
			}
			else
				oCatalogs = m_aData.aDatabases;

			using (dmv<DatabaseInfo> iCatalogs = oCatalogs.x())
			{
				while (iCatalogs.MoveNext())
				{
					DatabaseInfo oCatalog = iCatalogs.Current;

					// Views
					Cp[] oTables = oCatalog.Connection.IL(null, null);
					foreach (Cp oTable in oTables)
					{
						if (!ib.TO(aTableName) && !ib.dk(aTableName, oTable.d()))
							continue;
						duL aRow = MakeViewRow(oCatalog, oTable);
						aTable.Add(aRow);
					}
				}
			}
			return new uZ(aTable, oSelect, (NZ)null, (fv)null);
		}

		private Nv Columns(String aDatabaseName, String aTableName)
		{
			Gv oSelect = Select("COLUMNS", LGG.p);
			diu<duL> aTable = new diu<duL>();
			diu<DatabaseInfo> oCatalogs = new diu<DatabaseInfo>();

			// Specific catalog specified?
			if (!ib.TO(aDatabaseName))
			{
				DatabaseInfo oMatch = m_aData.FindDatabase(aDatabaseName);
				if (oMatch != null)
					oCatalogs.Add(oMatch);
			}
			else
				oCatalogs = m_aData.aDatabases;

			using (dmv<DatabaseInfo> iCatalogs = oCatalogs.x())
			{
				while (iCatalogs.MoveNext())
				{
					DatabaseInfo oCatalog = iCatalogs.Current;

					// Without a table restriction, every base table is listed, but views are not.
					// A restricted name is passed on even if no such table exists.
					diu<String> oTableNames = new diu<String>();
					if (!ib.TO(aTableName))
						oTableNames.Add(aTableName);
					else
					{
						foreach (Cp oTable in oCatalog.Connection.Ir(null, null))
							oTableNames.Add(oTable.d());
					}

					using (dmv<String> iTableNames = oTableNames.x())
					{
						while (iTableNames.MoveNext())
						{
							String sTableName = iTableNames.Current;
							CA[] oDeclarations = oCatalog.Connection.qG(null, null, sTableName);
							// ORDINAL_POSITION starts at 1 and restarts for every table.
							int ordinal = 1;
							foreach (CA oColumn in oDeclarations)
							{
								duL aRow = MakeColumnRow(oCatalog, oColumn, ordinal++);
								aTable.Add(aRow);
							}
						}
					}
				}
			}
			return new uZ(aTable, oSelect, (NZ)null, (fv)null);
		}

		/// <summary>
		/// Never lists any triggers; only the column layout of the result is produced.
		/// </summary>
		private Nv Triggers(String aDatabaseName, String aTriggerName)
		{
			Gv oSelect = Select("TRIGGERS", LGG.A);
			diu<duL> aTable = new diu<duL>();
			return new uZ(aTable, oSelect, (NZ)null, (fv)null);
		}

		private Nv Statistics(String aDatabaseName, String aTableName)
		{
			Gv oSelect = Select("STATISTICS", LGG.D);
			diu<duL> aTable = new diu<duL>();
			diu<DatabaseInfo> oCatalogs = new diu<DatabaseInfo>();

			// Specific catalog specified?
			if (!ib.TO(aDatabaseName))
			{
				DatabaseInfo oMatch = m_aData.FindDatabase(aDatabaseName);
				if (oMatch != null)
					oCatalogs.Add(oMatch);
			}
			else
				oCatalogs = m_aData.aDatabases;

			using (dmv<DatabaseInfo> iCatalogs = oCatalogs.x())
			{
				while (iCatalogs.MoveNext())
				{
					DatabaseInfo oCatalog = iCatalogs.Current;

					diu<String> oTableNames = new diu<String>();
					if (!ib.TO(aTableName))
						oTableNames.Add(aTableName);
					else
					{
						foreach (Cp oTable in oCatalog.Connection.Ir(null, null))
							oTableNames.Add(oTable.d());
					}

					using (dmv<String> iTableNames = oTableNames.x())
					{
						while (iTableNames.MoveNext())
						{
							String sTableName = iTableNames.Current;
							CA[] oDeclarations = oCatalog.Connection.qG(null, null, sTableName);
							// This counter starts at 0, unlike the one in Columns, and it advances
							// for every column, including those that produce no index row.
							int nOrdinal = 0;
							foreach (CA oDeclaration in oDeclarations)
							{
								duL aRow = MakeIndexRow(oCatalog, oDeclaration, nOrdinal++);
								if (aRow != null)
									aTable.Add(aRow);
							}
						}
					}
				}
			}
			return new uZ(aTable, oSelect, (NZ)null, (fv)null);
		}

        /// <summary>
        /// Apart from the schema, name and type, every value in this row is fixed and does not
        /// reflect the real table.
        /// </summary>
        private duL MakeTableRow(DatabaseInfo aCatalog, String aTableType, Cp aTable)
		{
			duL aRow = mk.S();
			aRow.Ar("TABLE_CATALOG", "def");
			aRow.Ar("TABLE_SCHEMA", aCatalog.Name.a);
            aRow.Ar("TABLE_NAME", aTable.d());
			aRow.Ar("TABLE_TYPE", aTableType);
			aRow.Ar("ENGINE", "InnoDB");
			aRow.Ar("VERSION", "10");
			aRow.Ar("ROW_FORMAT", "Fixed");
			aRow.Ar("TABLE_ROWS", "0");
			aRow.Ar("AVG_ROW_LENGTH", "4096");
			aRow.Ar("DATA_LENGTH", "0");
			aRow.Ar("MAX_DATA_LENGTH", "16384");
			aRow.Ar("INDEX_LENGTH", "0");
			aRow.Ar("DATA_FREE", "0");
			aRow.Ar("AUTO_INCREMENT", (String)null);
			aRow.Ar("CREATE_TIME", (String)null);
			aRow.Ar("UPDATE_TIME", (String)null);
			aRow.Ar("CHECK_TIME", (String)null);
			aRow.Ar("TABLE_COLLATION", "utf8_general_ci");
			aRow.Ar("CHECKSUM", (String)null);
			aRow.Ar("CREATE_OPTIONS", "");
			aRow.Ar("TABLE_COMMENT", "");
			return aRow;
		}

        private duL MakeViewRow(DatabaseInfo aCatalog, Cp aTable)
		{
			duL aRow = mk.S();
			aRow.Ar("TABLE_CATALOG", "def");
			aRow.Ar("TABLE_SCHEMA", aCatalog.Name.a);
            aRow.Ar("TABLE_NAME", aTable.d());
			aRow.Ar("TABLE_TYPE", "VIEW");
			aRow.Ar("VIEW_DEFINITION", "");
			aRow.Ar("CHECK_OPTION", "NONE");
			aRow.Ar("IS_UPDATABLE", "NO");
			aRow.Ar("DEFINER", "");
			aRow.Ar("SECURITY_TYPE", "");
			aRow.Ar("CHARACTER_SET_CLIENT", "utf8");
			aRow.Ar("COLLATION_CONNECTION", "utf8_general_ci");
			return aRow;
		}

		private duL MakeColumnRow(DatabaseInfo aCatalog, CA aDeclaration, int aOrdinal)
		{
			duL aRow = mk.S();
			aRow.Ar("TABLE_CATALOG", "def");
			aRow.Ar("TABLE_SCHEMA", aCatalog.Name.a);
            aRow.Ar("TABLE_NAME", aDeclaration.K());
            aRow.Ar("COLUMN_NAME", aDeclaration.E());
			aRow.Ar("ORDINAL_POSITION", aOrdinal.ToString());
			if (aDeclaration.LJ())
				aRow.Ar("IS_NULLABLE", "YES");
			else
				aRow.Ar("IS_NULLABLE", "NO");

            int DataType = aDeclaration.O();
			int[] aSettings = new int[2];
            String sType = SqlTypeConverter.GetColumnType(DataType, aSettings);
            aRow.Ar("DATA_TYPE", sType);

            int length = aDeclaration.g();
			aRow.Ar("CHARACTER_MAXIMUM_LENGTH", length.ToString());
			aRow.Ar("CHARACTER_OCTET_LENGTH", length.ToString());
			// A setting of -1 means it does not apply to this type, and the column is then left
			// out of the row.
			if (aSettings[0] != -1)
				aRow.Ar("NUMERIC_PRECISION", aSettings[0].ToString()); // Precision
			if (aSettings[1] != -1)
				aRow.Ar("NUMERIC_SCALE", aSettings[1].ToString()); // Places

			aRow.Ar("CHARACTER_SET_NAME", "utf8");
			aRow.Ar("COLLATION_NAME", "utf8_general_ci");

            aRow.Ar("COLUMN_TYPE", SqlTypeConverter.GetColumnDefinition(DataType, length, false));

			if (aDeclaration.Ld())
				aRow.Ar("COLUMN_KEY", "PRI");
			else
				aRow.Ar("COLUMN_KEY", "");
			aRow.Ar("EXTRA", "");
			aRow.Ar("PRIVILEGES", "");
			aRow.Ar("COLUMN_COMMENT", "");

			return aRow;
		}

        /// <summary>
        /// Returns null for a column that is neither part of the primary key nor has key
        /// information, and the caller drops such rows.
        /// </summary>
        private duL MakeIndexRow(DatabaseInfo aCatalog, CA aDeclaration, int aOrdinal)
		{
			duL aRow = mk.S();
			aRow.Ar("TABLE_CATALOG", "def");
			aRow.Ar("TABLE_SCHEMA", aCatalog.Name.a);
            aRow.Ar("TABLE_NAME", aDeclaration.K());
            aRow.Ar("COLUMN_NAME", aDeclaration.E());
			aRow.Ar("INDEX_SCHEMA", aCatalog.Name.a);

			String keyInfo = aDeclaration.Lg();
			bool valid = !ib.TO(keyInfo);

			if (aDeclaration.Ld()) // primary key
			{
				aRow.Ar("SEQ_IN_INDEX", aOrdinal.ToString());
				aRow.Ar("ORDINAL_POSITION", aOrdinal.ToString());
				aRow.Ar("KEY_SEQ", aOrdinal.ToString());
				aRow.Ar("INDEX_NAME", "PRIMARY");
				return aRow;
			}
			else if (valid)
			{
				String[] stringParts = null;
				try
				{
					stringParts = SQ.K(new QS(keyInfo));
				}
				catch (System.Exception oException)
				{
					throw new LC("Daemon", dHQ.R(oException));
				}
                // Expects at least three parts; fewer would cause an index error here.
                String sKeyName = stringParts[2];
                aRow.Ar("INDEX_NAME", aDeclaration.E() + "_" + sKeyName);
				aRow.Ar("SEQ_IN_INDEX", "1");
				return aRow;
			}
			return null;
		}

        /// <summary>
        /// Builds SELECT `col`, ... FROM `table` from the expected columns. Example: columns A and
        /// B give SELECT `A`, `B` FROM `T`. The Target then types each selected column.
        /// </summary>
        private Gv Select(String aTableName, LmZ[] aExpectedColumns)
        {
            dmO oColumns = new dmO();
            foreach (LmZ aColumn in aExpectedColumns)
            {
                if (oColumns.a() > 0)
                    oColumns.Uj(", ");
                oColumns.Uj("`").Uj(aColumn.K()).Uj("`");
            }

            Gv q = Qy.J("SELECT " + oColumns.ToString() + " FROM `" + aTableName + "`").d();

            Target r = new Target(aExpectedColumns);
            try
            {
                q.Ae(r);
            }
            catch (System.Exception oException)
            {
                throw new LC("INFORMATION_SCHEMA", dHQ.R(oException));
            }
            return q;
        }
	}
}
