using System;
using System.Data;
using System.Data.Common;
using ODataClient;

namespace System.Data.CData.APIServer {
/// <summary>
/// Wraps the connection's commit and rollback. The open flag allows exactly one Commit or Rollback.
/// </summary>
public class APIServerTransaction : DbTransaction {
  private APIServerConnection connection;
  private bool open;
  private IsolationLevel isolationLevel;

  /// <summary>
  /// Defaults to ReadCommitted, the level used when BeginTransaction runs with transactions
  /// disabled.
  /// </summary>
  public APIServerTransaction(APIServerConnection connection) : this(connection, System.Data.IsolationLevel.ReadCommitted) {
  }

  public APIServerTransaction(APIServerConnection connection, IsolationLevel isolationLevel) {
    this.connection = connection;
    this.open = true;
    this.isolationLevel = isolationLevel;
  }

	/// <summary>
	/// Returns System.Data.IsolationLevel, which is the current transaction's isolation level.
	/// </summary>
  public override IsolationLevel IsolationLevel {
    get {
      return this.isolationLevel;
    }
  }

	/// <summary>
	/// Permanently saves all changes since the start of the transaction or last Commit/Rollback. 
	/// </summary>
  public override void Commit() {
    if (!open) {
      throw new InvalidOperationException(MessageFormatter.Format("Transaction has already been committed or is not pending", new object[0]));
    }
    // With a null connection, the transaction is only marked finished.
    if (this.connection != null) {
      this.connection.CommitTransaction();
    }
    // This is set only after CommitTransaction returns. If the commit throws, the transaction
    // stays open, so a retry is possible and Dispose will try a rollback.
    this.open = false;
  }

	/// <summary>
	/// Undoes all changes since the start of the transaction or last Commit/Rollback. 
	/// </summary>
  public override void Rollback() {
    if (!open) {
      throw new InvalidOperationException(MessageFormatter.Format("Transaction has already been committed or is not pending", new object[0]));
    }
    if (this.connection != null) {
      this.connection.RollbackTransaction();
    }
    // As with Commit, a failed rollback leaves the transaction open.
    this.open = false;
  }

	/// <summary>
	/// Returns System.Data.IDbConnection, which is the APIServerConnection the APIServerTransaction is running on.
	/// </summary>
  override protected DbConnection DbConnection {
    get {
      return this.connection;
    }
  }

	/// <summary>
	/// Returns the APIServerConnection the APIServerTransaction is running on.
	/// </summary>
  public new APIServerConnection Connection {
    get {
      return this.connection;
    }
  }

	/// <summary>
	/// Release transaction when disposed. 
	/// </summary>
  override protected void Dispose(bool disposing) {
    if (disposing) {      
      // Only a transaction that is still pending is rolled back. Disposing after Commit or
      // Rollback does nothing.
      if (open && null != Connection) {
        Rollback();
      }
    }
  }
}
}
