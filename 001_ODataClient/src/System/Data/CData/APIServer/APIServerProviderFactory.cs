using System;
using System.Data.Common;
using ZenraRa;

namespace System.Data.CData.APIServer {
/// <summary>
/// Creates the provider's ADO.NET objects. The broker loads it by its type name and creates it
/// with its public parameterless constructor; the connection hands out the one Instance.
/// </summary>
public sealed class APIServerProviderFactory : DbProviderFactory {
  public static readonly APIServerProviderFactory Instance = new APIServerProviderFactory();

  public APIServerProviderFactory() {
  }

  public override DbConnection CreateConnection() {
    return new APIServerConnection();
  }

  public override DbCommand CreateCommand() {
    return new APIServerCommand();
  }

  public override DbCommandBuilder CreateCommandBuilder() {
    return new APIServerCommandBuilder();
  }

  public override DbConnectionStringBuilder CreateConnectionStringBuilder() {
    return new APIServerConnectionStringBuilder();
  }

  public override DbDataAdapter CreateDataAdapter() {
    return new APIServerDataAdapter();
  }

  public override DbParameter CreateParameter() {
    return new APIServerParameter();
  }
}
}
