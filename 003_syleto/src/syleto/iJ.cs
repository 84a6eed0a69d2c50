namespace syleto {
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Reflection;
/// <summary>
/// Abstract class to access the real database.
/// </summary>
 internal  abstract  class iJ : iC, iS {

    /// <summary>
	/// The name for Type.GetMethod("ToUpper", Type.EmptyTypes);
	/// </summary>
	protected internal static readonly  String q = "ToUpper" ;

	/// <summary>
	/// The name for Type.GetMethod("ToLower", Type.EmptyTypes);
	/// </summary>
	protected internal static readonly  String A = "ToLower" ;

	/// <summary>
	/// The default log level for this class.
	/// </summary>
	protected internal static readonly int aij = 5 ;

    private  Nb dataSource = null;

	private   bool isAutoCommit = false ;

	/*
	 * The command timeout.
	 */
	private int commandTimeout = 30 ;

	private Cu rowLimits = null;

	private NL sqlSupport = null;

	private int isolationLevel = (int)IsolationLevel.Unspecified;

	/** The dbTransaction */
	private DbTransaction transaction = null ;

	/** The connection provider */
	protected internal iO air = null ;

	/** The database connection */
	public DbConnection ais = null ;

	/** The trace setting */
	private  EZ traceSetting;

    /** The sql command */
    private DbCommand currentCommand;

	/// <summary>
	/// Returns the vender specified name of this data source. 
	/// </summary>
	/// <returns>The vender specified name of this data source. </returns>
	protected internal abstract 	String qI();

	/// <summary>
	/// Returns the default connection properties for the connection pool. This default value may be overwriden in cache connection property.
	/// </summary>
	/// <param name="properties">Input properties.</param>
	/// <returns>The connection provder specified connection properties.</returns>
	protected internal abstract 	String qv ( dNk<String,String>  properties ) ;

	/// <summary>
	/// Returns connection provider by specified class name of provider and connection properties.
	/// </summary>
	/// <param name="providerClassName">The name for connection provider class.</param>
	/// <param name="connectionString">The connection string to specify the connection properties.</param>
	/// <param name="connectionProperties">the connection properties.</param>
	/// <returns>the connection provider.</returns>
	protected internal abstract 	iO F(String providerClassName, String connectionString, dNk<String,String> connectionProperties);

	/// <summary>
	/// Returns the specified sql provider for this data provider.
	/// </summary>
	/// <returns>The SQL provider..</returns>
	protected internal abstract 	NL qY() ;

	/// <summary>
	/// Gets the name of the table catalog to which the specified table belongs.
	/// </summary>
	/// <param name="dr">The raw data of table information.</param>
	/// <returns>The name of the table catalog to which the specified table belongs, in normal cases, or NULL if the table has no catalog.</returns>
	protected internal virtual 	string qk ( NE dr )  {
		String catalogName = dr.i("TABLE_CATALOG");
		return catalogName;
	}

	/// <summary>
	/// Gets the name of the schema to which the specified table belongs.
	/// </summary>
	/// <param name="dr">The raw data of table information.</param>
	/// <returns>The schema name in normal cases, or NULL if the table has no schema.</returns>
	protected internal virtual 	string qn ( NE dr )  {
		String schemaName = dr.i("TABLE_SCHEMA");
		return schemaName;
	}

	/// <summary>
	/// Gets the catalog name of the procedure to which the specified parameter belongs.
	/// </summary>
	/// <param name="dr">The raw data of procedure parameter information.</param>
	/// <returns>The catalog name of the procedure which the specified parameter belongs.</returns>
	protected internal virtual 	string qB ( NE dr )  {
		String spCatalog = dr.i("specific_catalog");
		return spCatalog;
	}

	/// <summary>
	/// Gets the type code for the specified database type.
	/// </summary>
	/// <param name="dataType">The name of database type.</param>
	/// <returns>The code for specified type.</returns>
	protected internal virtual 	int qh ( String dataType )  {

		// Type names are matched before the general mapping, because the general lookup would
		// classify them differently. Both "number" and "numeric" map to Decimal.
		if (ib.dd(dataType,"bigint")) {
			return (int)DbType.Int64;
		} else if (ib.dd(dataType,"smallint")) {
			return (int)DbType.Int16;
		} else if (ib.dd(dataType,"tinyint")) {
			return (int)DbType.Byte;
		} else if (ib.dd(dataType,"number")||ib.dd(dataType,"numeric")) {
			return (int)DbType.Decimal;
		} else {
			return bZ.R(dataType);
		}
	}

	/// <summary>
	/// Verifies whether or not the column data for given type is searchable or not.
	/// </summary>
	/// <param name="dataType">The db specific data type code.</param>
	/// <param name="explicitTypeName">The database specific type name.</param>
	/// <returns>The searchable flag as a string.</returns>
	protected internal virtual 	string wr ( int dataType, string explicitTypeName )  {
		return "true";
	}

	/// <summary>
	/// Gets the date-time format with milliseconds.
	/// </summary>
	/// <returns>The date-time format.</returns>
	protected internal virtual 	string V(){
		return "yyyy-MM-dd HH:mm:ss.SSS";
	}

	/// <summary>
	/// Gets the date-time format.
	/// </summary>
	/// <returns>The date-time format.</returns>
	protected internal virtual 	string R(){
		return "MM/dd/yyyy HH:mm:ss";
	}

	/// <summary>
	/// Gets the date format.
	/// </summary>
	/// <returns>The date format.</returns>
	protected internal virtual 	string g(){
		return "yyyy-MM-dd";
	}

	/// <summary>
	/// Gets the time format.
	/// </summary>
	/// <returns>The time format.</returns>
	protected internal virtual 	string i(){
		return "HH:mm:ss";
	}

	/// <summary>
	/// Sets the wait time in seconds to cancel the command.
	/// </summary>
	/// <param name="statement">The statement to be setted.</param>
	/// <param name="timeout">The time out second to be setted.</param>
	protected internal virtual 	void wL ( DbCommand statement, int timeout )  {
		statement.CommandTimeout = timeout;
	}

	/// <summary>
	/// Converts the parameter mode name to the parameter mode code.
	/// </summary>
	/// <param name="typeName">The parameter type name.</param>
	/// <returns>The parameter type.</returns>
	protected internal virtual 	int m ( String typeName )  {

		// Mode codes: IN is 1, OUT is 4, INOUT or IN/OUT is 2, anything else (including null) is
		// 0. ToParameterDirection maps these back to direction codes: 1 to 0, 2 to 2, 4 or 5 to 1.
		if (ib.dd("IN",typeName)) {
			return 1;
		} else if (ib.dd("OUT",typeName)) {
			return 4;
		} else if (ib.dd("INOUT",typeName)||ib.dd("IN/OUT",typeName)) {
			return 2;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Composites catalog information is specified name.
	/// </summary>
	/// <param name="dr">The given raw data</param>
	/// <param name="expectedCatalog">The name of catalog to be checked for its existence.</param>
	/// <returns>The composited catalog information, or NULL if failed to create.</returns>
	protected internal virtual 	CC W ( NE dr, String expectedCatalog )  {
		String catalogName = qk(dr);
		String schemaName = qn(dr);
		// A null expected catalog accepts every row. Otherwise the catalog must match, and rows
		// that fail produce null and are skipped by the caller.
		if ((expectedCatalog==null)||ib.dk(expectedCatalog,catalogName)) {
			return new CC(catalogName,schemaName,null);
		}
		return null;
	}

	/// <summary>
	/// Composites table information for this given raw data.
	/// </summary>
	/// <param name="dr">The given raw data</param>
	/// <param name="catalogName">The name of table catalog to be checked for its existence.</param>
	/// <param name="schemaName">The name of table schema to be checked for its existence.</param>
	/// <param name="isBaseTable">Is table or not.</param>
	/// <returns>The composited table information.</returns>
	protected internal virtual 	Cp Y ( NE dr, String catalogName, String schemaName, bool isBaseTable )  {
		String tableCatalog = qk(dr) ;
		String tableSchema = qn(dr) ;
		return new Cp(tableCatalog,tableSchema,dr.i("table_name"),isBaseTable?"TABLE":"VIEW",null,null,false,null);
	}

    /// <summary>
	/// Gets the simple primary key information.
	/// </summary>
	/// <param name="dr">The raw data of primary key information.</param>
	/// <param name="catalog">The catalog name of the primary key is stored in.</param>
	/// <param name="schema">The schema name of the primary key is stored in.</param>
	/// <param name="tabName">The table name of the primary key is specified.</param>
	/// <returns>The composite primary key information.</returns>
	protected internal virtual 	string c ( NE dr, String catalog, String schema, String tabName )  {
		String columnName = dr.i("column_name");

		return columnName;
	}

	/// <summary>
	/// Gets the table column information.
	/// </summary>
	/// <param name="dr">The raw data of table column information.</param>
	/// <param name="primaryKeyNames">The column name set of primary keys for target table.</param>
	/// <param name="tableCatalogName">The catalog name of table which the specified column be in.</param>
	/// <param name="tableSchemaName">The schema name of table which the specified column be in.</param>
	/// <param name="tableName">The table name of table which the specified column be in.</param>
	/// <returns>The composited table column information.</returns>
	protected internal virtual 	CA r ( NE dr, diu<String> primaryKeyNames, String tableCatalogName, String tableSchemaName, String tableName )  {

		// Values found in the row take priority. The passed-in names are only fallbacks for
		// providers that leave these fields out.
		String catalogName = dr.u("table_catalog",tableCatalogName) ;
		String schemaName = dr.u("table_schema",tableSchemaName) ;
		String tabName = dr.u("table_name",tableName) ;
		String columnName = dr.i("column_name") ;
		int dataType = qh(dr.i("data_type"));

		bool isIdentity = dr.d("is_identity", 0)>0 ;

		// Size fallback chain: datetime precision, then numeric precision, then character length,
		// then 2000 if none is present. A decimal(10,2) column gets size 10, and a varchar(50)
		// gets 50.
		int columnSize = dr.d("datetime_precision",dr.d("numeric_precision",dr.d("character_maximum_length",2000)));
		String isSearchable = wr(-99,dr.i("data_type"));

		dmW properties = new dmW();
		properties.H("isSearchable",isSearchable);
		// Boolean columns are forced to size 1, whatever precision the catalog reports.
		if (dataType == (int)DbType.Boolean) {
			columnSize = 1;
		}
		// The first string is the fully qualified bracketed name, for example
		// [db].[dbo].[Orders].[Id]. The primary key flag depends on the exact column name being
		// present in primaryKeyNames.
		return new CA(dr.E("ordinal_position"),ib.dr("[{0}].[{1}].[{2}].[{3}]",new String[]{catalogName,schemaName,tabName,columnName}),catalogName,schemaName,tabName,null,columnName,null,dataType,columnSize,Luf.V(dataType,columnSize),dr.E("numeric_scale"),E(dataType),false,true,false,ib.J(dr.i("is_nullable"),false),dr.C("ISREADONLY"),primaryKeyNames.Contains(columnName),isIdentity,null,null,properties);
	}

	/// <summary>
	/// Gets the procedure information.
	/// </summary>
	/// <param name="dr">The raw data of procedure information.</param>
	/// <param name="database">The database name which the procedure belongs to.</param>
	/// <param name="schemaName">Specify the schema name the procedure to be in.</param>
	/// <returns>The composited procedure information.</returns>
	protected internal virtual 	CJ U ( NE dr, String database, String schemaName )  {
		String spName = dr.i("specific_name");
		return new CJ(database,dr.u("specific_schema",schemaName),spName,dr.i("routine_type"),null,null);
	}

	/// <summary>
	/// Gets the procedure parameters.
	/// </summary>
	/// <param name="dr">The raw data of procedure parameter information.</param>
	/// <param name="database">The database name the procedure parameters to be in.</param>
	/// <param name="schemaName">Specify the schema name the procedure parameter be in.</param>
	/// <param name="procedureName">The name of the requested procedure.</param>
	/// <returns>The composited procedure parameter information.</returns>
	protected internal virtual 	Cr X ( NE dr, String database, String schemaName, String procedureName )  {
		String spName = dr.i("specific_name");
		String spSchema = dr.u("specific_schema", schemaName);
		String parameterName = dr.i("parameter_name");
		int dataType = qh(dr.i("data_type"));
		// Same size fallback as for columns: datetime precision, numeric precision, character
		// length, then 2000.
		int columnSize = dr.d("datetime_precision",dr.d("numeric_precision",dr.d("character_maximum_length",2000)));
		int parameterMode;
		if (dataType == (int)DbType.Boolean) {
			columnSize = 1;
		}
		parameterMode = m(dr.i("parameter_mode"));

		// Parameter names are qualified with an '@' marker, for example
		// [db].[dbo].[GetOrder].[@id].
		return new Cr(dr.E("ordinal_position"),ib.dr("[{0}].[{1}].[{2}].[@{3}]",new String[]{database,spSchema,spName,parameterName}),database,spSchema,spName,parameterName,parameterMode,dataType,columnSize,Luf.V(dataType,columnSize),dr.E("numeric_scale"),false,E(dataType),null,null);
	}

	/// <summary>
	/// Gets the identity value select sql statement.
	/// </summary>
	/// <param name="identityColumnName">The name of identity column.</param>
	/// <param name="schema">The schema name the table belongs to.</param>
	/// <param name="catalog">The catalog name the table belongs to.</param>
	/// <param name="tableName">The name of table contains the identity column.</param>
	/// <returns>The sql statement.</returns>
	protected internal virtual 	string F ( String identityColumnName, String schema, String catalog, String tableName )  {

		return null;
	}

	/// <summary>
	/// Creates an instance of parameter for a query.
	/// </summary>
	/// <param name="statement">The statement to be created.</param>
	/// <param name="param">Specify the parameter object to be filled the parameter.</param>
	/// <param name="info">Specify the parameter information from database to be filled the parameter.</param>
	/// <param name="paramIndex">The index of parameter to be used.</param>
	/// <param name="parameterNamePrefix">The prefix to be used when the specified parameter does not contain the name finally.</param>
	/// <returns>The parameter composited.</returns>
	protected internal virtual 	DbParameter L ( DbCommand statement, CH param, Cr info, int paramIndex, String parameterNamePrefix )  {
		d(ib.dr("Invoking createStatement. Name:{0}, Value:{1}", new String[]{param.y(), param.K()}), aij);
		DbParameter p = statement.CreateParameter();
		String parameterName = param.y();

		// Name resolution order: the caller's name, then the database definition's name, then a
		// generated one. With prefix "@" and index 3 the generated name is "@p3".
		if (ib.TO(parameterName)&&(info!=null)) {
		    parameterName = info.d();
		}
		if (ib.TO(parameterName)) {
			parameterName = parameterNamePrefix+"p"+paramIndex;
		}
		// The resolved name is written back into the caller's parameter, so later lookups by name,
		// for example when output values are read, find it.
		if (ib.TO(param.y())) {
		    param.y(parameterName);
		}
	    // The provider maps the declared type first, and the value is converted for the mapped
	    // type. Value conversion and the parameter's DbType therefore agree.
	    DbType dbType = air.qZ((DbType)param.S());
        Object d = N(param,dbType);
		// Direction codes used here: 0 is input, 1 is output, 2 is input/output. Only 0 and 2
		// carry a value. A null converted value is sent as DBNull, because ADO.NET treats a null
		// Value as "not supplied".
		if (param.a() == 0 || param.a() == 2) {
			p.Value = (d==null)?DBNull.Value:d;
		}
		if (param.a() == 1 || param.a() == 2) {
			p.Direction = (param.a() == 2 ? ParameterDirection.InputOutput : ParameterDirection.Output);
		}
		p.ParameterName = parameterName;
		if (info!=null) {
			// Size comes only from the database definition. A return-value parameter (info null)
			// keeps the provider default.
			p.Size = info.x();
		}
		p.DbType = dbType;
		// For this provider, DateTime parameters are bound as OleDbType.Date. The cast is only
		// valid because that provider creates OleDbParameter objects.
		if ((p.DbType==DbType.DateTime)&&(air is OH)) {
			((OleDbParameter)p).OleDbType = OleDbType.Date;
		}
		statement.Parameters.Add(p);
		return p;
	}


	/// <summary>
	/// Sets data provider specified parameters for connecting to real database.
	/// </summary>
	/// <param name="dataSource">Specify the DataSource data object.</param>
	 public void qD ( Nb dataSource )  {
		this.dataSource = dataSource;
		if (this.dataSource != null)   {
		   this.traceSetting = this.dataSource.rD();
		}
	}

	/// <summary>
	/// Ensures and creates all necessary objects for desired operations.
	/// </summary>
	 public virtual 	void qr ()  {

		// Calling this again on an open instance does nothing. qL must be called first to
		// reconnect with new settings.
		if (this.ais != null) {
			return;
		}

		if (this.dataSource == null) {
			throw H("IDataConnection must be set.");
		}

		// This kind of data source is rebuilt into normalized settings before any key is read.
		if (this.dataSource is NZ) {
			this.dataSource = NormalizeDataSource((NZ) this.dataSource);
		}
	    // 30 seconds is the fallback passed in when no command timeout is configured.
	    this.commandTimeout = ib.S(dataSource.rr(Nf.W),30);
		String cacheProvider = dataSource.rr(Nf.s);
		// The lowercase key is tried when the primary key gives nothing.
		if (ib.TO(cacheProvider)) {
			cacheProvider = dataSource.rr("cacheprovider");
		}
		String cacheConnection = dataSource.rr(Nf.u);
		if (ib.TO(cacheConnection)) {
			cacheConnection = dataSource.rr("cacheconnection");
		}

		this.air = F(cacheProvider, cacheConnection, null);

		String connProperties = LJp.V.W(Cm.Properties);

		// Extra properties are split on ';' and handed to the provider before the connection is
		// created.
		if (connProperties.Length > 0) {
		    String[] propDatas = ib.H(connProperties,true,';');
			this.air.d(propDatas);
		}
		this.ais = air.qe(cacheConnection);

		// Connections handed back already open are used as they are.
		if (this.ais.State==ConnectionState.Closed) {
			try {
				this.ais.Open();
			}
			catch (Exception x) {
				throw new LC("EnsureConnection", ib.dr("Connection open failed: {0}", new String[]{x.Message}));
			}
		}

		// Provider information is read only for logging. Any failure here is ignored, so
		// connecting never fails because of it.
		try{
			DataTable tableMeta = this.ais.GetSchema("DataSourceInformation");
			d("Connection Information: DB Provider Name: " +tableMeta.Rows[0]["DataSourceProductName"], aij);
			d("                        DB Provider Version: " +tableMeta.Rows[0]["DataSourceProductVersion"], aij);
		}catch{}

		// A new connection always starts in auto-commit mode, whatever was set before.
		this.isAutoCommit = true;
		this.sqlSupport = qY();
	}

	/// <summary>
	/// Ensures and destroys all objects and resouces used by this class.
	/// </summary>
	 public void qL ()  {

		// A pending transaction is committed in auto-commit mode and rolled back otherwise, before
		// the connection closes.
		if (this.transaction != null) {
			if (isAutoCommit) {
				this.transaction.Commit();
			} else {
				this.transaction.Rollback();
			}
			this.transaction = null;
		}

		try {
			if ((ais != null) && (ais.State!=ConnectionState.Closed)) {
				ais.Close();
			}
		} finally {
			// The field is cleared even when Close throws, so N reports the connection as not
			// opened and qr can connect again.
			ais = null;
		}
	}

	/// <summary>
	/// Ensures whether a connection is available or not.
	/// </summary>
	/// @throws Exception if failed to open connection.
	 public void qq ()  {
		Exception ex = null;
		try {
			N();
	  		d("Invoking testConnection", aij);
		    // TestConnection is called through reflection only if the connection type has one.
		    // Otherwise only the open check applies.
		    MethodInfo testConnection = ais.GetType().GetMethod("TestConnection");
		    if(testConnection!=null){
		        testConnection.Invoke(ais,new Object[0]);
		    }
			d("Success testConnection. ", aij);
		} catch(Exception e){
		    // Reflection wraps exceptions, so the inner exception is reported instead.
		    if(e is TargetInvocationException)
			    ex = e.InnerException;
		    else ex = e;
		} finally {
			if(ex!=null){
		        d("Error testConnection. ERROR:" + ib.jW(ex), aij);
				throw new id("Test Connection: " + ib.jW(ex));
			}
		}
	}

	/// <summary>
	/// Gets all catalogs and schemas for this data source.
	/// </summary>
	/// <returns>the catalogs and schemas.</returns>
	 public virtual 	String[] qw ()  {
		return null;
	}


	 public virtual 	CC[] qP ( String url )  {
		return null;
	}


	 public Cp[] wj ( String catalog, String schema )  {
		N();
		d(ib.dr("Invoking getTables({0}, {1})", new String[]{catalog,schema}), aij);
		return G(catalog,schema,true);
	}


	 public Cp[] ww ( String catalog, String schema )  {
		N();
		d(ib.dr("Invoking getViews({0}, {1})", new String[]{catalog,schema}), aij);
		return G(catalog,schema,false);
	}


	 public virtual 	CA[] I ( String catalog, String schema, String table )  {
		N();
		d(ib.dr("Invoking getColumns({0}, {1}, {2})", new String[]{catalog,schema,table}), aij);

		diu<String>pkNameList = o(catalog,schema,table);
		NE dr = new NE(this.ais.GetSchema("Columns",new String[]{catalog,schema,table}));
		CA[] ca = i(dr,pkNameList,catalog,schema,table);

		return ca;
	}


	 public virtual 	CG[] Y ( String catalog, String schema, String table )  {
		throw new WA("Get_indexes is not supported.");
	}


	 public virtual 	CJ[] wq ( String catalog, String schemaPattern )  {
		N();
		d(ib.dr("Invoking getProcedures({0}, {1})", new String[]{catalog,schemaPattern}), aij);
		NE dr = new NE(this.ais.GetSchema("Procedures",new String[]{catalog,schemaPattern}));
		CJ[] spInfos = M(dr,catalog,schemaPattern);

		return spInfos;
	}


	 public virtual 	Cr[] c ( String catalog, String schemaPattern, String procedureNamePattern )  {
		N();
		d(ib.dr("Invoking getProcedureParameters({0}, {1}, {2})", new String[]{catalog,schemaPattern,procedureNamePattern}), aij);
		NE dr = new NE(this.ais.GetSchema("ProcedureParameters",new String[]{catalog,schemaPattern,procedureNamePattern}));
		Cr[] prInfos = o(dr,catalog,schemaPattern,procedureNamePattern);

		return prInfos;
	}

	/// <summary>
	/// Creates SQl command and executes it.
	/// </summary>
	/// <param name="query">The query information to be executed.</param>
	/// <param name="param">The parameters of the query.</param>
	/// <param name="executeType">
	/// As of ADO.NET 2.0, the optional executeType parameter also takes the value of CommandBehavior. 
	/// Example: ExecuteReader(CommandBehavior.CloseConnection);
	/// See more detail for http://msdn2.microsoft.com/en-us/library/system.data.commandbehavior.aspx.
	/// </param>
	/// <returns>The result object for an execution, or NULL if no results returned.</returns>
	/// @throws Exception if failed to create/execute SQL command.
     public Nv X ( CT query, CQ param, int executeType )  {
		N();
		String sql = null;

		Qy queryType = query.W();
		if (ib.TO(queryType.p())) {
			throw Nu.i(qI(),"The query string is empty.", new Object[0]);
		}
		
		// In pass-through mode the query text is sent unchanged, and stored procedure parameters
		// are not synchronized against the database definition.
		if (ib.J(dataSource.rr(ET.P),false)) {
		    sql =queryType.p();
		} else {
		    sql = NormalizeQuery(query,param);
            // Procedure parameters are rebuilt from the catalog before the command is created.
            // Positional and named caller values are resolved here.
            if(query.g()==4){
                param = SyncProcedureParameters(sql,param);
            }
		}

		 currentCommand = ais.CreateCommand();
		 currentCommand.CommandText = sql;
		if (query.g()==4) {
			 currentCommand.CommandType = CommandType.StoredProcedure ;
		}
		 // Every command joins the open transaction. Without this the provider rejects commands on
		 // a connection that has a pending transaction.
		 if (this.transaction != null) {
			 currentCommand.Transaction = this.transaction ;
		}
		wL( currentCommand, this.commandTimeout);
        
		if ((param != null) && (param.d() > 0)) {
		    // Procedures and queries flagged by queryType.W() use callable binding with database
		    // definitions. Everything else uses plain binding.
		    if(query.g()==4||queryType.W()){
		        SetCallableParameters( currentCommand,query,param);
		    }else{
		        FillQueryParams( currentCommand,param);
		    }
		}

		// These queries return a wrapper around the prepared, unexecuted command. Execution and
		// reading of output values happen there.
		if ((query.g()==4)||queryType.W()) {
			return new NS( currentCommand, param, this.dataSource, this);
		}

		// Statements with no result structure, or with one of the listed statement kinds, run as
		// non-queries and report affected rows.
		bool isNonResultQuery = (queryType.E() == null||queryType.J()==Sb.w||queryType.J()==Sb.G||queryType.J()==Sb.I||queryType.J()==Sb.D||queryType.J()==Sb.X||queryType.J()==Sb.Y||queryType.J()==Sb.R||queryType.J()==Sb.m||queryType.J()==Sb.o||queryType.J()==Sb.n);
		if (isNonResultQuery) {

			int rowEffected =  currentCommand.ExecuteNonQuery();

			Nv updateLastResultSaveSet = null;
			// Reading back the last inserted row is skipped inside explicit transactions and when
			// auto-commit is off.
			if ((this.isAutoCommit)&&(this.transaction==null)) {
				updateLastResultSaveSet = UpdateLastResultSet(query,param);
			}
		    d("Success executeQuery. RowsAffected: "+rowEffected, aij);
			// An affected-rows result is returned only when no readback result was produced.
			return (updateLastResultSaveSet==null)?new NC(rowEffected):updateLastResultSaveSet;
		} else {
			// executeType is passed straight through as a CommandBehavior bit mask, so 0 means
			// Default.
			DbDataReader dataReader =  currentCommand.ExecuteReader((CommandBehavior)executeType);
			// A null reader is reported as -1 affected rows.
			if (dataReader == null) {
				return(new NC(-1));
			} else {
				d("Success executeQuery.", aij);
				return(new NH(dataReader,queryType.E(),-1, this.dataSource));
			}
		}
	}

	/// <summary>
	/// Provides the single argument method to invoke command.
	/// </summary>
	/// <param name="query">The query information to be executed.</param>
	/// <returns>The response result from command invokation.</returns>
	 public Nv qt ( CT query )  {
		Nv result = null;

 		return(result);
	}

	/// <summary>
	/// Gets information on whether the connection is currently in auto-commit mode.
	/// </summary>
	/// <returns>Returns true if auto-committing is in effect, false otherwise.</returns>
	 public bool wB ()  {
		bool autoCommit = isAutoCommit;
		return autoCommit;
	}

	/// <summary>
	/// Sets the auto-commit mode of the connection.
	/// </summary>
	/// <param name="autoCommit">The boolean flag is entering into.</param>
	 public void qs ( bool autoCommit )  {
		N();
		this.isAutoCommit = autoCommit;
	}

	/// <summary>
	/// Starts a transaction.
	/// </summary>
	 public void wh ()  {
		N();
		d("Invoking beginTransaction. SQL: ", aij);
		transaction = ais.BeginTransaction((IsolationLevel)isolationLevel);
	}

	/// <summary>
	/// Commits current transaction.
	/// </summary>
	 public void we ()  {
		N();
		d("Invoking commitTransaction. SQL: ", aij);
		if (transaction != null) {
			transaction.Commit();
            transaction = null;
		}
	}

	/// <summary>
	/// Rollbacks current transaction.
	/// </summary>
	 public void wZ ()  {
		N();
		d("Invoking rollbackTransaction. SQL: ", aij);
		if (transaction != null) {
			transaction.Rollback();
			transaction = null;
		}
	}

	/// <summary>
	/// Retrieves the current transaction isolation level.
	/// </summary>
	/// <returns>The current transaction isolation level.</returns>
	 public int qj ()  {
		N();
		// Inside a transaction the live level is reported. Otherwise the stored level is reported,
		// which applies to the next wh call.
		int iso = (transaction!=null)?(int)transaction.IsolationLevel:isolationLevel;
		return iso;
	}

	/// <summary>
	/// Sets transaction isolation level.
	/// </summary>
	/// <param name="tiLevel">The transaction isolation level.</param>
	 public void qM ( int tiLevel )  {
		N();
		// The change affects only transactions started later.
		isolationLevel = tiLevel;
	}

	/// <summary>
	/// Gets available table row limitations for given database connection.
	/// </summary>
	/// <returns>The default table row supportings.</returns>
	 public Cu wn ()  {
		// Row limits are loaded once and then cached for this instance.
		if (this.rowLimits == null) {
			rowLimits = LJp.V.O();
		}
		return rowLimits;
	}

	/// <summary>
	/// Adds an SQL command.
	/// </summary>
	/// <param name="command">The command to be added.</param>
	 public void qG ( iS command )  {
	}

	/// <summary>
	/// Gets all of SQL command pool.
	/// </summary>
	/// <returns>The SQL command pool.</returns>
	 public iS wk ()  {

		return null;
	}

	/// <summary>
	/// Return a clone data access layer without any special status.
	/// </summary>
	/// <returns>The new data access layer cloned from exist data access layer.</returns>
	 public iC qA ()  {

		return null;
	}

	/// <summary>
	/// Ensures whether the database connection is opened or not.
	/// </summary>
	 public void N ()  {
	   if (this.ais == null) {
		  throw Nu.i(qI(), "The '{0}' connection is not opened", new Object[]{ qI() });
	   }
	}

	/// <summary>
	/// Gets primary keys for specified tabel.
	/// </summary>
	/// <param name="tableCatalog">The specified table catalog</param>
	/// <param name="tableSchema">The specified table schema</param>
	/// <param name="tableName">The specified table name</param>
	/// <returns>The primary key names.</returns>
	 public virtual 	diu<String> o ( String tableCatalog, String tableSchema, String tableName )  {
		diu<String>pkNames = new diu<String>();
		return pkNames;
	}

	/// <summary>
	/// Creates a SQL command on the appointed connection and executes it.
	/// </summary>
	/// <param name="sql">The SQL command be executed.</param>
	/// <param name="param">The parameters The values of statement's parameters.</param>
	/// <returns>A data reader for the results.</returns>
	 protected internal DbDataReader g ( String sql, CQ param )  {
		DbCommand command = ais.CreateCommand();
		command.CommandText = sql;
		if (transaction != null) {
			command.Transaction = transaction;
		}
		wL(command, commandTimeout);
		FillQueryParams(command, param);
		DbDataReader rr = command.ExecuteReader();
		return rr;
	}

	/// <summary>
	/// To find tables.
	/// </summary>
    /// <param name="catalog">The database name of tables.</param>
    /// <param name="schema">The schema name of tables.</param>
    /// <param name="isBaseTable">Is table or view.</param>
    /// <returns>The composited tables.</returns>
    protected internal virtual Cp[] G ( String catalog, String schema, bool isBaseTable ) {
        // The fourth restriction selects base tables or views. Null catalog or schema values mean
        // no filter.
        NE dr = new NE(this.ais.GetSchema("Tables", new String[] { catalog, schema, null, isBaseTable ? "BASE TABLE" : "VIEW" }));
        return U(dr, catalog, schema, isBaseTable);
    }

    /// <summary>
    /// Gets the property value for check and filter current tables of catalog/schema/table is ok to be a callback parameter.
    /// </summary>
    /// <param name="name">the property name.</param>
    /// <returns>the property value.</returns>
    protected internal String T ( String name ) {
        return dataSource != null ? dataSource.rr(name) : null;
    }

	/// <summary>
	/// Collects catalog information of this database by get all schema information.
	/// </summary>
	/// <param name="dr">Specify the raw data of schemas.</param>
	/// <returns>the catalogs.</returns>
	protected internal 	String[] W ( NE dr )  {
		diu<String>catalogSet = new diu<String>();
		if (dr != null) {
			while (dr.T()) {
				String catalogName = qk(dr);
				// Empty catalog names are skipped. Repeats are removed because the schema rows
				// list one catalog many times.
				if ((!ib.TO(catalogName))&&!catalogSet.Contains(catalogName)) {
					d(ib.dr("CatalogInfo Catalog:{0}", new String[]{catalogName}), aij);
					catalogSet.Add(catalogName);
				}
			}
			dr.b();
		}
		d("Success getCatalogs. CatalogCount:"+catalogSet.m(), aij);
		return catalogSet.R(typeof(String));
	}


	/// <summary>
	/// Collects schema information of this database by get all schema information.
	/// </summary>
	/// <param name="dr">Specify the raw data of schemas.</param>
	/// <param name="expectedCatalog">The name of catalog to be checked.</param>
	/// <returns>the schemas.</returns>
	protected internal 	CC[] b ( NE dr, String expectedCatalog )  {

		diu<CC>schemaList = new diu<CC>();
		if (dr != null) {
			while (dr.T()) {
				CC curSchemaInfo = W(dr, expectedCatalog);
				if (curSchemaInfo != null) {
					bool exists = false;
					for (int i = 0; i < schemaList.m(); i++) {
						CC schInfo = schemaList.Yr(i);
						// Entries are unique by catalog and schema pair. The list is scanned
						// linearly, which is quadratic in the number of schemas.
						if (ib.dk(curSchemaInfo.b(), schInfo.b()) && ib.dk(curSchemaInfo.C(), schInfo.C())) {
							d(ib.dr("SchemaInfo Catalog:{0}, Schema:{1}", new String[]{curSchemaInfo.b(), curSchemaInfo.C()}), aij);
							exists = true;
						}
					}
					if (!exists) {
						schemaList.Add(curSchemaInfo);
					}
				}
			}
			dr.b();
		}
		d("Success getSchemas. SchemaCount:"+schemaList.m(), aij);
		return schemaList.R(typeof(CC));
	}


	/// <summary>
	/// To find tables.
	/// </summary>
	/// <param name="dr">Specify the raw data of tables.</param>
	/// <param name="catalogName">The database name of tables.</param>
	/// <param name="schemaName">The schema name of tables.</param>
	/// <param name="isBaseTable">Is table or not.</param>
	/// <returns>The composited tables.</returns>
	protected internal 	Cp[] U ( NE dr, String catalogName, String schemaName, bool isBaseTable )  {
		d(ib.dr("Invoking getTables({0}, {1}, {2})", new String[]{catalogName,schemaName,isBaseTable.ToString()}), aij);
		diu<Cp>tableList = new diu<Cp>();
		if (dr != null) {
			while (dr.T()) {
				String catalog = qk(dr);
				String schema = qn(dr);
				Cp curTabInfo = Y(dr, catalog, schema, isBaseTable);
				if (curTabInfo != null) {
					d(ib.dr("TableInfo Catalog:{0}, Schema:{1}, Name:{2}", new String[]{curTabInfo.u(), curTabInfo.C(), curTabInfo.d()}), aij);
					tableList.Add(curTabInfo);
				}
			}
			dr.b();
		}
		d("Success getTables. tableCount:"+tableList.m(), aij);
		return(tableList.R(typeof(Cp)));
	}


	/// <summary>
	/// Gets table columns.
	/// </summary>
	/// <param name="dr">Specify the raw data of columns.</param>
	/// <param name="pkNames">The primary key names of the table.</param>
	/// <param name="catalog">The database/catalog name which the table columns belongs to.</param>
	/// <param name="schema">The schema name which the table columns belongs to.</param>
	/// <param name="table">The table name of table which the specified column be belongs to.</param>
	/// <returns>The composited column information.</returns>
	protected internal 	CA[] i ( NE dr, diu<String> pkNames, String catalog, String schema, String table )  {

		diu<CA>columnList = new diu<CA>();
		if (dr != null) {
			while (dr.T()) {
				String dbName = qk(dr) ;
				String schemaName = qn(dr) ;
	   			CA curColumn = r(dr, pkNames, dbName, schemaName,table);
				if (curColumn != null) {
					d(ib.dr("ColumnInfo Name:{0}, Type:{1}, TypeCode:{2}", new String[]{curColumn.E(), curColumn.LT(), String.Concat(curColumn.O())}), aij);
					columnList.Add(curColumn);
				}
			}
			dr.b();
		}
		d("Success getColumns. columnCount:"+columnList.m(), aij);
		return(columnList.R(typeof(CA)));
	}


	/// <summary>
	/// Returns stored procedures information for the given parameters.
	/// </summary>
	/// <param name="dr">The paramter's result information from database.</param>
	/// <param name="catalog">The database/catalog name which the table columns belongs to.</param>
	/// <param name="schemaName">schemaName - The schema name which the table columns belongs to.</param>
	/// <returns>the procedures' information.</returns>
	protected internal 	CJ[] M ( NE dr, String catalog, String schemaName )  {
		diu<CJ>procedureList = new diu<CJ>();
		CJ curSPInfo;
		if (dr != null) {
			while ( dr.T() ) {
				// The catalog argument is replaced for each row by the row's own procedure
				// catalog.
				catalog = qB(dr);
				curSPInfo = U(dr, catalog, schemaName);
				if (curSPInfo != null) {
					d(ib.dr("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", new String[]{curSPInfo.i(), curSPInfo.E(), curSPInfo.p()}), aij);
					procedureList.Add(curSPInfo);
				}
			}
			dr.b();
		}
		d("Success getProcedures. Count:"+procedureList.m(), aij);
		return(procedureList.R(typeof(CJ)));
	}


	/// <summary>
	/// Returns stored procedures parameter information for the given parameters.
	/// </summary>
	/// <param name="dr">The paramter's result information from database.</param>
	/// <param name="catalog">The database/catalog name which the stored procedures' parameter belongs to.</param>
	/// <param name="schemaName">The schema name which the stored procedures' parameter belongs to.</param>
	/// <param name="spName">The name of stored procedure whose parameters are needed.</param>
	/// <returns>the procedures' parameter information.</returns>
	protected internal 	Cr[] o ( NE dr, String catalog, String schemaName, String spName )  {
		diu<Cr>procedureParameterList = new diu<Cr>();

		Cr curParameterInfo;
		if (dr != null) {
			while ( dr.T() ) {
		   		catalog = qB(dr);
		   		curParameterInfo = X(dr, catalog, schemaName, spName);
				if (curParameterInfo != null) {
					d(ib.dr("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}", new String[]{curParameterInfo.p(), curParameterInfo.d(), curParameterInfo.V(), String.Concat(curParameterInfo.W())}), aij);
					procedureParameterList.Add(curParameterInfo);
				}
			}
			dr.b();
		}
		d("Success getProcedureParameters. Count:"+procedureParameterList.m(), aij);
		return(procedureParameterList.R(typeof(Cr)));
	}


	/// <summary>
	/// Returns primary keys for the given parameters.
	/// </summary>
	/// <param name="dr">The paramter's result information from database.</param>
	/// <param name="catalog">The database name which columns/primary key belongs to.</param>
	/// <param name="schemaName">The schema name which columns/primary key belongs to.</param>
	/// <param name="table">The table name which columns/primary key belongs to.</param>
	/// <returns>primary keys collected.</returns>
	protected internal 	diu<String> C ( NE dr, String catalog, String schemaName, String table )  {
		diu<String>primaryKeys = new diu<String>();
		if (dr != null) {
			while ( dr.T() ) {
				String columnName = c(dr, catalog, schemaName, table);

				// Rows without a column name are skipped.
				if (!ib.TO(columnName)) {
					d("PrimaryKey: " +columnName, aij);
					primaryKeys.Add(columnName);
				}
			}
			dr.b();
		}
		d("Success getPrimaryKeys. Count:"+primaryKeys.m(), aij);
		return primaryKeys;
	}


	/// <summary>
	/// Converts the parameter mode name to the parameter mode code.
	/// </summary>
	/// <param name="typeName">The parameter type name.</param>
	/// <returns>The parameter type.</returns>
	protected internal 	int J ( String typeName )  {

		// Same mapping as m, but not virtual, so subclasses overriding m do not change it.
		if (ib.dd("IN",typeName)) {
			return 1;
		} else if (ib.dd("OUT",typeName)) {
			return 4;
		} else if (ib.dd("INOUT",typeName)||ib.dd("IN/OUT",typeName)) {
			return 2;
		} else {
			return 0;
		}
	}



	/// <summary>
	/// Converts sql statement to normal state.
	/// </summary>
	/// <param name="query">The original sql query to be normalized.</param>
	/// <param name="param">The parameters of the query.</param>
	/// <returns>The normalized query or string.</returns>
	private 	String NormalizeQuery ( CT query, CQ param )  {

		String normalizedString = null;

		Qy queryType = query.W();
		d("Invoking normalizeQuery. SQL: "+queryType.p(), aij);

		if (query.g()==4) {
			normalizedString = queryType.p();
			String[] spArr = SQ.K(new QS(normalizedString));
			QG datast = null;
			// A three-part name is catalog.schema.procedure, a two-part name is schema.procedure,
			// and a single part is just the procedure name.
			if (spArr.Length == 3) {
				datast = new QG(spArr[0], spArr[1], spArr[2]);
			} else if (spArr.Length == 2) {
				datast = new QG(null, spArr[0], spArr[1], spArr[1]);
			} else {
				datast = new QG(null, null, spArr[0], spArr[0]);
			}

			AJ sqlStruct = AJ.J();
			sqlStruct.eU(air.rL());
			normalizedString = sqlStruct.en(datast);
		} else if (queryType.O()==null) {
			if (sqlSupport != null) {
				sqlSupport.W(queryType);
			}
			normalizedString = air.rj( queryType);
		} else {
			normalizedString = queryType.p();
		}
		d("Success normalizeQuery. Normalized SQL:"+normalizedString, aij);
		return normalizedString;
	}

	/// <summary>
	/// Fills query parameters on the given statement.
	/// </summary>
	/// <param name="command">The SQL statement with parameters to be filled.</param>
	/// <param name="param">Specify parameters with IN/OUT information and values.</param>
	private 		void FillQueryParams ( DbCommand command, CQ param )  {

		if ((param == null) || (param.d() <= 0))
			return;

		// Set through reflection, because only some provider command types have BindByName. Where
		// it exists, parameters bind by name instead of by position in the collection.
		PropertyInfo propertyInfo = command.GetType().GetProperty("BindByName",BindingFlags.Public |BindingFlags.Instance);
		if (propertyInfo!=null){
 		    propertyInfo.SetValue(command,true,new Object[0]);
		}
		int paramIndex = 0;
		String prefix = air.rI();
		if (!ib.TO(prefix)) {
			prefix = dmr.Q(prefix, 0, 1);
		}

		for (int i = 0; i < param.d(); i++) {
			CH p = param.i(i);
			paramIndex++;
			d(ib.dr("Invoking fillQueryParams. Name:{0}, Value:{1}", new String[]{p.y(), p.K()}), aij);
			DbParameter parameter = command.CreateParameter();
            DbType dbType = air.qZ((DbType)p.S());
            // Unlike L, the value is converted for the declared type, not the provider-mapped one.
            Object d = N(p,(DbType)p.S());
			// Plain query parameters only receive a value for input mode 0. No direction is set
			// here, so every parameter stays input.
			if (p.a() == 0) {
				parameter.Value = (d==null)?DBNull.Value:d;
			}
	        String pn = p.y();
		    if (ib.TO(pn)) {
		         // Unnamed parameters are numbered from 1 in list order. The third unnamed one
		         // with prefix "@" becomes "@p3".
		         pn = prefix+"p"+paramIndex;
		    }
			parameter.ParameterName = pn;
			parameter.DbType = dbType;
			if ((parameter.DbType==DbType.DateTime)&&(air is OH)) {
				((OleDbParameter)parameter).OleDbType = OleDbType.Date;
			}
			command.Parameters.Add(parameter);
		}
	}


	/// <summary>
	/// Fills input parameters on the given statement.
	/// </summary>
	/// <param name="command">The statement to be filled.</param>
	/// <param name="query">The query information to be filled.</param>
	/// <param name="param">The parameters to be provide value for output purpose.</param>
	private 		void SetCallableParameters ( DbCommand command, CT query, CQ param )  {
		if ((param == null) || (param.d() <= 0))
			return;

		PropertyInfo propertyInfo = command.GetType().GetProperty("BindByName",BindingFlags.Public | BindingFlags.Instance);
		if (propertyInfo!=null){
 		    propertyInfo.SetValue(command,true,new Object[0]);
		}
		int paramIndex = 0;
		String prefix = air.rI();
		if (!ib.TO(prefix)) {
			prefix = dmr.Q(prefix, 0, 1);
		}
		// Definitions are read before any parameter is bound, because L uses each definition's
		// name and size.
		Cr[] prInfos = SyncParameterInfo(query,param);
		for (int i = 0; i < param.d(); i++) {
			CH p = param.i(i);
			String name = p.y();
			// The return value is bound in a first pass, so it always takes the first generated
			// index. Some providers expect it at the front of the collection.
			if ("RETURN_VALUE".Equals(name)&&p.a() == 1) {
				paramIndex++;
				DbParameter dbReturnParam = L(command, p, null, paramIndex, prefix);
				dbReturnParam.Direction = ParameterDirection.ReturnValue;
			}
		}
		for (int i = 0; i < param.d(); i++) {
			CH p = param.i(i);
			String name = p.y();
			if ("RETURN_VALUE".Equals(name)&&p.a() == 1) {
				continue;
			}
			paramIndex++;
			// prInfos is indexed by the position in the user list, not by paramIndex. The list
			// from SyncParameterInfo therefore has to hold at least param.d() entries. When that
			// list comes from catalog lookups, a procedure with fewer definitions than user
			// parameters runs past its end.
			L(command, p, prInfos[i], paramIndex, prefix);
		}

	}

	/// <summary>
	/// Converts the parameter value to the value supported by underlying database.
	/// </summary>
	/// <param name="paramValue">The parameter value.</param>
	/// <param name="paramType">The parameter type.</param>
	/// <returns>The underlying database's specific value.</returns>
	protected internal 		Object N ( CH paramValue, DbType paramType )  {
	    
        // A null parameter or a null value passes through as null, which L and FillQueryParams
        // send as DBNull.
        if ((paramValue == null)||(paramValue.R()==null))
            return null;
   	    object param_val = paramValue.R();
   	    // Wrapped values are unwrapped before the provider conversion sees them.
   	    if(param_val is LZ)
   		    param_val = ((LZ)param_val).XJ();
   	    param_val = air.wA(param_val, paramType) ;
	    switch (paramType) {
	    case DbType.Binary:
            {
					// Binary and Object parameters must already be byte arrays after provider
					// conversion. No text conversion is tried.
					if (!(param_val is Byte[])) {
                        throw H("The value of parameter '"+paramValue.y()+"' is not a valid binaray data.");
                    }
					break;
            }
	    case DbType.Object:
            {
					if (!(param_val is Byte[])) {
                        throw H("The value of parameter '"+paramValue.y()+"' is not a valid blob data.");
                    }
					break;
            }
	    case DbType.Boolean:
            {
					if (!(param_val is Boolean)) {
						// Non-boolean values are parsed from their text form, with false as the
						// fallback.
						param_val = ib.J(paramValue.K(),false);
                    }
					break;
            }
	    case DbType.Date:
			case DbType.DateTime:
			break;
	    case DbType.Decimal:
	    case DbType.Double:
            {
					if (!(param_val is double)) {
						String val = paramValue.K();
						// For numeric types an empty text value becomes null rather than zero.
						if (ib.TO(val))
							param_val = null;
						else
							param_val = ib.m(val, 0.0);
                    }
					break;
            }
	    case DbType.Single:
            {
					if (!(param_val is float)) {
						String val = paramValue.K();
						if (ib.TO(val))
							param_val = null;
						else
							param_val = ib.H(val, 0.0f);
                    }
					break;
            }
	    case DbType.Byte:	case DbType.Int16:	case DbType.Int32:
            {
					// Booleans bound to integer types become 1 or 0.
					if (param_val is Boolean) {
						param_val = ((Boolean)param_val)?1:0;
					}else if (!(param_val is int)) {
						String val = paramValue.K();
						if (ib.TO(val))
							param_val = null;
						else
							param_val = ib.S(val, 0);
                    }
					break;
            }
	    case DbType.Int64:
            {
					if (!(param_val is int||param_val is long)) {
						String val = paramValue.K();
						if (ib.TO(val))
							param_val = null;
						else
							param_val = Int64.Parse(val);
                    }
					break;
            }
	    case DbType.Time:
			break;
	    case DbType.String:
             {
				// String parameters always use the text form of the value, not the converted
				// object.
				param_val = paramValue.K();
				break;
             }
	    default:
                 // Types outside this list, for example Guid, are rejected.
                 throw H("Does not support data type: "+paramValue.S()+".");
	   }
	   return param_val;
	}


	/// <summary>
	/// Reads the last inserted row or identity value after a non-result query.
	/// </summary>
	/// <param name="query">The executed query.</param>
	/// <param name="param">The parameters The values of statement's parameters.</param>
	/// <returns>A result set, or null if there is nothing to read.</returns>
	private     Nv UpdateLastResultSet ( CT query, CQ param )  {
		d("Invoking updateLastResultSet. ", aij);
		// The target table is taken from the result structure. When E() is null there is no target
		// table, and no identity column is looked up.
		QG datast = (query.W().E() == null) ? null : query.W().E().It();
		if (query.W().ii() != null) {
			CA[] columns = (datast == null) ? null : I(datast.C(), datast.b(), datast.H());
			String identityColumnName = null;
			for (int i = 0; (columns != null) && (i < columns.Length); i++) {
				if (columns[i].LO()) {
					identityColumnName = columns[i].E();
					break;
				}
			}

			// Identity readback needs both an identity column and SQL from F. F returns null in
			// this class, so only subclasses that override it get this path.
			if (!ib.TO(identityColumnName)) {
				String identityValueSql = F(identityColumnName, datast.C(),datast.b(), datast.H());
				d("getIdentityValueSql: "+identityValueSql, aij);

				if (!ib.TO(identityValueSql)) {
					// The readback reader runs on the same connection and within any current
					// transaction.
					return(new NH(g(identityValueSql, null), 1, this.dataSource));
				}
			}
		}
		else if (query.W().iX() != null) {
		    Gv sqlStruct = query.W().iX();
			AJ sql = AJ.C("Sqlite");
			Gb sqlGenSupport = air.rL() ;
			// The generator is switched by W(true) before building the select. The statement is
			// generated with the "Sqlite" dialect and the configured last-result filter, using the
			// original query's table and condition.
			sqlGenSupport.W(true);
			sql.eU(sqlGenSupport);
			sql.p(new Qb(sql.H()));
			fk.d(query.W(), param, LJp.V.W(Cm.LastResultFilter, new String[0]));
			GC<GO> columList = new GC<GO>();
			columList.Add(new SA());
			sql.S(columList);
			sql.H(sqlStruct.Ik());
			sql.y(sqlStruct.It());
			d("Select SQL: " + sql.a(), aij);

			return (new NH( g(sql.a(), null), 1, this.dataSource));
		}

		return(null);
	}


	/// <summary>
	/// Builds the parameter list of a stored procedure from its database definition and the user defined parameters.
	/// </summary>
	/// <param name="query">The stored procedure name.</param>
	/// <param name="param">the user defined parameters.</param>
	/// <returns>The synchronized parameters.</returns>
	private 	    CQ SyncProcedureParameters ( String query, CQ param )  {
		String catalog = null;
		String schemaName = null;
		String spName = null;

		String[] arr = SQ.K(new QS(query));
		if (arr[0]!=null) catalog = arr[0];
		if (arr[1]!=null) schemaName = arr[1];
		if (arr[2]!=null) spName = arr[2];

		Cr[] spInfos = c(catalog,schemaName,spName);
		bool mustAdd = true;
		if (param != null) {
			Gr<CH> enumerator = param.C();
			try {
				while (enumerator.MoveNext()) {
					CH parameter = enumerator.Current;
					// One named user parameter is enough to switch the whole list from matching by
					// position to matching by name. In that case unnamed parameters are never
					// matched.
					if (!ib.TO(parameter.y())) {
						mustAdd = false;
						break;
					}
				}
			} finally {
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null) {
					disposable.Dispose();
				}
			}
		}
		bool returnAdded = false;
		if (spInfos.Length>0) {
			// The return value only counts as an extra leading entry when the first definition is
			// named RETURN_VALUE and its mode code is 5. Otherwise user parameters line up with
			// definitions one to one.
			returnAdded = ib.dk(spInfos[0].d(),"RETURN_VALUE")&&(spInfos[0].T()==5);
		}
		CQ paramList = new CQ();
		for (int i = 0; i < spInfos.Length; i++) {
			Cr spInfo = spInfos[i];
			Object defaultVal = null;
			// Only mode codes 1 and 2 take a value from the caller. Every other definition is
			// still added, with a null value, so the command carries the full signature in
			// definition order.
			if (spInfo.T()==2||spInfo.T()==1) {
				CH parameter = null;
				if (mustAdd) {
					int posi = i;
					if (returnAdded) {
						posi = i-1;
					}
					// Positional matching: when the procedure's first reported parameter is the
					// return value, definition i takes user parameter i-1. With definitions
					// RETURN_VALUE, @a, @b, @a gets user parameter 0 and @b gets user parameter 1.
					// An index outside the user list gives a null value rather than an error.
					parameter = (param!=null&&posi>=0&&posi<param.d())?param.i(posi):null;
				} else {
				   	parameter = FindParameter(param, spInfo.d());
				}
				defaultVal = parameter==null?null:parameter.R();
			}
			// The rebuilt parameter takes its name and type from the database definition, not from
			// the caller. Caller parameters contribute only their values.
			CH tp = new CH(spInfo.d(),defaultVal);
			tp.K(ToParameterDirection(spInfo.T()));
			tp.O(spInfo.W());
			paramList.Add(tp);
		}
		// A caller-supplied RETURN_VALUE with direction code 1 is appended after the synchronized
		// list. SetCallableParameters later binds it first as the return value.
		CH returnParam = FindParameter(param, "RETURN_VALUE");
		if (returnParam!=null&&(returnParam.a() == 1)) {
			paramList.Add(returnParam);
		}
		return paramList;
	}

	/// <summary>
	/// Finds a parameter by name.
	/// </summary>
	/// <param name="param">The parameters to be searched.</param>
	/// <param name="name">The parameter name.</param>
	/// <returns>The found parameter, or NULL if not found.</returns>
	private 	CH FindParameter ( CQ param, String name )  {
		for (int i = 0; param != null && i < param.d(); i++) {
			CH p = param.i(i);
			if (ib.dk(p.y(), name)) {
				return p;
			}
		}
		return null;
	}

	/// <summary>
	/// Gets the parameter information from cache connection and populates missing to parameters collection.
	/// </summary>
	/// <param name="query">The query to be executed.</param>
	/// <param name="param">The parameter includes all user defined parameters for the specified <see cref="CT" />.</param>
	/// <returns>The final parameter object for the specified <see cref="CT" />.</returns>
	private 		Cr[] SyncParameterInfo ( CT query, CQ param )  {
		if ((param != null) && (param.d() > 0)) {
			String catalog = null;
			String schemaName = null;
		    String spName = null;
		    Qy sqlStruct = query.W();
			if (query.g()==4) {
				String[] arr = SQ.K(new QS(sqlStruct.p()));
				if (arr[0]!=null) catalog = arr[0];
				if (arr[1]!=null) schemaName = arr[1];
				if (arr[2]!=null) spName = arr[2];
			} else if (query.W().iJ()!=null) {
				QG nt = sqlStruct.iJ().It();
				catalog = nt.C();
				schemaName = nt.b();
				spName = nt.H();
			} 
			else if(sqlStruct.@in()!=null)
			{
				QG nt = sqlStruct.@in().It();
				catalog = nt.C();
				schemaName = nt.b();
				spName = nt.H();				
			}
			if (spName != null) {
				return(c(catalog, schemaName, spName));
			}
			// When no procedure name can be derived, an array of nulls the size of the user list
			// is returned. This keeps prInfos[i] valid, and L then works without database size
			// information.
			return (new Cr[param.d()]);
		} else {
			return null;
		}
	}


	/// <summary>
	/// Normalizes the data source with the current configuration.
	/// </summary>
	/// <param name="conn">The orginal data source.</param>
	/// <returns>Returns the normalized datasource.</returns>
	 private Nb NormalizeDataSource ( NZ conn )  {
	    dNk<String,String> sqlProps = new dNk<String,String>();
		diu<String> allKeys = conn.ro();
		dmv<String> keyEnumerator = allKeys.x();
		try {
			while (keyEnumerator.MoveNext()) {
				String key = keyEnumerator.Current;
        	    String value = conn.rr(key);
        	    // Keys are normalized before qv receives the property set.
        	    sqlProps.d(ib.Ts(key), value);
			}
		} finally {
			IDisposable disposable = keyEnumerator as IDisposable;
			if (disposable != null) {
				disposable.Dispose();
			}
		}
	    String compProps = qv(sqlProps);
		dmW datasorueProps = new dmW();
		PutNonNull(datasorueProps, "convertdatetimetogmt", conn.rr("convertdatetimetogmt"));
		PutNonNull(datasorueProps, "DateTimeStringFormat", conn.rr("DateTimeStringFormat"));
        PutNonNull(datasorueProps, "BooleanAsBit", conn.rr("BooleanAsBit"));
        PutNonNull(datasorueProps, "QueryPassthrough", conn.rr(ET.P));
        PutNonNull(datasorueProps, "ignoretypeerrors", conn.rr("ignoretypeerrors"));
        // The composed connection properties replace the cache connection setting. The command
        // timeout is carried over from "cachecommandtimeout".
        PutNonNull(datasorueProps, Nf.u, compProps);
        PutNonNull(datasorueProps,Nf.W,conn.rr("cachecommandtimeout"));

		return (new NW(datasorueProps,dataSource.rD()));
	}

	/// <summary>
	/// Puts a non-null value.
	/// </summary>
	/// <param name="args">The source hashtable.</param>
	/// <param name="key">The key to be putten.</param>
	/// <param name="value">The value to be putten.</param>
	private static void PutNonNull ( dmW args, String key, String value )  {
		// Keys are stored lowercase. A null value removes an existing key instead of storing null.
		String keyLowerCase = key.ToLower();
		if (value == null) {
			if (args.ContainsKey(keyLowerCase))
				args.C(keyLowerCase);
		} else {
		args.H( keyLowerCase, value);
		}
	}



	/// <summary>
	/// Creates the data access exception for the given message.
	/// </summary>
	/// <param name="msg">The exception message.</param>
	/// <returns>The exception.</returns>
	protected internal 	LC H ( String msg )  {
		LC ex = new LC(qI() + "DataAccess", msg);
        return ex;
	}

	/// <summary>
	/// Writes a debug message into logger file.
	/// </summary>
	/// <param name="msg">The message to be put into log file.</param>
	/// <param name="level">The log level.</param>
	protected internal 	void d ( String msg, int level )  {
		if (this.traceSetting != null) {
  		    this.traceSetting.k(level, "", "[RealDB:" + qI() + "] " + msg);
		}
	}

	/// <summary>
	/// Converts object to specified base type value.
	/// </summary>
	/// <param name="obj">The object to be converted.</param>
	/// <param name="defVal">The default value if object is null.</param>
	/// <returns>The value if converting successfully, or return defVal.</returns>
	public static int V (Object obj, int defVal) {
		// DBNull counts as missing, so DBNull gives defVal. Other values that do not convert
		// throw.
		return ((obj != null)&&(obj!=DBNull.Value)) ? Convert.ToInt32(obj) :defVal;
	}

	/// <summary>
	/// Converts object to specified base type value.
	/// </summary>
	/// <param name="obj">The object to be converted.</param>
	/// <param name="defVal">The default value if object is null.</param>
	/// <returns>The value if converting successfully, or return defVal.</returns>
	public static bool z (Object obj, bool defVal) {
		return ((obj != null)&&(obj!=DBNull.Value)) ? Convert.ToBoolean(obj) : defVal;
	}

	/// <summary>
	/// Converts object to specified base type value.
	/// </summary>
	/// <param name="obj">The object to be converted.</param>
	/// <param name="defVal">The default value if object is null.</param>
	/// <returns>The value if converting successfully, or return defVal.</returns>
	public static String cL (Object obj, String defVal) {
		return ((obj != null)&&(obj!=DBNull.Value)) ? Convert.ToString(obj) : defVal;
	}

	/// <summary>
    /// Gets the name of data type indicated by a special key
	/// </summary>
	/// <param name="type">the type key</param>
	/// <returns>the name of data type</returns>
	public static String E(int type)
	{
		String returnTypeName;
		switch (type)
		{
			case (int)DbType.Binary:
				returnTypeName = "binary";
				break;
			case (int)DbType.Boolean:
				returnTypeName = "boolean";
			break;
			case (int)DbType.Date:
				returnTypeName = "date";
			break;
			case (int)DbType.DateTime:
				returnTypeName = "datetime";
			break;
			case (int)DbType.Decimal:
				returnTypeName = "decimal";
			break;
			case (int)DbType.Double:
				returnTypeName = "double";
			break;
			case (int)DbType.Byte:
				returnTypeName = "tinyint";
			break;
			case (int)DbType.Int16:
				returnTypeName = "smallint";
			break;
			case (int)DbType.Int32:
				returnTypeName = "integer";
			break;
			case (int)DbType.Int64:
				returnTypeName = "bigint";
			break;
			case (int)DbType.Single:
				returnTypeName = "float";
			break;
			case (int)DbType.String:
				returnTypeName = "string";
			break;
			case (int)DbType.Time:
				returnTypeName = "time";
			break;
			case (int)DbType.Object:
				returnTypeName = "object";
			break;
			// Unlisted types give an empty name, not null.
			default:
				returnTypeName = "";
			break;
		}
		return returnTypeName;
	}


	/// <summary>
	/// Converts the procedure parameter mode to the parameter direction type.
	/// </summary>
	/// <param name="paramType">The procedure parameter mode to be converted.</param>
	/// <returns>The parameter direction type.</returns>
	private static int ToParameterDirection ( int paramType )  {
		// Procedure mode 5 (the return value) maps to output direction 1, like mode 4. Unknown
		// modes fall back to input.
		if (paramType == 1) {
			return 0;
		} else if (paramType == 2) {
			return 2;
		} else if ((paramType == 4)||(paramType == 5)) {
			return 1;
		} else {
			return 0;
		}
	}



}
}
