/*
 * Answers schema queries with rowsets of a fixed shape. Each public method binds its call
 * parameters by position or by name, calls connection.sM, Ir, IL or qG, and turns each item into
 * one row whose values line up with a column set from LCG.V. Table listings go through
 * BuildTableRowset and BuildTableRows, table-info listings through BuildTableInfoRows, and column
 * listings through BuildColumnRows with ToProviderType and GetColumnFlags. Foreign-key listings
 * read referencing columns through the nested ReferenceColumns loader. Some methods return a
 * column set with no rows or one fixed row, N runs a statement taken from its first parameter, and
 * the static fields hold procedure and parameter names, type values and the ProviderTypes table.
 */
using SQLBroker;
namespace syleto
{
  using System;

  /// <summary>
  /// Builds the schema result sets the client asks for by stored-procedure name, and runs
  /// statements sent through the execute path. Every rowset handler throws CodedReason with code 20 when
  /// anything inside it fails, so callers see one error kind.
  /// </summary>
  internal sealed class CatalogProcedures
  {
    /// <summary>
    /// Binds a schema and a table type, then hands them to BuildTableRowset with no table-name
    /// pattern. A parameter whose name ib.TO accepts is bound by position: index 0 is the schema,
    /// index 1 the table type, and later indexes are ignored. Any other parameter is matched by
    /// name through dmr.u. Assignments happen in array order, so when a positional and a named
    /// parameter fill the same slot, the later one wins.
    /// </summary>
    public static LSA O(LvL connection, LQr[] parameters, System.DateTime timestamp, QG catalog)
    {
      string schemaName = null;
      string tableType = null;
      for (int index = 0; index < parameters.Length; index++)
      {
        string name = parameters[index].q;
        if (ib.TO(name))
        {
          if (index == 0)
          {
            schemaName = (string)parameters[index].Y;
          }
          else if (index == 1)
          {
            tableType = (string)parameters[index].Y;
          }
        }
        else
        {
          if (dmr.u(name, dco))
          {
            schemaName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, u))
          {
            tableType = (string)parameters[index].Y;
          }
        }
      }
      // The value of catalog.C() becomes the catalog value written into every row that
      // BuildTableRowset produces.
      LSA result = BuildTableRowset(connection, catalog.C(), null, schemaName, tableType, timestamp);
      return result;
    }

    /// <summary>
    /// Only a parameter whose name matches V through dmr.u is read, and it becomes the table type.
    /// There is no positional binding here. The pattern and schema are passed to BuildTableRowset
    /// as null, so its schema filter and LCJ.a both start from null.
    /// </summary>
    public static LSA i(LvL connection, LQr[] parameters, System.DateTime timestamp, QG catalog)
    {
      string tableNamePattern = null;
      string schemaName = null;
      string tableType = null;
      for (int index = 0; index < parameters.Length; index++)
      {
        string name = parameters[index].q;
        if (dmr.u(name, V))
          tableType = (string)parameters[index].Y;
      }

      LSA result = BuildTableRowset(connection, catalog.C(), tableNamePattern, schemaName, tableType, timestamp);
      return result;
    }

