/*
 * Reads a legacy remoting INI configuration into server, user and general settings, writes them to
 * a configuration store in the local machine registry, and reinstalls the MySQL and TDS remoting
 * Windows services under the broker naming. a in iQi asks WMI for the remoting services of a
 * driver, works out each service's INI path from its executable location, and runs O once for each
 * service found. O reads through LegacyConfigStore, whose write methods pass everything on to the
 * registry store from iQd.i, and then replaces the services by calling ServiceOperations. iQd.a is
 * separate: it connects to a host and returns the fingerprint that HostKeyVerifier recorded.
 */
using EvdeFen.SQLBroker;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Windows.Forms;

namespace syleto {
	class iQd {
		private static iQE configStore;

		/// <summary>
		/// Builds the store on the first call and returns that same instance on every later call,
		/// so LegacyConfigStore writes and any other caller share one registry-backed store.
		/// </summary>
		public static ConfigurationStoreBase i()
		{
			if (configStore == null) {
				configStore = new iQE(Registry.LocalMachine, @"SOFTWARE\EvdeFen\EvdeFen SQL Broker\Config");
			}
			return configStore;
		}

		/// <summary>
		/// Returns the fingerprint that the verifier recorded, or null if its r method was never
		/// called during the connection attempt.
		/// </summary>
		public static string a(string host, int port, string user, int authMode, string password, int keyType, byte[] keyData, string keyName, string keyPassphrase, string knownFingerprint)
		{
			HostKeyVerifier verifier = new HostKeyVerifier();
			verifier.KnownFingerprint = knownFingerprint;
			verifier.HostName = host;

			iGX client = new iGX(verifier);
			client.W(user);
			client.E(password);
			client.C(host);
			client.f(port);
			// Maps the incoming authMode to the value passed to client.i: 3 stays 3, 5 becomes 4,
			// 4 becomes 1, and any other value becomes 2.
			if (3 == authMode) {
				client.i(3);
			} else if (5 == authMode) {
				client.i(4);
			} else if (4 == authMode) {
				client.i(1);
			} else {
				client.i(2);
			}
			// Key material is passed only for authMode 3 or 4. A null passphrase is replaced by an
			// empty string before the call.
			if (keyData != null && (3 == authMode || 4 == authMode)) {
				if (keyPassphrase == null) {
					keyPassphrase = "";
				}
				client.a(keyType, keyData, keyName, keyPassphrase);
			}
			client.O(20);
			// The finally block calls client.l whether or not the connect succeeds. An exception
			// from C still reaches the caller after that call.
			try
			{
				client.C(host, port);
			}
			finally
			{
				client.l();
			}
			return verifier.Fingerprint;
		}
	}
}
namespace syleto {
	/// <summary>
	/// Only r has any effect. Every other member has an empty body, so those calls do nothing.
	/// </summary>
	sealed class HostKeyVerifier : iGA {
		public void Yn(int code, string message)
		{
		}

		public void rn(string name, int code, string message)
		{
		}

		public void YB(int code, string message)
		{
		}

		public void Yh(int code, string message)
		{
		}

		public void q(string name, int first, int second, int third, int fourth, int fifth, int sixth, int seventh, bool[] result)
		{
		}

		public void nk(string message)
		{
		}

		public void Ye(string name, byte[] data)
		{
		}

		public void nn(string message)
		{
		}

		public void nB(string message)
		{
		}

		public void q(string name, string first, string second, int code, string third, int number, bool[] result)
		{
		}

		public void nh(string message)
		{
		}

		public void wk(string name, string text, byte[] data, bool[] result)
		{
		}

		public void rB(string name, string text, byte[] data)
		{
		}

		public void ne(string[] messages)
		{
		}

		public void wc(string name, string first, string second, string[] values, bool flag)
		{
		}

		/// <summary>
		/// If a previous handler has not already set accepted[0], a case-insensitive match with
		/// KnownFingerprint accepts the key without a prompt. A null KnownFingerprint never
		/// matches. Otherwise a Yes/No message box decides. The fingerprint is stored even when the
		/// user declines. fingerprint must not be null, because Equals is called on it.
		/// </summary>
		public void r(byte[] hostKey, string fingerprint, string first, string second, string third, string fourth, bool[] accepted)
		{
			if (!accepted[0]) {
				accepted[0] = fingerprint.Equals(KnownFingerprint, StringComparison.InvariantCultureIgnoreCase);
			}
			if (!accepted[0]) {
				string text = ResourceMessages.Format("The authenticity of host '{0}' cannot be established.\r\nThe server's fingerprint is:\r\n\r\n{1}\r\n\r\nDo you want to continue connecting?", HostName, fingerprint);
				if (DialogResult.Yes == MessageBox.Show(text, "Unknown Host Key", MessageBoxButtons.YesNo, MessageBoxIcon.Question)) {
					accepted[0] = true;
				}
			}
			this.Fingerprint = fingerprint;
		}

