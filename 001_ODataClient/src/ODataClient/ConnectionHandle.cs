using System;
using System.Collections.Generic;
using System.Globalization;

namespace ODataClient {
	/// <summary>
	/// The state under one connection: the settings set on it (GetProperty gives null for a setting
	/// never set), whether it is open, the ConnectionCore the operations read the settings from,
	/// the connection its log goes to, and the transaction request that DoTask carries out.
	/// </summary>
	internal class ConnectionHandle {
		private Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private ConnectionCore core = new ConnectionCore();
		private bool open = false;
		private ProviderConnectionBase log = null;
		private int pendingIsolationLevel = -1;
		private int isolationLevel = -1;

		public object GetProperty(string name) {
			object value;
			return properties.TryGetValue(name, out value) ? value : null;
		}

		public void SetProperty(string name, object value) {
			properties[name] = value;
			core.Set(name, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		public ConnectionCore GetCore() {
			return core;
		}

		public bool IsOpen() {
			return open;
		}

		public void Open() {
			open = true;
		}

		public void Close() {
			open = false;
			pendingIsolationLevel = -1;
			isolationLevel = -1;
		}

		/// <summary>
		/// The Timeout setting in seconds; 60 when it is not set or not a number.
		/// </summary>
		public int GetTimeout() {
			return StringUtil.F(core.GetString("Timeout"), 60);
		}

		public void SetLog(ProviderConnectionBase connection) {
			log = connection;
		}

		/// <summary>
		/// Hands a message to the connection's Log handlers, when a connection listens.
		/// </summary>
		public void Log(string message) {
			if (log != null) {
				log.OnLog(message);
			}
		}

		public void BeginTransaction(int level) {
			pendingIsolationLevel = level;
		}

		/// <summary>
		/// Carries out the request made before it: a transaction begun is then in progress.
		/// </summary>
		public void DoTask() {
			if (pendingIsolationLevel != -1) {
				isolationLevel = pendingIsolationLevel;
				pendingIsolationLevel = -1;
				Log("Transaction begun, isolation level " + isolationLevel);
			}
		}

		public void CommitTransaction() {
			EndTransaction("committed");
		}

		public void RollbackTransaction() {
			EndTransaction("rolled back");
		}

		private void EndTransaction(string outcome) {
			if (isolationLevel == -1) {
				throw ProviderErrors.CreateApiException(500, MessageFormatter.Format("Transaction has already been committed or is not pending", new object[0]));
			}
			isolationLevel = -1;
			Log("Transaction " + outcome);
		}
	}
}
