/*
 * Hosts a set of SQL listener engines, one per configured server entry, each running on its own
 * worker thread, and routes some of them through a shared SSH gateway. Configure must run first.
 * It stops any running engines, then replaces the general settings and service logger, the account
 * list, the SSH settings and the server list, in that order. StartService and StopService look a
 * server up by name under a shared lock. Starting builds a fresh engine through
 * Factory.CreateEngine; for entries with SecondFlag set it also adds a port forward on the
 * gateway, starting the gateway first when needed. ServiceEventLogger receives engine callbacks
 * and writes them to a log at level 3.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Resources;
using System.Diagnostics;
using System.Threading;
using EvdeFen.SQLBroker; // ServerConst
using FileWriting;

namespace syleto
{
    /// <summary>
    /// Logs the events of a remoting service.
    /// </summary>
    internal sealed class ServiceEventLogger : LvW
    {
        /// <summary>
        /// logger receives every event line. dsn holds the constructor argument, which CreateEngine
        /// fills with the server name.
        /// </summary>
        private readonly LvE logger;
        private readonly string dsn;

        /// <summary>
        /// Initialize a new instance.
        /// </summary>
        /// <param name="dsn"></param>
        /// <param name="logger"></param>
        internal ServiceEventLogger(string dsn, LvE logger)
        {
            this.dsn = dsn;
            this.logger = logger;
        }

        /// <summary>
        /// Handle the connected event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="statusCode"></param>
        /// <param name="description"></param>
        public void qk(string sender, int statusCode, string description)
        {
            // Connected, disconnected, error and connection-request events all log at level 3 with
            // the event label and the values received.
            logger.Write(3, sender, "Event(fireConnected): Status Code " + statusCode + ", Description " + description);
        }

        /// <summary>
        /// Handle the disconnected event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="statusCode"></param>
        /// <param name="description"></param>
        public void qn(string sender, int statusCode, string description)
        {
            logger.Write(3, sender, "Event(fireDisconnected): Status Code " + statusCode + ", Description " + description);
        }

        /// <summary>
        /// Handle the error event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="errorCode"></param>
        /// <param name="description"></param>
        public void qB(string sender, int errorCode, string description)
        {
            logger.Write(3, sender, "Event(fireError): Error Code " + errorCode + ", Description " + description);
        }

        /// <summary>
        /// Handle the log event.
        /// </summary>
        public void A(string sender, byte[] data, string logType, string message, string logData, bool[] handled)
        {
            // do nothing.
        }

        /// <summary>
        /// Handle the connection request event.
        /// </summary>
        /// <param name="remoteAddress"></param>
        /// <param name="remotePort"></param>
        /// <param name="accept"></param>
        public void qh(string remoteAddress, int remotePort, bool[] accept)
        {
            // Nothing is written to accept, so its entries keep whatever values the caller put
            // there. The sender is logged as an empty string because none is passed in.
            logger.Write(3, "", "Event(fireConnectionRequest) address:" + remoteAddress + ", port:" + remotePort);
        }

        /// <summary>
        /// Handle the received event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        public void IG(string sender, byte[] data)
        {
            // Received and sent payloads go to WriteBytes rather than Write, so the raw bytes
            // travel with the event label.
            logger.WriteBytes(3, sender, "Event(fireReceived)", data);
        }

        /// <summary>
        /// Handle the sent event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        public void ID(string sender, byte[] data)
        {
            logger.WriteBytes(3, sender, "Event(fireSent)", data);
        }
    }

    /// <summary>
    /// The remoting server.
    /// </summary>
    internal sealed class RemotingServer
    {
        /// <summary>
        /// Configure rebuilds servers and accounts. syncRoot guards the lookups and changes made
        /// through StartService, StopService, AddServer and AddAccount.
        /// </summary>
        private diu<RemotingServer.ServerState> servers = new diu<RemotingServer.ServerState>();
        private diu<RemotingServer.Account> accounts = new diu<RemotingServer.Account>();
        private object syncRoot = new object();
        /// <summary>
        /// StartGateway replaces gateway with a new instance on each call.
        /// </summary>
        private SshGateway gateway;
        /// <summary>
        /// SetContext sets logger, and every server whose Proxy setting is disabled shares it. It
        /// stays null until Configure receives General settings.
        /// </summary>
        private TraceLog logger;
        /// <summary>
        /// listener is kept so that loggers created later, in SetContext and AddServer, can attach
        /// it too.
        /// </summary>
        private System.Diagnostics.TraceListener listener;
        private GeneralSettings context;
        private SshSettings pluginConfig;

        /// <summary>
        /// Defines the state of a SQL Broker service.
        /// </summary>
        private sealed class ServerState
        {
            /// <summary>
            /// AddServer fills config and name. StartService replaces engine on every start, and
            /// CreateEngine fills serviceClient.
            /// </summary>
            public ServerEntry config;
            public RemotingServer.ChannelSettings channel;
            public LvW serviceClient;
            public LvX engine;

            public string name;
            public TraceLog logger;

            /// <summary>
            /// isStarted is the loop condition of Run. Stop sets it to false, which ends the loop
            /// once the current Mv call returns.
            /// </summary>
            private bool isStarted;
            private Thread _thread;
            private object syncRoot;

            /// <summary>
            /// Run the service.
            /// </summary>
            public void Run()
            {
                // Each pass makes one Mv call. An exception is logged at level 0 and ends the loop
                // through Stop, so a single failure stops the server rather than retrying.
                while (isStarted)
                {
                    try
                    {
                        engine.Mv();
                    }
                    catch (Exception e)
                    {
                        logger.Write(0, "", ib.jW(e));
                        // Here Stop runs on the worker thread itself, which is why Stop skips the
                        // Join when called from the current thread.
                        Stop();
                    }
                }
            }

            public void Start()
            {
                lock (syncRoot)
                {
                    // Mt runs before any thread exists, so an exception from it leaves isStarted
                    // false and creates no worker. isStarted is set before the thread starts, so
                    // the first loop check in Run sees true.
                    engine.Mt();
                    _thread = new Thread(Run);
                    isStarted = true;
                    _thread.Start();
                }
            }

            public void Stop()
            {
                // The worker reference is taken under the lock but joined outside it. A worker
                // that fails in Mv calls Stop itself and needs syncRoot to get through; joining
                // while holding the lock could therefore block both threads for good.
                Thread worker;
                lock (syncRoot)
                {
                    // A second call, or a call after Run has already stopped itself, returns at
                    // once without touching the engine.
                    if (!isStarted)
                    {
                        return;
                    }

                    // ov is called before isStarted is cleared, while the worker may still be
                    // inside Mv.
                    engine.ov();
                    isStarted = false;
                    worker = _thread;
                }

                // Wait for the worker thread to leave Run, unless Stop is called from it.
                if (worker != null && worker != Thread.CurrentThread)
                {
                    worker.Join();
                }
            }

            public bool IsStarted()
            {
                lock (syncRoot)
                {
                    return isStarted;
                }
            }

            public ServerState()
            {
                isStarted = false;
                syncRoot = new object();
            }
        }

        /// <summary>
        /// Defines the channel settings of a SQL Broker service.
        /// </summary>
        private sealed class ChannelSettings
        {
            /// <summary>
            /// Filled only for entries with SecondFlag: channelId takes ListenPort, while host and
            /// port come from the same entry.
            /// </summary>
            public int channelId;
            public string host;
            public int port;
        }

        /// <summary>
        /// Defines the state of a SQL Broker account.
        /// </summary>
        private sealed class Account
        {
            public string account;
            public string password;
            /// <summary>
            /// AddAccount copies createMetaViews from the user entry's Enabled flag.
            /// </summary>
            public bool createMetaViews;
        }

        /// <summary>
        /// Provides static methods for creating SQL Broker instances.
        /// </summary>
        private static class Factory
        {
            public static TraceLog GetLogger(ProxySettings logFile, string sourceName, string logName)
            {
                TraceLog l;

                // With logging enabled, the TraceLog gets a LogTraceListener built from Address
                // and Mode, and Port goes to the TraceLog constructor. Otherwise the TraceLog is
                // built from the source name alone.
                if (logFile.Enabled)
                {
                    l = new TraceLog(sourceName, logFile.Port);
                    System.Diagnostics.TraceListener listener = new LogTraceListener(logName,
                            logFile.Address, logFile.Mode);

                    l.AddListener(listener);
                }
                else
                {
                    l = new TraceLog(sourceName);
                }

                return l;
            }

            public static SshGateway CreateGateway(SshSettings pluginConfig, TraceLog logger, diu<RemotingServer.ServerState> servers)
            {
                // Host, port, user, password and timeout are set whether or not Enabled is true;
                // Enabled only selects which reconnect options are written through p.
                SshGateway gatewayEngine = new SshGateway(logger);

                gatewayEngine.C(pluginConfig.Host);
                gatewayEngine.f(pluginConfig.Port);
                gatewayEngine.W(pluginConfig.User);
                gatewayEngine.E(pluginConfig.Password);
                gatewayEngine.O(pluginConfig.Timeout);

                if (pluginConfig.Enabled)
                {
                    gatewayEngine.p("DefaultChannelIdleTimeout=1200");
                    gatewayEngine.p("AutoReconnect=2");
                    // MaxRetries and KeepAlive are appended as text. For example, MaxRetries 3 and
                    // KeepAlive 30 give MaxRetryCount=3 and RetryInterval=30.
                    gatewayEngine.p("MaxRetryCount=" + pluginConfig.MaxRetries);
                    gatewayEngine.p("RetryInterval=" + pluginConfig.KeepAlive);
                }
                else
                {
                    gatewayEngine.p("AutoReconnect=0");
                }

                // A certificate is applied only when one is present and AuthMode is neither 2 nor
                // 5.
                if (pluginConfig.Certificate != null && pluginConfig.AuthMode != 2 && pluginConfig.AuthMode != 5)
                    gatewayEngine.a(pluginConfig.Certificate.b(), pluginConfig.Certificate.y(), pluginConfig.Certificate.T(), pluginConfig.Certificate.Ax());

                // The accepted fingerprint comes from CertificateSubject, not from the certificate
                // applied above.
                gatewayEngine.SetAcceptedFingerprint(pluginConfig.CertificateSubject);

                return gatewayEngine;
            }

            public static LvX CreateEngine(RemotingServer.ServerState server, GeneralSettings context, diu<RemotingServer.Account> accounts, TraceLog logger)
            {
                LvX result;
                // A new ServiceEventLogger is made for each engine and stored on the server before
                // the engine is built, because both engine constructors and sP read
                // server.serviceClient.
                LvW serviceClient = new ServiceEventLogger(server.name, logger);
                server.serviceClient = serviceClient;

                ServerEntry config = server.config;

                // Only a Protocol that ib.dk matches against "TDS" gives a TdsServer; every other
                // value gives a MySqlServer.
                if (ib.dk("TDS", config.Protocol))
                {
                    result = new TdsServer(server.serviceClient);
                }
                else
                {
                    result = new MySqlServer(server.serviceClient);
                }

                result.sP(server.serviceClient);
                result.se(logger);
                result.sv(config.Host);
                result.IF("ListeningPort", config.Port);
                // For example, a MaxConnections of 5 gives 5 * 60 * 1000 = 300000 for
                // KeepAliveTime. The engine's MaxConnections is filled from context.Timeout.
                result.IF("KeepAliveTime", context.MaxConnections * 60 * 1000); // minutes to ms
                result.IF("MaxConnections", context.Timeout);

                // Accounts, rules and the certificate are all applied inside the mapping loop, so
                // they are registered once per mapping. Two mappings and three accounts make six
                // IX calls, and an entry with no mappings registers no accounts at all.
                for (int i = 0; i < config.Mappings.m(); i++)
                {
                    MappingEntry r = config.Mappings.Yr(i);

                    Lvb handler = new LoggerFactory();
                    result.IU(r.Source, handler);
                    result.qP(r.W(), r.Target, r.Source);

                    // fCached collects the names of accounts whose createMetaViews is true, and it
                    // is rebuilt for each mapping.
                    dmi<string> fCached = new dmi<string>();

                    dmv<RemotingServer.Account> accountEnumerator = accounts.x();
                    try
                    {
                        while (accountEnumerator.MoveNext())
                        {
                            RemotingServer.Account account = accountEnumerator.Current;
                            result.IX(account.account, account.password);

                            if (account.createMetaViews)
                            {
                                fCached.Add(account.account);
                            }
                        }
                    }
                    finally
                    {
                        if (accountEnumerator != null)
                        {
                            ((System.IDisposable)accountEnumerator).Dispose();
                        }
                    }

                    dmv<RuleEntry> infoEnumerator = server.config.Rules.x();
                    try
                    {
                        while (infoEnumerator.MoveNext())
                        {
                            RuleEntry ci = infoEnumerator.Current;
                            // Two kinds of rule are skipped: those whose Pattern equals an account
                            // name in fCached, and those with a Limit of zero or less.
                            if (!fCached.Contains(ci.Pattern) && ci.Limit > 0)
                                result.qt(r.W(), ci.Pattern, ci.Limit);
                        }
                    }
                    finally
                    {
                        if (infoEnumerator != null)
                        {
                            ((System.IDisposable)infoEnumerator).Dispose();
                        }
                    }

                    IEnumerator cachedEnumerator = fCached.GetEnumerator();
                    try
                    {
                        while (cachedEnumerator.MoveNext())
                        {
                            string c = (string)cachedEnumerator.Current;
                            // Every account in fCached gets qt with 31 for this mapping after the
                            // rules, whatever rule was written for it.
                            result.qt(r.W(), c, 31);
                        }
                    }
                    finally
                    {
                        IDisposable disposable = cachedEnumerator as System.IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }

                    // The certificate goes to the engine only when the general settings hold one
                    // and the entry's FirstFlag is set.
                    if (context.Certificate != null && config.FirstFlag)
                    {
                        result.oA(context.Certificate);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Initialize a new instance.
        /// </summary>
        public RemotingServer()
        {

        }

        /// <summary>
        /// Start the service.
        /// </summary>
        public bool StartService(string name)
        {
            // The whole start runs under syncRoot, so starts and stops of different servers happen
            // one at a time.
            lock (syncRoot)
            {
                RemotingServer.ServerState server = this.FindServer(name);
                if (null == server)
                {
                    logger.Write(2, "", ResourceMessages.Format("The {0} service doesn't exist.", name));
                    return false;
                }

                // A server that is already running reports success without building a new engine.
                if (server.IsStarted())
                {
                    return true;
                }

                if (server.config.SecondFlag)
                {
                    // If StartGateway fails, the exception from AddForward is logged and the start
                    // still goes on to build the engine below.
                    if ((null == gateway) || !gateway.IsRunning())
                    {
                        this.StartGateway();
                    }

                    try
                    {
                        gateway.AddForward(server.config.ListenPort, server.config.Host, server.config.Port);
                    }
                    catch (Exception mse)
                    {
                        logger.Write(0, "", ResourceMessages.Format("The service '{0}' can't be started. Error: '{1}'.", server.name, ib.jW(mse)));
                    }
                }

                try
                {
                    // A fresh engine is built from the current accounts and context on every
                    // start, so changes made by Configure take effect at the next start.
                    server.engine = Factory.CreateEngine(server, context, accounts, server.logger);
                    server.Start();
                    logger.Write(2, "", ResourceMessages.Format("The service '{0}' started successfully.", server.name));
                    return true;
                }
                catch (Exception mse)
                {
                    logger.Write(0, "", ResourceMessages.Format("The service '{0}' can't be started. Error: '{1}'.", server.name, ib.jW(mse)));
                    return false;
                }
            }
        }

        /// <summary>
        /// Stop the service.
        /// </summary>
        /// <param name="instance"></param>
        public bool StopService(string instance)
        {
            lock (syncRoot)
            {
                RemotingServer.ServerState server = this.FindServer(instance);
                if (null == server)
                {
                    logger.Write(2, "", ResourceMessages.Format("The {0} service doesn't exist.", instance));
                    return false;
                }

                // A server that is not running skips straight to the gateway cleanup.
                if (server.IsStarted())
                {
                    try
                    {
                        server.Stop();
                        logger.Write(2, "", ResourceMessages.Format("The service '{0}' is stopped.", server.name));
                    }
                    catch (Exception Ce)
                    {
                        logger.Write(0, "", ResourceMessages.Format("An error occurred when stopping the service '{0}'. Error: '{1}'.", server.name, ib.jW(Ce)));
                    }
                }

                // The forward is removed whether or not the engine stop succeeded, keyed by
                // ListenPort as in StartService.
                if (server.config.SecondFlag && gateway != null && gateway.IsRunning())
                {
                    try
                    {
                        gateway.RemoveForward(server.config.ListenPort);
                    }
                    catch (Exception Ce)
                    {
                        logger.Write(0, "", ResourceMessages.Format("The service '{0}' can't be started. Error: '{1}'.", server.name, ib.jW(Ce)));
                    }
                }

                // The gateway stops once no started server with SecondFlag remains. This check
                // also runs for servers without SecondFlag, and StopGateway just returns false
                // when gateway is null.
                if (!this.HasRunningGatewayServer())
                {
                    this.StopGateway();
                }

                // true is returned whenever the server exists, even if stopping it logged an
                // error.
                return true;
            }
        }

        /// <summary>
        /// Start the gateway.
        /// </summary>
        /// <returns>True on success; otherwise false.</returns>
        public bool StartGateway()
        {
            try
            {
                // pluginConfig must already have been set by Configure. Otherwise CreateGateway
                // dereferences null, and the failure is logged and false is returned.
                gateway = Factory.CreateGateway(pluginConfig, logger, servers);
                gateway.Start();

                // Packet logging is turned on only when the general Proxy settings exist, are
                // enabled, and have a Port equal to 3.
                if (context != null && context.Proxy != null && context.Proxy.Enabled && context.Proxy.Port == 3)
                {
                    gateway.SetLogPackets(true);
                }

                return true;
            }
            catch (Exception e)
            {
                logger.Write(0, "", ResourceMessages.Format("Error starting the gateway. {0}.", ib.jW(e)));
                return false;
            }
        }

        /// <summary>
        /// Stop the gateway.
        /// </summary>
        /// <returns>True on success; otherwise false.</returns>
        public bool StopGateway()
        {
            // gateway is not cleared after Stop, so the IsRunning check in StartService decides
            // whether a new one is created.
            if (null != gateway)
            {
                try
                {
                    gateway.Stop();
                    return true;
                }
                catch (Exception e)
                {
                    logger.Write(0, "", ResourceMessages.Format("Error stopping the gateway. {0}.", ib.jW(e)));
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Initialize the server.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="listener"></param>
        public void Configure(BrokerConfiguration config, System.Diagnostics.TraceListener listener)
        {
            this.listener = listener;

            // Stop the servers.
            if (servers.m() > 0)
            {
                dmv<ServerState> server = this.servers.x();
                try
                {
                    while (server.MoveNext())
                    {
                        ServerState rs = server.Current;
                        rs.Stop();
                    }
                }
                finally
                {
                    if (server != null)
                    {
                        ((System.IDisposable)server).Dispose();
                    }
                }
            }

            // Initialize the context.
            if (null != config.General)
            {
                this.SetContext(config.General);
            }

            // Initialize the accounts.
            accounts.Clear();
            // accounts was cleared unconditionally, so a null Users leaves no accounts for engines
            // built afterwards.
            if (null != config.Users)
            {
                dmv<UserEntry> Ei = config.Users.x();
                try
                {
                    while (Ei.MoveNext())
                    {
                        UserEntry user = Ei.Current;
                        this.AddAccount(user);
                    }
                }
                finally
                {
                    if (Ei != null)
                    {
                        ((System.IDisposable)Ei).Dispose();
                    }
                }
            }

            // Initialize the plugin configuration.
            if (config.Ssh != null)
            {
                this.SetPluginConfig(config.Ssh);
            }

            // Initialize the servers.
            servers.Clear();
            // servers was cleared even if config.Servers is null, in which case the named lookups
            // in StartService and StopService find nothing.
            if (null != config.Servers)
            {

                dmv<ServerEntry> Ei = config.Servers.x();
                try
                {
                    while (Ei.MoveNext())
                    {
                        ServerEntry s = Ei.Current;
                        this.AddServer(s);
                    }
                }
                finally
                {
                    if (Ei != null)
                    {
                        ((System.IDisposable)Ei).Dispose();
                    }
                }
            }
        }

        private void AddServer(ServerEntry config)
        {
            lock (syncRoot)
            {
                ServerState server = new ServerState();

                server.config = config;
                server.name = config.Name;

                if (config.SecondFlag)
                {
                    ChannelSettings channel = new ChannelSettings();
                    channel.channelId = config.ListenPort;
                    channel.host = config.Host;
                    channel.port = config.Port;

                    server.channel = channel;
                }

                // Proxy must be non-null on every entry. When it is enabled, the server gets its
                // own log named after it plus the shared listener; otherwise it shares the service
                // logger, which is why SetContext runs earlier in Configure.
                if (server.config.Proxy.Enabled)
                {
                    server.logger = Factory.GetLogger(server.config.Proxy, server.name, server.name);

                    if (listener != null)
                    {
                        server.logger.AddListener(listener);
                    }
                }
                else
                {
                    server.logger = logger;
                }

                servers.Add(server);
            }
        }

        private void SetContext(GeneralSettings context)
        {
            this.context = context;
            // Each call replaces the logger with a new one, and the listener stored by Configure
            // is attached afterwards.
            logger = Factory.GetLogger(this.context.Proxy, ServerConst.SERVER_NAME, ServerConst.SERVER_NAME);

            // Attach the trace listener if any.
            if (listener != null)
            {
                logger.AddListener(listener);
            }
        }

        private void SetPluginConfig(SshSettings config)
        {
            pluginConfig = config;
        }

        private void AddAccount(UserEntry config)
        {
            lock (syncRoot)
            {
                Account account = new Account();
                account.account = config.Name;
                account.password = config.Password;
                account.createMetaViews = config.Enabled;

                accounts.Add(account);
            }
        }

        /// <summary>
        /// Return true if there is at least one running server.
        /// </summary>
        /// <returns></returns>
        private bool HasRunningGatewayServer()
        {
            // The scan does not stop at the first match; the result is true if any started server
            // has SecondFlag set.
            bool result = false;

            dmv<ServerState> server = servers.x();
            try
            {
                while (server.MoveNext())
                {
                    ServerState rs = server.Current;
                    if (rs.IsStarted() && rs.config.SecondFlag)
                    {
                        result = true;
                    }
                }
            }
            finally
            {
                if (server != null)
                {
                    ((System.IDisposable)server).Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Return the specified server.
        /// </summary>
        /// <returns></returns>
        private ServerState FindServer(string name)
        {
            // Every entry is compared, and the last one that ib.dk matches wins. With duplicate
            // names the later entry is returned; with no match the result is null.
            ServerState result = null;

            dmv<ServerState> server = servers.x();
            try
            {
                while (server.MoveNext())
                {
                    ServerState rs = server.Current;
                    if (ib.dk(rs.name, name))
                    {
                        result = rs;
                    }
                }
            }
            finally
            {
                if (server != null)
                {
                    ((System.IDisposable)server).Dispose();
                }
            }

            return result;
        }
    }
}