		public void nZ(string message)
		{
		}

		public string HostName = null;
		public string KnownFingerprint = null;
		public string Fingerprint = null;
	}
}
namespace syleto {
	/// <summary>
	/// Service names built here, for example "EvdeFen X TDS Remoting" when the driver is X, become
	/// the text inside the broker name pattern once InstallService formats them.
	/// </summary>
	static class iQi {
		private static readonly string TdsServiceNameFormat = "EvdeFen {0} TDS Remoting";
		private static readonly string MySqlServiceNameFormat = "EvdeFen {0} MySQL Remoting";
		private static readonly string ServiceQueryFormat = "SELECT Name, StartMode, PathName FROM Win32_Service WHERE DisplayName='{0}' OR DisplayName='{1}'";
		private static readonly string NameProperty = "Name";
		private static readonly string StartModeProperty = "StartMode";
		private static readonly string PathNameProperty = "PathName";
		private static readonly string ConfigFileFormat = "EvdeFen.ODBC.{0}.Remoting.ini";

		/// <summary>
		/// backward compability 
		/// </summary>
		/// <param name="config">Configuration</param>
		/// <param name="serviceName">Windows service name</param>
		public static void O(string config, string serviceName)
		{
			string MYSQL_REMOTING_SERVICE_NAME = string.Format(MySqlServiceNameFormat, serviceName);
			string TDS_REMOTING_SERVICE_NAME = string.Format(TdsServiceNameFormat, serviceName);
			// When the INI file is missing, only an error is logged. No configuration is written
			// and no service is touched.
			if (!ib.O(config)) {
				iHT.H(ResourceMessages.Format("The file '{0}' does not exist.", config));
			} else {
				LegacyConfigStore store = new LegacyConfigStore(im.u(config), serviceName);
				diu<ServerEntry> servers = store.ReadServers();
				diu<UserEntry> users = store.ReadUsers();
				GeneralSettings settings = store.ReadGeneral();
				// The settings are written back straight away. Each Write method sends them to the
				// registry store, not to the INI file.
				store.WriteServers(servers);
				store.WriteUsers(users);
				store.WriteGeneral(settings);
				//MySQL broker
				if (ServiceOperations.IsInstalled(MYSQL_REMOTING_SERVICE_NAME)) {
					ServiceOperations.StopAndDeleteWindowService(MYSQL_REMOTING_SERVICE_NAME);
				}
				ServiceOperations.InstallService(MYSQL_REMOTING_SERVICE_NAME, ServiceOperations.GetStartTypeName(1));

				//TDS broker
				if (ServiceOperations.IsInstalled(TDS_REMOTING_SERVICE_NAME)) {
					ServiceOperations.StopAndDeleteWindowService(TDS_REMOTING_SERVICE_NAME);
				}
				ServiceOperations.InstallService(TDS_REMOTING_SERVICE_NAME, ServiceOperations.GetStartTypeName(1));
			}
		}