    public static LSA a(LvL connection, LQr[] parameters, System.DateTime timestamp, QG catalog)
    {
      string tableNamePattern = null;
      string schemaName = null;
      string tableType = null;
      for (int index = 0; index < parameters.Length; index++)
      {
        string name = parameters[index].q;
        if (ib.TO(name))
        {
          if (index == 0)
          {
            tableNamePattern = (string)parameters[index].Y;
          }
          else if (index == 1)
          {
            schemaName = (string)parameters[index].Y;
          }
          else if (index == 2)
          {
            tableType = (string)parameters[index].Y;
          }
        }
        else
        {
          if (dmr.u(name, r))
          {
            tableNamePattern = (string)parameters[index].Y;
          }
          else if (dmr.u(name, I))
          {
            schemaName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, V))
          {
            tableType = (string)parameters[index].Y;
          }
        }
      }
      LSA result = BuildTableRowset(connection, catalog.C(), tableNamePattern, schemaName, tableType, timestamp);
      return result;
    }

    /// <summary>
    /// Produces the table rowset shared by O, i and a. It takes the column set from LCG.V(LCG.N,
    /// null) and the schema list from connection.sM(null). For each schema kept by the schema
    /// filter, it turns the Ir listing (tables) and the IL listing (views), narrowed by the
    /// pattern, into rows through BuildTableRows. A null tableType lists both kinds, and "table" or
    /// "view" (compared with dmr.u) lists one kind. Any other value lists nothing, which gives
    /// columns with no rows.
    /// </summary>
    private static LSA BuildTableRowset(LvL connection, string catalogName, string tableNamePattern, string schemaName, string tableType, System.DateTime timestamp)
    {
      dmL columns, rows, tableRows, viewRows;
      CC[] schemas;
      LCJ pattern;
      CC schema;
      string currentSchema;
      mX tables;
      dmL tableData;
      System.Exception error;
      mX views;
      dmL viewData;
      CC viewSchema;
      LSA result;
      try
      {
        // Column setup is inside the outer try, so a failure here ends as CodedReason 20 instead
        // of escaping as its own exception type.
        columns = LCG.V(LCG.N, null);
        rows = new dmL();
        tableRows = new dmL();
        viewRows = new dmL();
        schemas = connection.sM(null);
        // The pattern is built once for all schemas. Only when its k is nonzero are tables and
        // views narrowed through J.
        pattern = LCJ.a(tableNamePattern);
        if (tableType == null)
        {
          foreach (CC item in schemas)
          {
            schema = item;
            // When the caller gave a schema, only that schema is visited and its name is written
            // into each row. An empty schema argument visits every schema, and each row carries
            // its own schema's name.
            currentSchema = schemaName;
            if (ib.TO(currentSchema))
            {
              currentSchema = schema.C();
            }
            if (!ib.dk(currentSchema, schema.C()))
              continue;
            // Each schema's table listing and view listing have their own try blocks. A failure in
            // one is stored in error and the loop moves on, so the other listing and later schemas
            // still add rows, and that failure is not rethrown.
            try
            {
              // In this branch the listing is requested with schema.C(), while rows are labelled
              // with currentSchema.
              tables = new mX(connection.Ir(null, schema.C()));
              if (pattern.k != 0)
              {
                tables.J(pattern.k, pattern.U);
              }
              tableData = BuildTableRows(tables, catalogName, currentSchema, timestamp);
              tableRows.O(tableData);
            }
            catch (System.Exception ex)
            {
              error = ex;
            }

            try
            {
              views = new mX(connection.IL(null, schema.C()));
              if (pattern.k != 0)
              {
                views.J(pattern.k, pattern.U);
              }
              viewData = BuildTableRows(views, catalogName, currentSchema, timestamp);
              viewRows.O(viewData);
            }
            catch (System.Exception ex)
            {
              error = ex;
            }
          }
        }
        else if (dmr.u(tableType, "table"))
        {
          foreach (var item in schemas)
          {
            schema = item;
            currentSchema = schemaName;
            if (ib.TO(currentSchema))
            {
              currentSchema = schema.C();
            }
            if (!ib.dk(currentSchema, schema.C()))
              continue;
            // Here the listing call sits outside the inner try, so a failure while listing one
            // schema's tables ends the whole call through the outer catch. In the null-type branch
            // such a failure is caught per schema. The listing is requested with currentSchema
            // rather than schema.C().
            tables = new mX(connection.Ir(null, currentSchema));
            if (pattern.k != 0)
            {
              tables.J(pattern.k, pattern.U);
            }
            try
            {
              tableData = BuildTableRows(tables, catalogName, currentSchema, timestamp);
              tableRows.O(tableData);
            }
            catch (System.Exception ex)
            {
              error = ex;
            }
          }
        }
        else if (dmr.u(tableType, "view"))
        {
          foreach (CC item in schemas)
          {
            viewSchema = item;
            currentSchema = schemaName;
            if (ib.TO(currentSchema))
            {
              currentSchema = viewSchema.C();
            }
            if (!ib.dk(currentSchema, viewSchema.C()))
              continue;
            // As in the "table" branch, a failure in IL for one schema reaches the outer catch and
            // aborts the rowset.
            views = new mX(connection.IL(null, currentSchema));
            if (pattern.k != 0)
            {
              views.J(pattern.k, pattern.U);
            }
            try
            {
              viewData = BuildTableRows(views, catalogName, currentSchema, timestamp);
              viewRows.O(viewData);
            }
            catch (System.Exception ex)
            {
              error = ex;
            }
          }
        }
        // viewRows goes to rows.O before tableRows in every branch, including the two where one of
        // them stays empty.
        rows.O(viewRows);
        rows.O(tableRows);
        result = new LSO(columns, rows);
      }
      catch (System.Exception ex)
      {
        error = ex;
        // Any failure that reaches here, such as column setup or schema listing, becomes an CodedReason
        // with code 20.
        throw new CodedReason(20, dHQ.R(error));
      }

      return result;
    }

    /// <summary>
    /// Lists foreign-key rows whose referenced table is the given primary table. Parameters bind by
    /// position 0 to 4 (primary table, primary schema, foreign table, foreign schema, foreign
    /// catalog) or by the names C, dcp, L, dcq and f. primaryTableName selects rows, and
    /// foreignTableName, through LCJ.a, narrows which tables are scanned.
    /// </summary>
    public static LSA i(LvL connection, LQr[] parameters, QG catalog)
    {
      string primaryTableName = null;
      string primarySchemaName = null;
      string foreignTableName = null;
      string foreignSchemaName = null;
      string foreignCatalogName = null;
      for (int index = 0; index < parameters.Length; index++)
      {
        string name = parameters[index].q;
        if (ib.TO(name))
        {
          if (index == 0)
          {
            primaryTableName = (string)parameters[index].Y;
          }
          else if (index == 1)
          {
            primarySchemaName = (string)parameters[index].Y;
          }
          else if (index == 2)
          {
            foreignTableName = (string)parameters[index].Y;
          }
          else if (index == 3)
          {
            foreignSchemaName = (string)parameters[index].Y;
          }
          else if (index == 4)
          {
            foreignCatalogName = (string)parameters[index].Y;
          }
        }
        else
        {
          if (dmr.u(name, L))
          {
            foreignTableName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, dcq))
          {
            foreignSchemaName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, f))
          {
            foreignCatalogName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, dcp))
          {
            primarySchemaName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, C))
          {
            primaryTableName = (string)parameters[index].Y;
          }
        }
      }
      // When ib.TO accepts primaryTableName, the call stops with CodedReason 20 before any catalog
      // work. The message is built from the procedure name S and the parameter name C.
      if (ib.TO(primaryTableName))
      {
        throw new CodedReason(20, CommonResource.MissingParameter(S, C));
      }
      try
      {
        dmL columns = LCG.V(LCG.u, null);
        dmL rows = new dmL();
        // Tables are listed with Ir(null, null) and narrowed by the foreign-table pattern. No IL
        // listing is taken here, unlike p.
        mX tables = new mX(connection.Ir(null, null));
        LCJ pattern = LCJ.a(foreignTableName);
        if (pattern.k != 0)
        {
          tables.J(pattern.k, pattern.U);
        }
        for (int index = 0; index < tables.V(); index++)
        {
          string tableName = tables.p(index).d();
          // ReferenceColumns.Load keeps only columns that are required or that carry a reference.
          // A reference without a dot makes it throw, and the catch below turns that into
          // CodedReason 20.
          ES tableColumns = CatalogProcedures.ReferenceColumns.Load(connection, tableName);
          for (int columnIndex = 0; columnIndex < tableColumns.V(); columnIndex++)
          {
            CA column = ((EH<CA>)tableColumns).p(columnIndex);
            string reference = column.Lg();
            // A required column with no reference is loaded but skipped here, so only referencing
            // columns can produce rows.
            bool hasReference = !ib.TO(reference);
            if (hasReference)
            {
              // Each row holds 18 values in the layout that E and p also build. In order: catalog
              // and column.N(), the referenced table and column, two nulls, catalog and column.N()
              // again, column.K() and column.E(), two nulls, the constant 1, two "NO ACTION"
              // strings, the two generated key names and the constant 3. A change here should be
              // repeated in the other two methods.
              dmL row = new dmL();
              row.Add((object)catalog.C());
              row.Add((object)column.N());
              string referencedTable = column.i(rn);
              // The row is started before this check. When dmr.u finds that the referenced table
              // does not match primaryTableName, continue drops the partial row and moves to the
              // next column.
              if (!dmr.u(referencedTable, primaryTableName))
                continue;
              row.Add((object)referencedTable);
              row.Add((object)column.i(rr));
              row.Add((object)null);
              row.Add((object)null);
              row.Add((object)catalog.C());
              row.Add((object)column.N());
              row.Add((object)column.K());
              row.Add((object)column.E());
              row.Add((object)null);
              row.Add((object)null);
              row.Add((object)1);
              row.Add((object)"NO ACTION");
              row.Add((object)"NO ACTION");
              // Key names are joined from parts. If column.i(rn) gives "Customers", column.i(rr)
              // gives "Id", K() gives "Orders" and E() gives "CustomerId", the names are
              // "PK_Customers_Id" and "FK_Orders_Customers_CustomerId". A null part adds nothing
              // under C# string concatenation.
              string primaryKeyName = "PK_" + column.i(rn) + "_" + column.i(rr);
              string foreignKeyName = "FK_" + column.K() + "_" + column.i(rn) + "_" + column.E();
              row.Add((object)primaryKeyName);
              row.Add((object)foreignKeyName);
              row.Add((object)3);
              rows.Add((object)row);
            }
          }
        }
        LSA result = new LSO(columns, rows);
        return result;
      }
      catch (System.Exception ex)
      {
        throw new CodedReason(20, dHQ.R(ex));
      }
    }

    /// <summary>
    /// Lists the references that leave one foreign table. Parameters bind by position 0 to 4
    /// (foreign table, foreign schema, primary table, primary schema, primary catalog) or by the
    /// names D, B, G, x and K.
    /// </summary>
    public static LSA E(LvL connection, LQr[] parameters, QG catalog)
    {
      string foreignTableName = null;
      string foreignSchemaName = null;
      string primaryTableName = null;
      string primarySchemaName = null;
      string primaryCatalogName = null;
      for (int index = 0; index < parameters.Length; index++)
      {
        string name = parameters[index].q;
        if (ib.TO(name))
        {
          if (index == 0)
          {
            foreignTableName = (string)parameters[index].Y;
          }
          else if (index == 1)
          {
            foreignSchemaName = (string)parameters[index].Y;
          }
          else if (index == 2)
          {
            primaryTableName = (string)parameters[index].Y;
          }
          else if (index == 3)
          {
            primarySchemaName = (string)parameters[index].Y;
          }
          else if (index == 4)
          {
            primaryCatalogName = (string)parameters[index].Y;
          }
        }
        else
        {
          if (dmr.u(name, D))
          {
            foreignTableName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, B))
          {
            foreignSchemaName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, G))
          {
            primaryTableName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, x))
          {
            primarySchemaName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, K))
          {
            primaryCatalogName = (string)parameters[index].Y;
          }
        }
      }
      // When ib.TO accepts foreignTableName, the call fails with CodedReason 20, and the message
      // is built from procedure name q and parameter name D.
      if (ib.TO(foreignTableName))
      {
        throw new CodedReason(20, CommonResource.MissingParameter(q, D));
      }
      try
      {
        dmL columns = LCG.V(LCG.u, null);
        dmL rows = new dmL();
        // No table listing is taken here. Only the columns of foreignTableName are loaded, and the
        // name is passed as given with no pattern handling.
        ES tableColumns = CatalogProcedures.ReferenceColumns.Load(connection, foreignTableName);
        for (int index = 0; index < ((EH<CA>)tableColumns).V(); index++)
        {
          CA column = ((EH<CA>)tableColumns).p(index);
          string reference = column.Lg();
          bool hasReference = !ib.TO(reference);
          if (hasReference)
          {
            // The full 18-value row is built before the primary-table filter below decides whether
            // to keep it.
            dmL row = new dmL();
            row.Add((object)catalog.C());
            row.Add((object)column.N());
            row.Add((object)column.i(rn));
            row.Add((object)column.i(rr));
            row.Add((object)null);
            row.Add((object)null);
            row.Add((object)catalog.C());
            row.Add((object)column.N());
            row.Add((object)column.K());
            row.Add((object)column.E());
            row.Add((object)null);
            row.Add((object)null);
            row.Add((object)1);
            row.Add((object)"NO ACTION");
            row.Add((object)"NO ACTION");
            string primaryKeyName = "PK_" + column.i(rn) + "_" + column.i(rr);
            string foreignKeyName = "FK_" + column.K() + "_" + column.i(rn) + "_" + column.E();
            row.Add((object)primaryKeyName);
            row.Add((object)foreignKeyName);
            row.Add((object)3);
            string referencedTable = column.i(rn);
            // The filter on the primary table only applies when a primary table name was given.
            // Without one every reference from the table is returned.
            if (ib.TO(primaryTableName))
            {
              rows.Add((object)row);
            }
            else if (dmr.u(referencedTable, primaryTableName))
            {
              rows.Add((object)row);
            }
          }
        }
        LSA result = new LSO(columns, rows);
        return result;
      }
      catch (System.Exception ex)
      {
        throw new CodedReason(20, dHQ.R(ex));
      }
    }

    /// <summary>
    /// Scans tables and views together and adds a row for each referencing column it finds, using
    /// the same 18-value layout as i and E. Parameters bind by position 0 to 3 (primary schema,
    /// primary catalog, foreign schema, foreign catalog) or by the names j, dcs, nW and Z.
    /// </summary>
    public static LSA p(LvL connection, LQr[] parameters, QG catalog)
    {
      string primarySchemaName = null;
      string primaryCatalogName = null;
      string foreignSchemaName = null;
      string foreignCatalogName = null;
      for (int index = 0; index < parameters.Length; index++)
      {
        string name = parameters[index].q;
        if (ib.TO(name))
        {
          if (index == 0)
          {
            primarySchemaName = (string)parameters[index].Y;
          }
          else if (index == 1)
          {
            primaryCatalogName = (string)parameters[index].Y;
          }
          else if (index == 2)
          {
            foreignSchemaName = (string)parameters[index].Y;
          }
          else if (index == 3)
          {
            foreignCatalogName = (string)parameters[index].Y;
          }
        }
        else
        {
          if (dmr.u(name, j))
          {
            foreignCatalogName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, dcs))
          {
            foreignSchemaName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, nW))
          {
            primaryCatalogName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, Z))
          {
            primarySchemaName = (string)parameters[index].Y;
          }
        }
      }
      try
      {
        dmL columns = LCG.V(LCG.u, null);
        dmL rows = new dmL();
        Cp[] tables = connection.Ir(null, null);
        Cp[] views = connection.IL(null, null);
        // The Ir and IL listings are copied into one list so that a single loop handles both.
        // Tables come first, then views.
        dmi<Cp> allTables = new dmi<Cp>();
        foreach (Cp table in tables)
        {
          allTables.Add(table);
        }

        foreach (Cp table in views)
        {
          allTables.Add(table);
        }

        // Every listed name is passed to ReferenceColumns.Load, so one table or view with a
        // reference lacking a dot makes the whole call fail with CodedReason 20.
        for (int index = 0; index < allTables.u(); index++)
        {
          string tableName = allTables.a(index).d();
          ES tableColumns = CatalogProcedures.ReferenceColumns.Load(connection, tableName);
          for (int columnIndex = 0; columnIndex < ((EH<CA>)tableColumns).V(); columnIndex++)
          {
            CA column = ((EH<CA>)tableColumns).p(columnIndex);
            string reference = column.Lg();
            bool hasReference = !ib.TO(reference);
            if (hasReference)
            {
              dmL row = new dmL();
              row.Add((object)catalog.C());
              row.Add((object)column.N());
              row.Add((object)column.i(rn));
              row.Add((object)column.i(rr));
              row.Add((object)null);
              row.Add((object)null);
              row.Add((object)catalog.C());
              row.Add((object)column.N());
              row.Add((object)column.K());
              row.Add((object)column.E());
              row.Add((object)null);
              row.Add((object)null);
              row.Add((object)1);
              row.Add((object)"NO ACTION");
              row.Add((object)"NO ACTION");
              string primaryKeyName = "PK_" + column.i(rn) + "_" + column.i(rr);
              string foreignKeyName = "FK_" + column.K() + "_" + column.i(rn) + "_" + column.E();
              row.Add((object)primaryKeyName);
              row.Add((object)foreignKeyName);
              row.Add((object)3);
              rows.Add((object)row);
            }
          }
        }
        LSA result = new LSO(columns, rows);
        return result;
      }
      catch (System.Exception ex)
      {
        throw new CodedReason(20, dHQ.R(ex));
      }
    }

    /// <summary>
    /// Returns the LCG.F column set with no rows. The parameterless E returns the same shape.
    /// </summary>
    public static LSA i()
    {
      dmL columns = LCG.V(LCG.F, null);
      dmL rows = new dmL();

      LSA result = new LSO(columns, rows);
      return result;
    }

    /// <summary>
    /// Same as the parameterless i: the LCG.F column set and zero rows.
    /// </summary>
    public static LSA E()
    {
      dmL columns = LCG.V(LCG.F, null);
      dmL rows = new dmL();

      LSA result = new LSO(columns, rows);
      return result;
    }

    /// <summary>
    /// Returns exactly one row, holding the two values "Y" and "dbo", under the LCG.E column set.
    /// </summary>
    public static LSA p()
    {
      dmL columns = LCG.V(LCG.E, null);
      dmL rows = new dmL();
      dmL row = new dmL();
      row.Add((object)"Y");
      row.Add((object)"dbo");
      rows.Add((object)row);
      LSA result = new LSO(columns, rows);
      return result;
    }

    /// <summary>
    /// Builds one row per entry, in array order, holding the entry's p value followed by a null. An
    /// empty array gives no rows. Length is read directly, so entries must not be null.
    /// </summary>
    public static LSA i(LSQ[] entries)
    {
      dmL columns = LCG.V(LCG.S, null);
      dmL rows = new dmL();

      for (int index = 0; index < entries.Length; index++)
      {
        dmL row = new dmL();
        row.Add((object)entries[index].p);
        row.Add((object)null);
        rows.Add((object)row);
      }

      LSA result = new LSO(columns, rows);
      return result;
    }

    /// <summary>
    /// Builds table-info rows for tables and views that match a required name pattern. Binding is
    /// by position 0 to 2 or by the names nt, np and nu. is64Bit only changes two numeric values in
    /// each row that BuildTableInfoRows builds.
    /// </summary>
    public static LSA d(LvL connection, LQr[] parameters, QG catalog, bool is64Bit)
    {
      dmL columns = LCG.V(LCG.X, null);
      dmL rows = new dmL();

      string tableNamePattern = null;
      string schemaName = null;
      string tableType = null;
      for (int index = 0; index < parameters.Length; index++)
      {
        string name = parameters[index].q;
        if (ib.TO(name))
        {
          if (index == 0)
          {
            tableNamePattern = (string)parameters[index].Y;
          }
          else if (index == 1)
          {
            schemaName = (string)parameters[index].Y;
          }
          else if (index == 2)
          {
            tableType = (string)parameters[index].Y;
          }
        }
        else
        {
          if (dmr.u(name, nt))
          {
            tableNamePattern = (string)parameters[index].Y;
          }
          else if (dmr.u(name, np))
          {
            schemaName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, nu))
          {
            tableType = (string)parameters[index].Y;
          }
        }
      }
      // The pattern is mandatory here. When ib.TO accepts it, CodedReason 20 is thrown with a
      // message built from nV and nt.
      if (ib.TO(tableNamePattern))
      {
        throw new CodedReason(20, CommonResource.MissingParameter(nV, nt));
      }
      try
      {
        dmL tableRows = new dmL();
        dmL viewRows = new dmL();
        CC[] schemas = connection.sM(null);
        if (tableType == null)
        {
          foreach (CC schema in schemas)
          {
            string currentSchema = schemaName;
            if (ib.TO(currentSchema))
            {
              currentSchema = schema.C();
            }
            // As in BuildTableRowset, a given schema limits which schemas are visited. ib.dk
            // decides the match; schemas it rejects are skipped entirely.
            if (!ib.dk(currentSchema, schema.C()))
              continue;
            mX tables = new mX(connection.Ir(null, schema.C()));
            // The pattern is rebuilt for each schema from the same text, so every visited schema
            // is filtered the same way.
            LCJ pattern = LCJ.a(tableNamePattern);
            if (pattern.k != 0)
            {
              tables.J(pattern.k, pattern.U);
            }
            // A failure while building one schema's rows is discarded without being stored, so
            // that schema adds nothing. Failures in sM, Ir or IL sit outside these inner blocks
            // and abort the call through the outer catch.
            try
            {
              dmL tableData = BuildTableInfoRows(tables, currentSchema, catalog, is64Bit);
              tableRows.O(tableData);
            }
            catch (System.Exception ex)
            {
            }
            mX views = new mX(connection.IL(null, schema.C()));
            if (pattern.k != 0)
            {
              views.J(pattern.k, pattern.U);
            }
            try
            {
              dmL viewData = BuildTableInfoRows(views, currentSchema, catalog, is64Bit);
              viewRows.O(viewData);
            }
            catch (System.Exception ex)
            {
            }
          }
        }
        else if (dmr.u(tableType, "table"))
        {
          foreach (CC schema in schemas)
          {
            string currentSchema = schemaName;
            if (ib.TO(currentSchema))
            {
              currentSchema = schema.C();
            }
            if (!ib.dk(currentSchema, schema.C()))
              continue;
            mX tables = new mX(connection.Ir(null, schema.C()));
            LCJ pattern = LCJ.a(tableNamePattern);
            if (pattern.k != 0)
            {
              tables.J(pattern.k, pattern.U);
            }
            try
            {
              dmL tableData = BuildTableInfoRows(tables, currentSchema, catalog, is64Bit);
              tableRows.O(tableData);
            }
            catch (System.Exception ex)
            {
            }
          }
        }
        else if (dmr.u(tableType, "view"))
        {
          foreach (var schema in schemas)
          {
            string currentSchema = schemaName;
            if (ib.TO(currentSchema))
            {
              currentSchema = schema.C();
            }
            if (!ib.dk(currentSchema, schema.C()))
              continue;
            mX views = new mX(connection.IL(null, schema.C()));
            LCJ pattern = LCJ.a(tableNamePattern);
            if (pattern.k != 0)
            {
              views.J(pattern.k, pattern.U);
            }
            try
            {
              dmL viewData = BuildTableInfoRows(views, currentSchema, catalog, is64Bit);
              viewRows.O(viewData);
            }
            catch (System.Exception ex)
            {
            }
          }
        }
        // As in BuildTableRowset, view rows go to rows.O before table rows.
        rows.O(viewRows);
        rows.O(tableRows);
      }
      catch (System.Exception ex)
      {
        throw new CodedReason(20, dHQ.R(ex));
      }
      LSA result = new LSO(columns, rows);
      return result;
    }

    /// <summary>
    /// Returns the LCG.J column set with no rows.
    /// </summary>
    public static LSA J()
    {
      dmL columns = LCG.V(LCG.J, null);
      dmL rows = new dmL();

      LSA result = new LSO(columns, rows);
      return result;
    }

    /// <summary>
    /// Describes the columns of one table. Parameters bind by position 0 to 2 (table, schema,
    /// column) or by the names nL, na and nf. The table name is required.
    /// </summary>
    public static LSA E(LvL connection, LQN settings, LQr[] parameters, QG catalog)
    {
      dmL columns = LCG.V(LCG.G, null);
      dmL rows = new dmL();
      string tableName = null;
      string schemaName = null;
      string columnName = null;
      for (int index = 0; index < parameters.Length; index++)
      {
        string name = parameters[index].q;
        if (ib.TO(name))
        {
          if (index == 0)
          {
            tableName = (string)parameters[index].Y;
          }
          else if (index == 1)
          {
            schemaName = (string)parameters[index].Y;
          }
          else if (index == 2)
          {
            columnName = (string)parameters[index].Y;
          }
        }
        else
        {
          if (dmr.u(name, nL))
          {
            tableName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, na))
          {
            schemaName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, nf))
          {
            columnName = (string)parameters[index].Y;
          }
        }
      }
      // When ib.TO accepts tableName, the call fails with CodedReason 20, and the message is built
      // from nO and nL.
      if (ib.TO(tableName))
      {
        throw new CodedReason(20, CommonResource.MissingParameter(nO, nL));
      }
      try
      {
        // BuildColumnRows returns its own list, which replaces the empty one created above.
        // schemaName is passed as given, including null, and becomes the schema value in every
        // row.
        rows = BuildColumnRows(tableName, catalog.C(), schemaName, connection, settings);
      }
      catch (System.Exception ex)
      {
        throw new CodedReason(20, dHQ.R(ex));
      }
      LSA result = new LSO(columns, rows);
      return result;
    }

    /// <summary>
    /// Describes the columns of all listed tables and views. Binding is by position 0 and 1 or by
    /// the names na and nf.
    /// </summary>
    public static LSA p(LvL connection, LQN settings, LQr[] parameters, QG catalog)
    {
      dmL columns = LCG.V(LCG.G, null);
      dmL rows = new dmL();
      string schemaName = null;
      string columnName = null;
      for (int index = 0; index < parameters.Length; index++)
      {
        string name = parameters[index].q;
        if (ib.TO(name))
        {
          if (index == 0)
          {
            schemaName = (string)parameters[index].Y;
          }
          else if (index == 1)
          {
            columnName = (string)parameters[index].Y;
          }
        }
        else
        {
          if (dmr.u(name, na))
          {
            schemaName = (string)parameters[index].Y;
          }
          else if (dmr.u(name, nf))
          {
            columnName = (string)parameters[index].Y;
          }
        }
      }
      try
      {
        // The Ir listing and then the IL listing are both passed to tables.C, and the loop then
        // walks the result by index.
        mX tables = new mX();
        tables.C(new mX(connection.Ir(null, null)));
        tables.C(new mX(connection.IL(null, null)));
        for (int index = 0; index < tables.V(); index++)
        {
          string tableName = tables.p(index).d();
          string currentSchema = schemaName;
          // A given schema keeps only the tables in that schema, as in BuildTableRowset.
          if (ib.TO(currentSchema))
          {
            currentSchema = tables.p(index).C();
          }
          if (!ib.dk(currentSchema, tables.p(index).C()))
            continue;
          // currentSchema is written into each row as the schema value, and BuildColumnRows also
          // passes it to qG for that table.
          rows.O(BuildColumnRows(tableName, catalog.C(), currentSchema, connection, settings));
        }
      }
      catch (System.Exception ex)
      {
        throw new CodedReason(20, dHQ.R(ex));
      }
      LSA result = new LSO(columns, rows);
      return result;
    }

    /// <summary>
    /// Runs a statement sent through the execute path. parameters[0] holds the SQL text,
    /// parameters[1] is read as a string, and each parameter from index 2 on becomes a named
    /// argument built from its name and value. When parameters is null or empty, nothing runs and
    /// the result has no columns and no rows.
    /// </summary>
    public static LSA N(LSE session, LvL connection, LQr[] parameters, long handle)
    {
      string sql;
      Qy statement;
      string setting;
      AJ converter;
      CQ arguments;
      string definitions;
      int index;
      string name;
      object value;
      CH argument;
      Nv data;
      LSA result;
      if (parameters != null && parameters.Length >= 1)
      {
        try
        {
          sql = (string)parameters[0].Y;
          // Qy.i parses the text with TdsServer.L. When the parsed statement's E() is not null,
          // that value is converted by the AJ built from LJp.V.W((Cm)29) and parsed again with
          // Qy.J, so the statement that runs is the converted one.
          statement = Qy.i(sql, (Xu)TdsServer.L);
          if (statement.E() != null)
          {
            setting = LJp.V.W((Cm)29);
            converter = AJ.C(setting);
            sql = converter.eM(statement.E());
            statement = Qy.J(sql);
          }
          arguments = new CQ();
          if (parameters.Length >= 2)
          {
            definitions = (string)parameters[1].Y;
            // Arguments start at index 2 because indexes 0 and 1 hold the SQL text and the
            // definitions string. With exactly two parameters the argument list stays empty.
            for (index = 2; index < parameters.Length; ++index)
            {
              name = parameters[index].q;
              value = parameters[index].Y;
              argument = new CH(name, value);
              arguments.Add(argument);
            }
          }
          // qs receives the statement, the arguments and 0. Its data, statement.E() and the
          // caller's handle together form the LSp result.
          data = connection.qs(statement, arguments, 0);
          result = new LSp(statement.E(), data, handle);
        }
        catch (System.Exception ex)
        {
          // Parse, cast and execution failures all surface as CodedReason 20. For example, a first
          // parameter whose value is not a string fails its cast here.
          throw new CodedReason(20, dHQ.R(ex));
        }
      }
      else
      {
        // The empty result is built from two fresh lists, so no column set from LCG.V is involved.
        result = new LSO(new dmL(), new dmL());
      }
      return result;
    }

    /// <summary>
    /// Builds one 42-value row per column returned by connection.qG for the given schema and table.
    /// Every row has the same length whatever the type, because each branch below adds the same
    /// number of values in each of its cases. settings supplies three of the values for text
    /// columns.
    /// </summary>
    private static dmL BuildColumnRows(string tableName, string catalogName, string schemaName, LvL connection, LQN settings)
    {
      dmL rows = new dmL();
      ES columns = new ES(connection.qG(null, schemaName, tableName));
      for (int index = 0; index < columns.V(); index++)
      {
        CA column = columns.a(index);
        dmL row = new dmL();
        row.Add((Object)catalogName);
        row.Add((Object)schemaName);
        row.Add((Object)column.K());
        row.Add((Object)column.E());
        row.Add((Object)null);
        row.Add((Object)null);
        // The ordinal is written as text, one more than column.f(): a value of 0 gives "1".
        row.Add((Object)(column.f() + 1).ToString());
        row.Add((Object)0);
        row.Add((Object)null);
        // Nullability is the negation of column.Ld(). It feeds both the flag value and the 1-or-0
        // value that follows it.
        bool nullable = !column.Ld();
        bool writable = column.LE();
        // For a writable, nullable column, GetColumnFlags gives 4 | 32 = 36.
        row.Add((Object)GetColumnFlags(writable, nullable));
        if (nullable)
        {
          row.Add((Object)1);
        }
        else
        {
          row.Add((Object)0);
        }
        // The column's O() code is mapped through ToProviderType, and every branch below compares
        // against the result. Any code that ToProviderType does not list is reported as
        // TypeWString.
        int type = ToProviderType(column.O());
        row.Add((Object)type);
        row.Add((Object)null);
        if (type == TypeWString)
        {
          // Text columns report g() and twice that value, so a length of 50 gives 50 and 100.
          // Boolean columns report 1 and 1, and other types report two nulls.
          int length = column.g();
          row.Add((Object)length);
          row.Add((Object)(length * 2));
        }
        else if (type == TypeBoolean)
        {
          row.Add((Object)1);
          row.Add((Object)1);
        }
        else
        {
          row.Add((Object)null);
          row.Add((Object)null);
        }

        // Int64 and Int32 report their fixed precisions 19 and 10 with a null scale. Numeric takes
        // its precision from x() and its scale from Lf(). Other types add two nulls.
        if (type == TypeInt64)
        {
          row.Add((Object)Int64Precision);
          row.Add((Object)null);
        }
        else if (type == TypeInt32)
        {
          row.Add((Object)Int32Precision);
          row.Add((Object)null);
        }
        else if (type == TypeNumeric)
        {
          int precision = column.x();
          int scale = column.Lf();
          row.Add((Object)precision);
          row.Add((Object)scale);
        }
        else
        {
          row.Add((Object)null);
          row.Add((Object)null);
        }

        // Only TypeTimestamp adds DateTimePrecision, which is 3. Every other type gets null in
        // this slot.
        if (type == TypeTimestamp)
        {
          row.Add((Object)DateTimePrecision);
        }
        else
        {
          row.Add((Object)null);
        }

        row.Add((Object)null);
        row.Add((Object)null);
        row.Add((Object)null);
        row.Add((Object)null);
        row.Add((Object)null);
        // For text columns this value and two in the later block come from settings, not from the
        // column, so every text column in a call carries the same three values.
        if (type == TypeWString)
        {
          row.Add((Object)settings.d());
        }
        else
        {
          row.Add((Object)null);
        }

        row.Add((Object)null);
        row.Add((Object)null);
        row.Add((Object)null);
        row.Add((Object)null);
        // Both cases add four values. The non-text case writes 52 in the third position where text
        // columns write settings.E().
        if (type == TypeWString)
        {
          row.Add((Object)settings.f());
          row.Add((Object)196609);
          row.Add((Object)settings.E());
          row.Add((Object)38735446068L);
        }
        else
        {
          row.Add((Object)null);
          row.Add((Object)null);
          row.Add((Object)52);
          row.Add((Object)null);
        }

        row.Add((Object)0);
        row.Add((Object)null);
        row.Add((Object)null);
        row.Add((Object)null);
        row.Add((Object)null);
        row.Add((Object)null);
        row.Add((Object)null);
        row.Add((Object)null);
        row.Add((Object)0);
        row.Add((Object)0);
        rows.Add((Object)row);
      }

      dmL result = rows;
      return result;
    }

    /// <summary>
    /// Lists provider-type rows from ProviderTypes, filtered by the parameters named nB and nG.
    /// Each is read through ib.S with 0 as the second argument, and a value of 0 disables that
    /// filter. If both are nonzero, x() and a() must both match; if one is nonzero, only that one
    /// must match. If neither is nonzero, all 12 entries come back in table order. Parameters
    /// matching neither name are ignored.
    /// </summary>
    public static LSA E(LQr[] parameters)
    {
      int dataType = 0;
      int bestMatch = 0;
      dmL columns = LCG.V(LCG.D, null);
      dmL rows = new dmL();

      try
      {
        for (int index = 0; index < parameters.Length; index++)
        {
          string name = parameters[index].q;
          if (dmr.u(name, nB))
          {
            // A value that is not a string fails the cast here and becomes CodedReason 20 through
            // the catch below.
            dataType = ib.S((string)parameters[index].Y, 0);
          }
          else if (dmr.u(name, nG))
          {
            bestMatch = ib.S((string)parameters[index].Y, 0);
          }
        }
        for (int index = 0; index < ProviderTypes.Length; index++)
        {
          if (dataType != 0 && bestMatch != 0)
          {
            if (ProviderTypes[index].x() == dataType && ProviderTypes[index].a() == bestMatch)
            {
              // rows receives what ProviderTypes[index].O() returns, one item per matching entry.
              rows.Add((Object)ProviderTypes[index].O());
            }
          }
          else
          {
            if (dataType != 0)
            {
              if (ProviderTypes[index].x() == dataType)
              {
                rows.Add((Object)ProviderTypes[index].O());
              }
            }
            else
            {
              if (bestMatch != 0)
              {
                if (ProviderTypes[index].a() == bestMatch)
                {
                  rows.Add((Object)ProviderTypes[index].O());
                }
              }
              else
              {
                rows.Add((Object)ProviderTypes[index].O());
              }
            }
          }
        }
      }
      catch (System.Exception ex)
      {
        throw new CodedReason(20, dHQ.R(ex));
      }
      LSA result = new LSO(columns, rows);
      return result;
    }

    /// <summary>
    /// Returns the LCG.dcm column set with no rows.
    /// </summary>
    public static LSA W()
    {
      dmL columns = LCG.V(LCG.dcm, null);
      dmL rows = new dmL();

      LSA result = new LSO(columns, rows);
      return result;
    }

    /// <summary>
    /// Combines two bits: writable sets 4 and nullable sets 32. Writable but not nullable gives 4,
    /// both give 36, and neither gives 0.
    /// </summary>
    private static int GetColumnFlags(bool writable, bool nullable)
    {
      int flags = 0;
      int result;
      if (writable)
      {
        flags |= 4;
      }
      if (nullable)
      {
        flags |= 32;
      }
      result = flags;
      return result;
    }

    /// <summary>
    /// Maps a column type code to one of the Type fields. Codes 5, 6 and 17 all give TypeTimestamp,
    /// and 16 or any unlisted code gives TypeWString. Input and output numbers differ: code 3 gives
    /// TypeBoolean (11), while code 11 gives TypeInt32 (3).
    /// </summary>
    private static int ToProviderType(int code)
    {
      int result;
      if (code == 16)
      {
        result = TypeWString;
      }
      else if (code == 11)
      {
        result = TypeInt32;
      }
      else if (code == 12)
      {
        result = TypeInt64;
      }
      else if (code == 3)
      {
        result = TypeBoolean;
      }
      else if (code == 15)
      {
        result = TypeSingle;
      }
      else if (code == 8)
      {
        result = TypeDouble;
      }
      else if (code == 7)
      {
        result = TypeNumeric;
      }
      else if (code == 5 || code == 6)
      {
        result = TypeTimestamp;
      }
      else if (code == 17)
      {
        result = TypeTimestamp;
      }
      else
      {
        result = TypeWString;
      }

      return result;
    }

    /// <summary>
    /// Turns each listed table into a 9-value row. The row holds the given catalog and schema, the
    /// table's d() and f(), three nulls, the timestamp passed in, and a final null. Every row in a
    /// call carries that same timestamp.
    /// </summary>
    private static dmL BuildTableRows(mX tables, string catalogName, string schemaName, System.DateTime timestamp)
    {
      dmL rows = new dmL();

      // A null list yields an empty row list rather than an error.
      if (tables != null)
      {
        for (int index = 0; index < tables.V(); index++)
        {
          Cp table = tables.p(index);
          dmL row = new dmL();
          row.Add((object)catalogName);
          row.Add((object)schemaName);
          row.Add((object)table.d());
          row.Add((object)table.f());
          row.Add((object)null);
          row.Add((object)null);
          row.Add((object)null);
          row.Add((object)timestamp);
          row.Add((object)null);
          rows.Add((object)row);
        }
      }

      dmL result = rows;
      return result;
    }

    /// <summary>
    /// Turns each listed table into a 15-value row. In order: catalog.C(), the schema, the table's
    /// d() and f(), a null, two 1s, a pair chosen by is64Bit (21 and 8 when true, 19 and 4 when
    /// false), three 0s, two nulls and a final 0. A null list yields no rows.
    /// </summary>
    private static dmL BuildTableInfoRows(mX tables, string schemaName, QG catalog, bool is64Bit)
    {
      dmL rows = new dmL();

      if (tables != null)
      {
        for (int index = 0; index < tables.V(); index++)
        {
          Cp table = tables.i(index);
          dmL row = new dmL();
          row.Add((object)catalog.C());
          row.Add((object)schemaName);
          row.Add((object)table.d());
          row.Add((object)table.f());
          row.Add((object)null);
          row.Add((object)1);
          row.Add((object)1);
          if (is64Bit)
          {
            row.Add((object)21);
            row.Add((object)8);
          }
          else
          {
            row.Add((object)19);
            row.Add((object)4);
          }

          row.Add((object)0);
          row.Add((object)0);
          row.Add((object)0);
          row.Add((object)null);
          row.Add((object)null);
          row.Add((object)0);
          rows.Add((object)row);
        }
      }

      dmL result = rows;
      return result;
    }

    public static string dcn = "sp_tables";
    public static string n = "sp_tables_rowset";
    public static string r = "@table_name";
    public static string I = "@table_schema";
    public static string V = "@table_type";
    public static string t = "sp_tables_rowset2";
    public static string dco = "@table_schema";
    public static string u = "@table_type";
    public static string S = "sp_foreign_keys_rowset";
    public static string C = "@pk_table_name";
    public static string dcp = "@pk_table_schema";
    public static string L = "@foreignkey_tab_name";
    public static string dcq = "@foreignkey_tab_schema";
    public static string f = "@foreignkey_tab_catalog";
    public static string q = "sp_foreign_keys_rowset2";
    public static string Y = "sp_foreign_keys_rowset;2";
    public static string D = "@foreignkey_tab_name";
    public static string B = "@foreignkey_tab_schema";
    public static string G = "@pk_table_name";
    public static string x = "@pk_table_schema";
    public static string K = "@pk_table_catalog";
    public static string m = "sp_foreign_keys_rowset3";
    public static string dcr = "sp_foreign_keys_rowset;3";
    public static string dcs = "@foreignkey_tab_schema";
    public static string j = "@foreignkey_tab_catalog";
    public static string Z = "@pk_table_schema";
    public static string nW = "@pk_table_catalog";
    public static string nn = "sp_catalogs_rowset2";
    public static string nr = "sp_catalogs_rowset";
    public static string nI = "sp_tables_info_90_rowset";
    public static string nV = "sp_tables_info_90_rowset_64";
    public static string nt = "@table_name";
    public static string np = "@table_schema";
    public static string nu = "@table_type";
    public static string nS = "sp_indexes_100_rowset";
    public static string nC = "sp_indexes_100_rowset2";
    public static string nO = "sp_columns_100_rowset";
    public static string nL = "@table_name";
    public static string na = "@table_schema";
    public static string nf = "@column_name";
    public static string nq = "sp_columns_100_rowset2";
    public static string nY = "sp_table_statistics2_rowset";
    public static string nD = "sp_provider_types_100_rowset";
    public static string nB = "@data_type";
    public static string nG = "@best_match";
    public static string nx = "sp_check_constbytable_rowset";
    public static string nK = "@table_name";
    public static string nm = "@table_schema";
    public static string nH = "@constraint_name";
    public static string nE = "@constraint_schema";
    public static string nj = "sp_reset_connection";
    public static string nZ = "sp_getschemalock";
    public static string rW = "sp_releaseschemalock";
    /// <summary>
    /// rn and rr are the keys passed to column.i to read a reference's table and column. They also
    /// feed the generated key names.
    /// </summary>
    public static string rn = "ReferencedTableName";
    public static string rr = "ReferencedColumnName";
    public static string rI = "sp_executesql";

    /// <summary>
    /// Type values returned by ToProviderType and used in ProviderTypes. Each has a distinct value,
    /// which BuildColumnRows relies on when it branches with ==.
    /// </summary>
    private static int TypeWString = 130;
    private static int TypeInt32 = 3;
    private static int TypeInt64 = 20;
    private static int TypeBoolean = 11;
    private static int TypeSingle = 4;
    private static int TypeDouble = 5;
    private static int TypeNumeric = 131;
    private static int TypeTimestamp = 135;
    /// <summary>
    /// Fixed precisions written by BuildColumnRows: 10 for TypeInt32, 19 for TypeInt64 and 3 for
    /// TypeTimestamp.
    /// </summary>
    private static int Int32Precision = 10;
    private static int Int64Precision = 19;
    private static int DateTimePrecision = 3;

    /// <summary>
    /// Twelve entries that E(LQr[]) filters and emits in this order; four use TypeTimestamp and two
    /// use TypeNumeric. Static field initializers run in textual order, so this table must stay
    /// below the Type fields. Placed above them, it would read them while they are still 0.
    /// </summary>
    private static LCr[] ProviderTypes = new LCr[]
    {
      new LCr("nvarchar", TypeWString, 4000, "N'", "'", "max length", 1, 0, 4, -1, 0, 0, "nvarchar", -1, -1, null, null, null, 0, 1, 0),
      new LCr("int", TypeInt32, 10, null, null, null, 1, 0, 3, 0, 1, 1, "int", -1, -1, null, null, null, 0, 1, 1),
      new LCr("bigint", TypeInt64, 19, null, null, null, 1, 0, 3, 0, 1, 1, "bigint", -1, -1, null, null, null, 0, 1, 1),
      new LCr("bit", TypeBoolean, 1, null, null, null, 1, 0, 3, -1, 0, 0, "bit", -1, -1, null, null, null, 0, 1, 1),
      new LCr("real", TypeSingle, 7, null, null, null, 1, 0, 3, 0, 0, 0, "real", -1, -1, null, null, null, 0, 1, 1),
      new LCr("float", TypeDouble, 15, null, null, null, 1, 0, 3, 0, 0, 0, "real", -1, -1, null, null, null, 0, 1, 1),
      new LCr("decimal", TypeNumeric, 38, null, null, "precision,scale", 1, 0, 3, 0, 1, 1, "decimal", 0, 38, null, null, null, 0, 0, 1),
      new LCr("numeric", TypeNumeric, 38, null, null, "precision,scale", 1, 0, 3, 0, 1, 1, "numeric", 0, 38, null, null, null, 0, 1, 1),
      new LCr("date", TypeTimestamp, 10, "'", "'", null, 1, 0, 4, -1, 0, 0, "date", -1, -1, null, null, null, 0, 0, 1),
      new LCr("samlldatetime", TypeTimestamp, 16, "'", "'", null, 1, 0, 4, -1, 0, 0, "samlldatetime", -1, -1, null, null, null, 0, 0, 1),
      new LCr("datetime2", TypeTimestamp, 27, "'", "'", "scale", 1, 0, 4, -1, 0, 0, "datetime2", 0, 7, null, null, null, 0, 1, 1),
      new LCr("datetime", TypeTimestamp, 23, "'", "'", null, 1, 0, 4, -1, 0, 0, "datetime", -1, -1, null, null, null, 0, 0, 1)
    };

    /// <summary>
    /// Loads the columns of one table that the foreign-key methods need: those where Ld() is true
    /// or that carry a reference.
    /// </summary>
    private static class ReferenceColumns
    {
      public static ES Load(LvL connection, string tableName)
      {
        // qG is called with a null schema, so only the table name selects the columns.
        ES columns = new ES(connection.qG(null, null, tableName));
        diu<CA> result = new diu<CA>();
        for (int index = 0; index < columns.V(); index++)
        {
          CA column = columns.a(index);
          bool isRequired = column.Ld();
          string reference = column.Lg();
          bool hasReference = !ib.TO(reference);
          // A reference must contain a dot: "Customers.Id" passes and "Customers" throws. The
          // check runs before the column is added, so one bad reference aborts the whole load and
          // no partial list is returned.
          if (hasReference && reference.IndexOf('.') == -1)
          {
            throw ResourceMessages.CreateError("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[] { reference });
          }
          if (isRequired || hasReference)
          {
            result.Add(column);
          }
        }
        return new ES(result.R(typeof(CA)));
      }
    }
  }
}
