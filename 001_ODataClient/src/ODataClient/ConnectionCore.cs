using System;
using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// The settings of one connection, names compared ignoring case: GetString / hb / GetProperty
	/// give "" for a setting that is absent, Q / GetBool and L / GetInt give the default.
	/// </summary>
	internal class ConnectionCore {
		private Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private object session = new object();
		private IServiceClient client = null;

		public string hb(string name) {
			string value;
			return name != null && settings.TryGetValue(name, out value) && value != null ? value : "";
		}

		public string GetString(string name) {
			return hb(name);
		}

		public string GetProperty(string name) {
			return hb(name);
		}

		public bool Q(string name, bool defaultValue) {
			return StringUtil.UC(hb(name), defaultValue);
		}

		public bool GetBool(string name, bool defaultValue) {
			return Q(name, defaultValue);
		}

		public int L(string name, int defaultValue) {
			return StringUtil.F(hb(name), defaultValue);
		}

		public int GetInt(string name, int defaultValue) {
			return L(name, defaultValue);
		}

		public void Set(string name, string value) {
			settings[name] = value;
		}

		public void SetValue(string name, string value) {
			Set(name, value);
		}

		/// <summary>
		/// The connection's own tables (temporary tables, LastResultInfo), made on first use.
		/// </summary>
		public IServiceClient k() {
			if (client == null) {
				client = new SessionTables();
			}
			return client;
		}

		public IServiceClient GetServiceClient() {
			return k();
		}

		/// <summary>
		/// The object that stands for this connection's session in ResourceLoader.
		/// </summary>
		public object GetSession() {
			return session;
		}
	}
}
