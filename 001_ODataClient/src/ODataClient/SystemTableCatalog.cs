/*
 * Holds built-in script text for system tables, grouped by server name, in a static table that the
 * static constructor fills once. ForServer creates a catalog for one server, and GetScript,
 * HasScript and GetScriptNames answer lookups against that server's scripts. Names are upper-cased
 * both when stored and when looked up, so lookups ignore case. ODataCommandBase is an abstract
 * DbCommand that holds a reader and leaves parameter derivation and SQL parsing to derived
 * commands.
 */
using System;
using System.Data.Common;

namespace ODataClient {
  internal class SystemTableCatalog {
    /// <summary>
    /// Maps upper-cased server names to that server's script-name-to-script map; only the static
    /// constructor adds entries.
    /// </summary>
    private static readonly KeyedTypeMap<string, KeyedTypeMap<string, string>> serverScripts;
    /// <summary>
    /// Starts as an empty map, so a catalog for an unknown server has no scripts; ForServer assigns
    /// it when the server is known.
    /// </summary>
    private KeyedTypeMap<string, string> scripts;
    /// <summary>
    /// Private, so catalogs come only from ForServer or ForApiServer.
    /// </summary>
    private SystemTableCatalog() {
      scripts = new KeyedTypeMap<string, string>();
    }

    public string GetScript(string name) {
      var script = (string)null;
      // A null or empty name returns null rather than throwing.
      if(string.IsNullOrEmpty(name))
        return script;     
      // Upper-casing lets "sys_tables.rsd" match the stored key "SYS_TABLES.RSD".
      var key = name.ToUpper();
      if(scripts.ContainsKey(key))
        script = scripts.c(key);
      
      return script;
    }

    public bool HasScript(string name) {
      // Goes through GetScript, so null, empty or unknown names all give false.
      return this.GetScript(name) != null;
    }

    public string[] GetScriptNames() {
      var enumerator = scripts.s();
      // The array is sized before enumeration, and i marks the next slot to fill.
      var names = new string[scripts.y()];
      var i = 0;
      while(enumerator.JS())
        names[i++] = (string)enumerator.JK();
      return names;
    }

    public static SystemTableCatalog ForApiServer() {
      // "APIServer" upper-cases to "APISERVER", the same key the static constructor stores.
      return ForServer("APIServer") ;
    }

    public static SystemTableCatalog ForServer(string server) {
      // A null server throws NullReferenceException here, before any lookup.
      var key = server.ToUpper();
      var catalog = new SystemTableCatalog();
      // An unknown server leaves the catalog with its empty map instead of failing.
      if(serverScripts.ContainsKey(key))
        catalog.scripts = serverScripts.c(key);
      
      return catalog;
    }

    static SystemTableCatalog() {
      serverScripts = new KeyedTypeMap<string, KeyedTypeMap<string, string>>();
      var apiServer = new KeyedTypeMap<string, string>();
      // The server key is upper-cased so that ForServer's upper-cased lookup finds it.
      serverScripts.u("APIServer".ToUpper(), apiServer);
      // Script keys are already upper case, which GetScript's upper-cased lookup needs.
      apiServer.u("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that you can use to test a connection.\">  </rsb:info>    <rsb:set attr=\"_input.prefix\" value=\"odata\"/>  <rsb:call op=\"apiserveradoTestConnection\"  in=\"_input\">  </rsb:call></rsb:script>");
      apiServer.u("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified OData service. Normally you do not use this table directly. It is used when you access data from custom lists.\">    <attr name=\"Id\" desc=\"Name of the item being passed in.\" key=\"true\" />    <input name=\"*\" desc=\"Input varies depending on the table.\" />  </rsb:info>  <rsb:script method=\"GET\">    <rsb:call op=\"apiserveradoExecuteSearch\" in=\"_input\">      <rsb:push/>    </rsb:call>  </rsb:script>  <rsb:script method=\"MERGE\">    <rsb:call op=\"apiserveradoExecuteUpdate\" input=\"_input\">      <rsb:push />    </rsb:call>  </rsb:script>  <rsb:script method=\"POST\">    <rsb:call op=\"apiserveradoExecuteInsert\" input=\"_input\">     <rsb:push />    </rsb:call>  </rsb:script>  <rsb:script method=\"DELETE\">    <rsb:call op=\"apiserveradoExecuteDelete\" input=\"_input\">      <rsb:push />    </rsb:call>    </rsb:script></rsb:script>");
      apiServer.u("SYS_DISCONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Disconnect\" description=\"This is a system table that you can use to close a connection.\">  </rsb:info>    <rsb:call op=\"odataadoDisconnect\"/>  </rsb:script>");
      apiServer.u("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_tablecolumns\" description=\"This script lists the table columns.\">      <attr name=\"ColumnName\" desc=\"The name of the column.\" />    <attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" />    <attr name=\"SystemDataType\" desc=\"The data type of the column.\" />    <attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" />    <attr name=\"Description\" desc=\"The description of the column.\" />    <input name=\"TableName\" desc=\"The name of the table to describe.\" />  </rsb:info>  <rsb:set attr=\"global.TableName\" value=\"[_input.TableName]\" />  <rsb:call op=\"apiserveradoListColumns\" in=\"global\" >    <rsb:push />  </rsb:call></rsb:script>");
      apiServer.u("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_tables\" description=\"This lists the available tables.\">  <attr name=\"Id\" />  <attr name=\"SchemaName\" />  <attr name=\"CatalogName\" />  <attr name=\"Type\" />  <attr name=\"TableName\" desc=\"The name of the table.\" />  </rsb:info>     <rsb:call op=\"apiserveradoListTables\" in=\"_input\">     <rsb:push/>   </rsb:call></rsb:script>");
      apiServer.u("SYS_VIEWS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_views\" description=\"This lists the views (called TableName) available.\">    <attr name=\"TableName\" desc=\"The name of the view.\" />  </rsb:info>  </rsb:script>");
    }
  }

  /// <summary>
  /// Derived commands supply parameter derivation and SQL parsing on top of DbCommand.
  /// </summary>
  public abstract class ODataCommandBase : DbCommand {
    /// <summary>
    /// Internal field for the reader that belongs to this command.
    /// </summary>
    internal DbDataReader Reader;
    /// <summary>
    /// Each derived command builds its own ParameterList.
    /// </summary>
    internal abstract ParameterList DeriveParameters();
    /// <summary>
    /// Returns the SqlParser a derived command uses for the given SQL text.
    /// </summary>
    internal abstract SqlParser GetSqlParser(string sql);
  }
}