		/// <summary>
		/// Migration method that support migration/backward compability of broker mysql and tds window service 
		/// </summary>
		/// <param name="driverName">Driver name used in the remoting service names</param>
		/// <param name="iniFileName">Configuration file name, or empty for the default one</param>
		public static void a(string driverName, string iniFileName)
		{
			// O is called once for every matching service, so when both a TDS and a MySQL service
			// are found, the migration runs twice with the driver name.
			var serviceInfoArray = FindRemotingServices(driverName, iniFileName);
			foreach (var serviceInfo in serviceInfoArray) {
				O(serviceInfo.ConfigPath, driverName);
			}

		}
		private static IList<ServiceInfo> FindRemotingServices(string driverName, string iniFileName)
		{
			IList<ServiceInfo> serviceInfoArray = new List<ServiceInfo>();
			// Display names are escaped for the WQL string literal. A match on either the TDS or
			// the MySQL display name returns that service.
			string query = string.Format(ServiceQueryFormat,
				ServiceOperations.EscapeWqlString(string.Format(TdsServiceNameFormat, driverName)),
				ServiceOperations.EscapeWqlString(string.Format(MySqlServiceNameFormat, driverName)));
			ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(query);
			ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
			foreach (ManagementObject managementObject in managementObjectCollection) {
				ServiceInfo serviceInfo = new ServiceInfo();
				serviceInfo.StartType = ServiceOperations.GetStartType((string)managementObject.Properties[StartModeProperty].Value);
				serviceInfo.Name = (string)managementObject.Properties[NameProperty].Value;
				string text = (string)managementObject.Properties[PathNameProperty].Value;
				// The path must begin with a double quote, and the last double quote in the string
				// must close the executable path. For example, "\"C:\\R\\svc.exe\" -x" yields
				// C:\R\svc.exe.
				text = text.Substring(1, text.LastIndexOf('"') - 1);
				// The INI file is looked for next to the executable. When iniFileName is empty,
				// the default name is used, for example EvdeFen.ODBC.X.Remoting.ini for driver X.
				if (!string.IsNullOrEmpty(iniFileName)) {
					serviceInfo.ConfigPath = Path.GetDirectoryName(text) + Path.DirectorySeparatorChar + iniFileName;
				} else {
					serviceInfo.ConfigPath = Path.GetDirectoryName(text) + Path.DirectorySeparatorChar + string.Format(ConfigFileFormat, driverName);
				}
				// The check is case-sensitive. Any name without "TDS" is treated as MySQL.
				if (serviceInfo.Name.IndexOf("TDS") != -1) {
					serviceInfo.Protocol = "TDS";
				} else {
					serviceInfo.Protocol = "MySQL";
				}
				serviceInfoArray.Add(serviceInfo);
			}
			return serviceInfoArray;
		}

		private sealed class ServiceInfo {
			public string Protocol;
			public string ConfigPath;
			public string Name;
			public int StartType;
		}

		private sealed class LegacyConfigStore : ConfigurationStoreBase {
			private static readonly string MySqlSection = "mysqld";
			private static readonly string TdsSection = "tdsd";
			private static readonly string UsersSection = "users";
			private static readonly string DatabasesSection = "databases";
			private static readonly string AclSection = "acl";
			private static readonly string PortKey = "port";
			private static readonly string LogFileKey = "logfile";
			private static readonly string VerbosityKey = "verbosity";
			private static readonly string LogRotationKey = "logrotationscheme";
			private static readonly string SslCertKey = "ssl-cert";

			private readonly im config;
			private readonly ConfigurationStoreBase store;
			private readonly string driverName;
			/// <summary>
			/// Reads come from the given INI object. Writes go to the shared registry store from
			/// iQd.i.
			/// </summary>
			public LegacyConfigStore(im config, string driverName)
			{
				this.driverName = driverName;
				this.store = iQd.i();
				this.config = config;
			}

			/// <summary>
			/// Returns zero, one or two servers, depending on whether the mysqld and tdsd sections
			/// are present. Both servers take their mappings and rules from the same shared
			/// databases and acl sections, and each rule's Filter is set to the name of the server
			/// that owns it.
			/// </summary>
			public override diu<ServerEntry> ReadServers()
			{
				diu<ServerEntry> list = new diu<ServerEntry>();
				if (this.config.V(MySqlSection)) {
					ServerEntry server = new ServerEntry();
					server.Mappings = new diu<MappingEntry>();
					server.Rules = new diu<RuleEntry>();
					server.Proxy = new ProxySettings();
					server.Proxy.Enabled = true;
					server.Name = string.Format(iQi.MySqlServiceNameFormat, this.driverName);
					server.Host = "localhost";
					server.Protocol = "MYSQL";
					server.Mode = 1;
					ReadServerSettings(this.config, server, MySqlSection);
					ReadDatabases(this.config, server.Mappings);
					ReadAccessRules(this.config, server.Rules);
					using (dmv<RuleEntry> rules = server.Rules.x()) {
						while (rules.MoveNext()) {
							rules.Current.Filter = server.Name;
						}
					}
					list.Add(server);
				}
				if (this.config.V(TdsSection)) {
					ServerEntry server = new ServerEntry();
					server.Mappings = new diu<MappingEntry>();
					server.Rules = new diu<RuleEntry>();
					server.Proxy = new ProxySettings();
					server.Proxy.Enabled = true;
					server.Name = string.Format(iQi.TdsServiceNameFormat, this.driverName);
					server.Host = "localhost";
					server.Protocol = "TDS";
					server.Mode = 1;
					// A TDS server always has FirstFlag set. For MySQL, ReadServerSettings sets it
					// only when ssl-cert has a value.
					server.FirstFlag = true;
					ReadServerSettings(this.config, server, TdsSection);
					ReadDatabases(this.config, server.Mappings);
					ReadAccessRules(this.config, server.Rules);
					using (dmv<RuleEntry> rules = server.Rules.x()) {
						while (rules.MoveNext()) {
							rules.Current.Filter = server.Name;
						}
					}
					list.Add(server);
				}
				return list;
			}

