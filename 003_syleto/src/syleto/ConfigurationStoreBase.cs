/*
 * Base for configuration stores: Read fills one BrokerConfiguration from four virtual readers, and
 * Write hands each section to four virtual writers that subclasses override. The base readers
 * return defaults and the base writers do nothing. Both entry points clear the error list first,
 * so errors added through AddError during one Read or Write can then be walked by index with
 * ErrorCount and the GetError methods. The Create helpers give subclasses entries with default
 * values. The Parse and Format pairs convert between stored text and the integer codes kept in the
 * settings.
 */
using System;
using syleto;

namespace syleto {	
		internal abstract class ConfigurationStoreBase {
		/// <summary>
		/// Allocated once in the constructor and returned by every Read, so a later Read overwrites
		/// the fields of a configuration an earlier call returned.
		/// </summary>
		private BrokerConfiguration configuration;
		private diu<ErrorEntry> errors;
		
		protected ConfigurationStoreBase() {
			configuration = new BrokerConfiguration();
			errors = new diu<ConfigurationStoreBase.ErrorEntry>();
		}
		
		public BrokerConfiguration Read() {
			// Clearing first limits the error list to problems from this Read.
			this.errors.Clear();
			configuration.Servers = this.ReadServers();
			configuration.Users = ReadUsers();
			configuration.Ssh = ReadSsh();
			configuration.General = ReadGeneral();
			return configuration;
		}
		public virtual void Write(BrokerConfiguration c) {
			errors.Clear();
			WriteServers(c.Servers);
			this.WriteUsers(c.Users);
			this.WriteSsh(c.Ssh);
			this.WriteGeneral(c.General);
		}
		public virtual diu<ServerEntry> ReadServers() {
			diu<ServerEntry> c;
			c = new diu<ServerEntry>();
			return c;
		}
		public virtual diu<UserEntry> ReadUsers() {
			diu<UserEntry> c;
			c = new diu<UserEntry>();
			return c;
		}
		/// <summary>
		/// Defaults are port 22, AuthMode 2 (the code ParseAuthMode gives for "Password"), Timeout
		/// and KeepAlive 15, MaxRetries -1, and SSH disabled.
		/// </summary>
		public virtual SshSettings ReadSsh() {
			SshSettings c;
			c = new SshSettings();
			c.Host = "";
			c.Port = 22;
			c.AuthMode = 2;
			c.Timeout = 15;
			c.User = "";
			c.Password = "";
			c.Certificate = null;
			c.CertificateSubject = "";
			c.Enabled = false;
			c.KeepAlive = 15;
			c.MaxRetries = -1;
			return c;
		}
		public virtual GeneralSettings ReadGeneral() {
			GeneralSettings c;
			c = new GeneralSettings();
			c.Enabled = false;
			c.MaxConnections = 20;
			c.Timeout = 5;
			c.Verbose = false;
			// The certificate is built only when ib.O("SQLBroker.pfx") holds; otherwise
			// Certificate stays null. The 2 passed is the value ParseStoreType gives for
			// "PFXFile".
			LNS d = null;
			if ( ib.O("SQLBroker.pfx") ) {
				d = new LNS(2, "SQLBroker.pfx", "<pfx-password>", "*");
			}
			c.Certificate = d;
			c.Proxy = new ProxySettings();
			c.Proxy.Enabled = false;
			c.Proxy.Address = "";
			c.Proxy.Port = 0;
			c.Proxy.Mode = 0;
			return c;
		}
		public virtual void WriteServers(diu<ServerEntry> c) {
		}
		public virtual void WriteUsers(diu<UserEntry> c) {
		}
		public virtual void WriteSsh(SshSettings c) {
		}
		public virtual void WriteGeneral(GeneralSettings c) {
		}
		public int ErrorCount() {
			int c;
			c = errors.m();
			return c;
		}
		/// <summary>
		/// c indexes the entries added since the last Read or Write.
		/// </summary>
		public string GetErrorName(int c) {
			string e;
			e = errors.Yr(c).Name;
			return e;
		}
		public string GetErrorMessage(int c) {
			string e;
			e = errors.Yr(c).Message;
			return e;
		}
		public Exception GetErrorException(int c) {
			Exception e;
			e = errors.Yr(c).Error;
			return e;
		}
		protected internal void AddError(string c, string e, Exception h) {
			ErrorEntry j = new ErrorEntry();
			j.Name = c;
			j.Message = e;
			j.Error = h;
			errors.Add(j);
		}
		/// <summary>
		/// Each server gets its own Mappings, Rules and Proxy instances, so editing one server's
		/// lists does not touch another's; Port and ListenPort both start at 1433.
		/// </summary>
		protected internal ServerEntry CreateServer() {
			ServerEntry c;
			c = new ServerEntry();
			c.Name = "";
			c.Host = "localhost";
			c.Port = 1433;
			c.ListenPort = 1433;
			c.FirstFlag = false;
			c.SecondFlag = false;
			c.Protocol = "TDS";
			c.Mode = 0;
			c.Mappings = new diu<MappingEntry>();
			c.Rules = new diu<RuleEntry>();
			c.Proxy = new ProxySettings();
			c.Proxy.Enabled = false;
			c.Proxy.Address = "";
			c.Proxy.Port = 0;
			c.Proxy.Mode = 0;
			return c;
		}
		protected internal UserEntry CreateUser() {
			UserEntry c;
			c = new UserEntry();
			c.Name = "";
			c.Password = "";
			c.Enabled = true;
			return c;
		}
		protected internal MappingEntry CreateMapping() {
			MappingEntry c;
			c = new MappingEntry();
			c.Name = "";
			c.Source = "";
			c.Target = "";
			return c;
		}
		protected internal RuleEntry CreateRule() {
			RuleEntry c;
			c = new RuleEntry();
			c.Limit = 15;
			c.Filter = "";
			c.Pattern = "";
			return c;
		}
		/// <summary>
		/// Names are tested in order with dmr.u and the first match wins; null or unmatched text
		/// gives 0, the same code as "Error".
		/// </summary>
		protected internal static int ParseLogLevel(string c) {
			if ( c!=null ) {
				if ( dmr.u(c, "Error") ) {
					return 0;
				}
				if ( dmr.u(c, "Warning") ) {
					return 1;
				}
				if ( dmr.u(c, "Info") ) {
					return 2;
				}
				if ( dmr.u(c, "Debug") ) {
					return 3;
				}
				}
			return 0;
		}
		/// <summary>
		/// Codes outside 0 to 3 format as an empty string.
		/// </summary>
		protected internal static string FormatLogLevel(int c) {
			string e;
			switch (c) {
			case (0):
			e = "Error";
			break;
			case (1):
			e = "Warning";
			break;
			case (2):
			e = "Info";
			break;
			case (3):
			e = "Debug";
			break;
			default:
			e = "";
			break;
			}
			return e;
		}
		/// <summary>
		/// Null or unknown text gives 0, the code FormatRotation writes as "None".
		/// </summary>
		protected internal static int ParseRotation(string c) {
			if ( c!=null ) {
				if ( dmr.u(c, "None") ) {
					return 0;
				}
				if ( dmr.u(c, "Daily") ) {
					return 1;
				}
				if ( dmr.u(c, "Weekly") ) {
					return 2;
				}
				if ( dmr.u(c, "Monthly") ) {
					return 3;
				}
				}
			return 0;
		}
		protected internal static string FormatRotation(int c) {
			string e;
			switch (c) {
			case (0):
			e = "None";
			break;
			case (1):
			e = "Daily";
			break;
			case (2):
			e = "Weekly";
			break;
			case (3):
			e = "Monthly";
			break;
			default:
			e = "";
			break;
			}
			return e;
		}
		/// <summary>
		/// Only "Full" (31) and "Readonly" (24) are recognised; anything else, including null,
		/// gives 0, which FormatAccess turns into an empty string.
		/// </summary>
		protected internal static int ParseAccess(string c) {
			if ( c!=null ) {
				if ( dmr.u(c, "Full") ) {
					return 31;
				}
				if ( dmr.u(c, "Readonly") ) {
					return 24;
				}
				}
			return 0;
		}
		protected internal static string FormatAccess(int c) {
			string e;
			if (c==31) {
				e = "Full";
				} else {
				if (c==24) {
					e = "Readonly";
					} else {
					e = "";
				}
			}
			return e;
		}
		/// <summary>
		/// Null or unrecognised text gives 2, the "Password" code, so a missing value still formats
		/// back as "Password".
		/// </summary>
		protected internal static int ParseAuthMode(string c) {
			if ( c!=null ) {
				if ( dmr.u(c, "Password") ) {
					return 2;
				}
				if ( dmr.u(c, "PublicKey") ) {
					return 3;
				}
				}
			return 2;
		}
		protected internal static string FormatAuthMode(int c) {
			string e;
			switch (c) {
			case (2):
			e = "Password";
			break;
			case (3):
			e = "PublicKey";
			break;
			default:
			e = "";
			break;
			}
			return e;
		}
		/// <summary>
		/// Recognised codes are 0, 1, 2, 4, 6, 8 and 10; null or unknown text gives 1, the
		/// "Machine" code.
		/// </summary>
		protected internal static int ParseStoreType(string c) {
			if ( c!=null ) {
				if ( dmr.u(c, "User") ) {
					return 0;
				}
				if ( dmr.u(c, "Machine") ) {
					return 1;
				}
				if ( dmr.u(c, "PFXFile") ) {
					return 2;
				}
				if ( dmr.u(c, "JKSFile") ) {
					return 4;
				}
				if ( dmr.u(c, "PEMKeyFile") ) {
					return 6;
				}
				if ( dmr.u(c, "PublicKeyFile") ) {
					return 8;
				}
				if ( dmr.u(c, "SSHPublicKey") ) {
					return 10;
				}
				}
			return 1;
		}
		/// <summary>
		/// Odd codes such as 3 or 5, and any unlisted value, format as an empty string.
		/// </summary>
		protected internal static string FormatStoreType(int c) {
			string e;
			switch (c) {
			case (0):
			e = "User";
			break;
			case (1):
			e = "Machine";
			break;
			case (2):
			e = "PFXFile";
			break;
			case (4):
			e = "JKSFile";
			break;
			case (6):
			e = "PEMKeyFile";
			break;
			case (8):
			e = "PublicKeyFile";
			break;
			case (10):
			e = "SSHPublicKey";
			break;
			default:
			e = "";
			break;
			}
			return e;
		}
		/// <summary>
		/// One recorded problem: a name, a message and an exception, each stored as AddError
		/// received it, null included.
		/// </summary>
		private sealed class ErrorEntry {
		public string Name;
		public string Message;
		public Exception Error;
		
		public ErrorEntry() {
		}
		}

		}

}
