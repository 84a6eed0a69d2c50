using System;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.APIServer {
/// <summary>
/// Fills DataSets through an APIServerCommand and sends their changes back through the commands
/// an APIServerCommandBuilder makes; RowUpdating is raised before each row is sent.
/// </summary>
public class APIServerDataAdapter : DbDataAdapter {
  public event RowUpdatingEventHandler RowUpdating;

  public APIServerDataAdapter() {
  }

  public APIServerDataAdapter(APIServerCommand selectCommand) {
    SelectCommand = selectCommand;
  }

  public APIServerDataAdapter(string selectCommandText, APIServerConnection connection) : this(new APIServerCommand(selectCommandText, connection)) {
  }

  public APIServerDataAdapter(string selectCommandText, string connectionString) : this(selectCommandText, new APIServerConnection(connectionString)) {
  }

  public new APIServerCommand SelectCommand {
    get { return (APIServerCommand)base.SelectCommand; }
    set { base.SelectCommand = value; }
  }

  protected override void OnRowUpdating(RowUpdatingEventArgs value) {
    if (RowUpdating != null) {
      RowUpdating(this, value);
    }
  }
}
}
