using System.Net.Sockets;

namespace syleto {
	/// <summary>
	///     Represents a listener of plain TCP remote procedure calls that are brokered to MySQL databases.
	/// </summary>
	/// <remarks>
	///     This class accepts remote sessions and hands them the registered databases, users and variables.
	/// </remarks>
	internal sealed class MySqlServer : LiO, LvX {
		// constants
		private static object syncRoot = new object();
		// attributes
		// private: driver type of the listener
		private static string driverType = "MYSQL";
		// member: private member for listener features
		private LvE connectionHandler;
		private Lvi drivers;
		private dmi<LmQ> databases;
		private dmi<LHL> users;
		private dmW sessions = new dmW();
		private bool internalDataTrace;
		// properties
		private LHi globalVariables;
		private bool enableTransactions, enableGrant, started;
		private LvW listenerEvents;
		// constructors
		/// <summary>
		///     Instantiates a new listener object.
		/// </summary>
		public MySqlServer(object owner) : base(owner, syncRoot) {
			// Global variables start with a handler that ignores change notices, so setting one
			// here triggers nothing else.
			globalVariables = new LHi(new NoOpHandler());
			databases = new dmi<LmQ>();
			// The users list stays null until the first user is registered, so every reader of
			// users checks for null.
			drivers = new Lvi();
		}
		public void sP(LvW events) {
			listenerEvents = events;
		}
		public string MP() {
			return driverType;
		}
		public void Mv() {
			Wq();
		}
		/// <summary>
		/// The started flag stops i(true) from running twice. ov clears it so the listener can be
		/// started again.
		/// </summary>
		public void Mt() {
			if (!started) {
				i(true);
				started = true;
			}
		}
		/// <summary>
		/// Open sessions are closed before the drivers are released and the base listener stops, so
		/// no session is left holding a released driver.
		/// </summary>
		public void ov() {
			lock (sessions) {
				dmf enumerator = sessions.i();
				while (enumerator.Uo()) {
					string sessionId = (string)enumerator.UU();
					MySqlSession session = (MySqlSession)sessions.C(sessionId);
					session.R();
				}
			}
			drivers.l();
			base.ov();
			started = false;
		}
		public void IU(string name, Lvb driver) {
			drivers.a(name, driver);
		}
		// public: set the listening port
		public void sk(int port) {
			oc(port);
		}
		public void sn(int time) {
			Cq(time);
		}
		public void sB(int interval) {
			Cx(interval);
		}
		public void sh(bool enabled) {
			this.CO(enabled);
		}
		/// <summary>
		/// The handler is kept for sessions accepted later and is also handed to the driver
		/// registry.
		/// </summary>
		public void se(LvE handler) {
			this.connectionHandler = handler;
			drivers.b(handler);
		}
		public bool st(string name) {
			LiJ item = (LiJ)this.H().u(name);
			return item != null && item.dG();
		}
		public void sv(string name) {
			this.W(name);
		}
		public void oA(object certificate) {
			base.oA((LNS)certificate);
		}
		/// <summary>
		/// Known listener options are matched by name first, then global variable names. Anything
		/// else is passed to Ur as a "name=value" option. Each cast expects the option's own type,
		/// so a value of the wrong type throws InvalidCastException.
		/// </summary>
		public void IF(string name, object value) {
			if (ib.dk("ListeningPort", name)) {
				oc((int)value);
			} else if (ib.dk("SSLCert", name)) {
				oA((LNS)value);
			} else if (ib.dk("SSLAuthenticateClients", name)) {
				oL((bool)value);
			} else if (ib.dk("KeepAlive", name)) {
				sh((bool)value);
			} else if (ib.dk("KeepAliveTime", name)) {
				sn((int)value);
			} else if (ib.dk("KeepAliveInterval", name)) {
				sB((int)value);
			} else if (ib.dk("MaxConnections", name)) {
				oF((int)value);
			} else if (globalVariables.d(name)) {
				globalVariables.T(name, (string)value);
			} else {
				Ur(new dHm(string.Concat(name, "=", value)));
			}
		}
		public void Io(string edition, string context) {
			if (!"PRO".Equals(edition) && !"ENT".Equals(edition) && !"SRRF".Equals(edition) && !"1SRV".Equals(edition)) {
				throw new LC("checkLicense", ResourceMessages.Format("The MySQL Remoting feature is only available with a server license of the {0}.", new object[0]), context);
			}
		}
		/// <summary>
		/// Reading an option returns its current value as text, while setting one returns an empty
		/// string. Setting RequireSSL to false passes null to oA, while true keeps the current
		/// certificate. Unknown names go to the base class.
		/// </summary>
		protected internal override string Ur(dHm option) {
			if (option.R("InternalDataTrace")) {
				if (option.W()) {
					return internalDataTrace.ToString();
				}
				internalDataTrace = option.H();
			} else if (option.R("EnableTransactions")) {
				if (option.W()) {
					return enableTransactions.ToString();
				}
				enableTransactions = option.H();
			} else if (option.R("RequireSSL")) {
				if (option.W()) {
					return (oo() != null).ToString();
				}
				if (!option.H()) {
					oA(null);
				}
			} else if (option.R("EnableGrant")) {
				if (option.W()) {
					return enableGrant.ToString();
				}
				enableGrant = option.H();
			} else if (globalVariables.d(option.J())) {
				globalVariables.T(option.J(), option.V());
			} else {
				return base.Ur(option);
			}
			return "";
		}
		// private: return a registered database by the name
		private LmQ FindDatabase(string name) {
			if (databases != null) {
				for (int index = 0; index < databases.u(); index++) {
					LmQ database = databases.a(index);
					if (database != null && dmr.u(name, database.a)) {
						return database;
					}
				}
			}
			return null;
		}
		/// <summary>
		///     Gets the registered credentials of the specified remote user.
		/// </summary>
		/// <param name="userName">A remote user name</param>
		/// <returns>The credentials registered for the user</returns>
		public LHL R(string userName) {
			// A name that ib.TO rejects returns null without taking the lock. The first user whose
			// name matches is returned.
			if (users != null && !ib.TO(userName)) {
				lock (((dHk)this).P) {
					foreach (LHL user in users) {
						if (dmr.u(userName, user.cyh)) {
							return user;
						}
					}
				}
			}
			return null;
		}
		// internal: create a driver for the specified database
		internal LvL g(LmQ database) {
			return drivers.T(database.x, database.L, driverType);
		}
		/// <summary>
		/// Each session gets its own snapshot of the settings. Databases are copied through u, so
		/// grants made later on a registered database do not reach sessions that were already
		/// accepted.
		/// </summary>
		protected internal override LiC As(Socket socket, string sessionId) {
			MySqlSession session = new MySqlSession(this, socket, sessionId, this.connectionHandler);
			LmG settings = new LmG();
			settings.M = oo() != null;
			settings.P = internalDataTrace;
			settings.o = enableTransactions;
			settings.d = enableGrant;
			settings.I = globalVariables.Q();
			if (databases != null) {
				settings.cxl = new diu<LmQ>();
				foreach (LmQ database in databases) {
					settings.cxl.Add(database.u());
				}
			}
			if (users != null) {
				settings.C = new diu<LHL>();
				foreach (LHL user in users) {
					settings.C.Add(user.J());
				}
			}
			session.a(settings);
			// The session is registered under its id so that ov can close it; qr removes it when it ends.
			lock (sessions) {
				sessions.H(sessionId, session);
			}
			return session;
		}
		protected internal override void qq(string sessionId, int code, string message) {
			if (listenerEvents != null) {
				listenerEvents.qk(sessionId, code, message);
			}
		}
		protected internal override void qw(string sessionId, int code, bool[] flags) {
			if (listenerEvents != null) {
				listenerEvents.qh(sessionId, code, flags);
			}
		}
		protected internal override void qr(string sessionId, int code, string message) {
			lock (sessions) {
				sessions.Remove(sessionId);
			}
			if (listenerEvents != null) {
				listenerEvents.qn(sessionId, code, message);
			}
		}
		protected internal override void qL(string sessionId, int code, string message) {
			if (listenerEvents != null) {
				listenerEvents.qB(sessionId, code, message);
			}
		}
		/// <summary>
		///     Registers a database that can be accessed through the listener.
		/// </summary>
		/// <param name="name">A unique database name to be registered</param>
		public void qP(string name, string connectionString, string serverName) {
			if (name == null || name == "") {
				throw new dHQ(ResourceMessages.Format("The database name cannot be empty.", new object[0]));
			}
			if (FindDatabase(name) != null) {
				throw new dHQ(ResourceMessages.Format("The database '{0}' already exists.", new object[] { name }));
			}
			LmQ database = new LmQ(name, serverName, connectionString);
			databases.Add(database);
		}
		/// <summary>
		///     Registers a remote user that can access the listener.
		/// </summary>
		/// <param name="userName">A unique user name to be registered</param>
		/// <param name="password">A password related the user</param>
		public void IX(string userName, string password) {
			if (users == null) {
				users = new dmi<LHL>();
			}
			LHL user = new LHL("localhost", userName, LHL.i(password));
			users.Add(user);
		}
		/// <summary>
		///     Adds a privilege on a registered database.
		/// </summary>
		/// <param name="databaseName">A registered database name</param>
		/// <param name="grantee">The grantee of the privilege</param>
		/// <param name="privileges">The privileges to be granted</param>
		public void qt(string databaseName, string grantee, int privileges) {
			LmQ database = FindDatabase(databaseName);
			if (database != null) {
				database.V(grantee, privileges);
			}
		}
		private sealed class NoOpHandler : Lmm {
			public void Is(string name, string value) {
			}
		}
	}
}