			private static void ReadAccessRules(im config, diu<RuleEntry> rules)
			{
				if (!config.V(AclSection)) {
					return;
				}
				// Every acl entry can hold several comma-separated patterns. Each resulting
				// pattern becomes its own rule with Limit 31, and the entry keys are not used.
				foreach (string text in config.d(AclSection)) {
					string[] array = ib.db(config.R(AclSection, text), ",");
					foreach (string it in array) {
						RuleEntry rule = new RuleEntry();
						rule.Limit = 31;
						rule.Pattern = it;
						rules.Add(rule);
					}
				}
			}

			private static void ReadDatabases(im config, diu<MappingEntry> databases)
			{
				if (!config.V(DatabasesSection)) {
					return;
				}
				foreach (string text in config.d(DatabasesSection)) {
					MappingEntry database = new MappingEntry();
					database.Source = "DriverType=ODBC;Platform=64";
					string connectionString = config.R(DatabasesSection, text);
					database.Target = connectionString;
					// The entry key is always the Alias. Name comes from the dsn property of the
					// connection string when one is present, otherwise it falls back to the key.
					dmW properties = fk.C(connectionString);
					if (properties.ContainsKey("dsn")) {
						database.Name = (string)properties.u("dsn");
					} else {
						database.Name = text;
					}
					database.Alias = text;
					databases.Add(database);
				}
			}

			private static void ReadServerSettings(im config, ServerEntry server, string section)
			{
				// A value is applied only when ib.TO returns false for it. Values that are not
				// numeric make int.Parse throw, and the exception propagates out of ReadServers.
				if (!ib.TO(config.R(section, PortKey))) {
					server.Port = int.Parse(config.R(section, PortKey));
				}
				// The verbosity value goes into Proxy.Port, logfile into Proxy.Address and
				// logrotationscheme into Proxy.Mode.
				if (!ib.TO(config.R(section, VerbosityKey))) {
					server.Proxy.Port = int.Parse(config.R(section, VerbosityKey));
				}
				server.Proxy.Address = config.R(section, LogFileKey);
				if (!ib.TO(config.R(section, LogRotationKey))) {
					server.Proxy.Mode = int.Parse(config.R(section, LogRotationKey));
				}
				if (!ib.TO(config.R(section, SslCertKey))) {
					server.FirstFlag = true;
				}
			}

			/// <summary>
			/// The result depends on no INI content. The defaults are fixed, and a certificate is
			/// attached only when ib.O accepts "SQLBroker.pfx".
			/// </summary>
			public override GeneralSettings ReadGeneral()
			{
				GeneralSettings settings = new GeneralSettings();
				settings.Enabled = true;
				settings.MaxConnections = 20;
				settings.Timeout = 5;
				settings.Verbose = false;
				LNS certificate = null;
				if (ib.O("SQLBroker.pfx")) {
					certificate = new LNS(2, "SQLBroker.pfx", "test", "*");
				}
				settings.Certificate = certificate;
				settings.Proxy = new ProxySettings();
				settings.Proxy.Enabled = false;
				settings.Proxy.Address = "";
				settings.Proxy.Port = 0;
				settings.Proxy.Mode = 0;
				return settings;
			}

			public override diu<UserEntry> ReadUsers()
			{
				diu<UserEntry> list = new diu<UserEntry>();
				if (this.config.V(UsersSection)) {
					foreach (string text in this.config.d(UsersSection)) {
						UserEntry user = new UserEntry();
						user.Enabled = true;
						// Key names are trimmed and password values are copied as read. Every user
						// is enabled.
						user.Name = text.Trim();
						user.Password = this.config.R(UsersSection, text);
						list.Add(user);
					}
				}
				return list;
			}

			public override void WriteServers(diu<ServerEntry> servers)
			{
				this.store.WriteServers(servers);
			}

			public override void WriteUsers(diu<UserEntry> users)
			{
				this.store.WriteUsers(users);
			}

			public override void WriteGeneral(GeneralSettings settings)
			{
				this.store.WriteGeneral(settings);
			}
		}
	}
}
