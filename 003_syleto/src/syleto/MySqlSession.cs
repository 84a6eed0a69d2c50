/*
 * Serves one MySQL wire-protocol client connection: it sends the initial handshake, checks the
 * client's login against a scrambled SHA-1 reply, then answers each command packet with OK, EOF,
 * error, prepared-statement or result-set packets. Received bytes pile up in inputBuffer;
 * ReadNextPacket cuts out one framed packet, ProcessPacket sends it to the login path or to
 * BuildResponse and DispatchCommand, and the reply waits in pendingOutput until ProcessInput or
 * Flush writes it. SQL is parsed, checked against the logged-in user's per-database permission
 * bits, and run through a driver looked up for the target database. SHOW, DESCRIBE, SET and a few
 * built-in functions are answered from metadata and session settings. The sequence byte, the
 * session's user and current database, and the prepared-statement cache carry over from packet to
 * packet, and buffer work is serialized by locking on P.
 */
namespace syleto {
    using System;
    using System.IO;
    using System.Text;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using dnZ;
    internal sealed class MySqlSession : LiJ {
        /// <summary>
        /// Log levels passed as the first argument of log.Write and log.WriteBytes; only these
        /// three are used in this class.
        /// </summary>
        private const int LogError = 0;
        private const int LogInfo = 2;
        private const int LogData = 3;

        /// <summary>
        /// sslState only moves forward: ProcessInput sets SslStarting once the client's flags ask
        /// for TLS and the server allows it, and the next Ao callback sets SslEstablished.
        /// </summary>
        private const int SslNone = 0;
        private const int SslStarting = 1;
        private const int SslEstablished = 2;

        /// <summary>
        /// Command codes are compared with the first byte of a command packet, as returned by
        /// packet.C(); DispatchCommand switches on all of them, and ProcessPacket also checks
        /// ComQuery, ComStmtPrepare and ComQuit for logging and quit handling.
        /// </summary>
        private const int ComSleep = 0;
        private const int ComQuit = 1;
        private const int ComInitDb = 2;
        private const int ComQuery = 3;
        private const int ComFieldList = 4;
        private const int ComConnect = 11;
        private const int ComPing = 14;
        private const int ComTime = 15;
        private const int ComDelayedInsert = 16;
        private const int ComConnectOut = 20;
        private const int ComStmtPrepare = 22;
        private const int ComStmtExecute = 23;
        private const int ComStmtSendLongData = 24;
        private const int ComStmtClose = 25;
        private const int ComStmtReset = 26;
        private const int ComSetOption = 27;

        private MySqlServer multiServer;
        private LvE log;
        private LmG server;
        private ClientInfo clientInfo;
        private SessionState session;
        private StatementCache statements;
        private MySQL.Data.Client.MySQLInformationSchemaConnection systemDataSource;
        /// <summary>
        /// Connection id taken from the shared counter in GetThreadID and placed in the handshake
        /// packet.
        /// </summary>
        private int threadId;
        /// <summary>
        /// Packet sequence number. ReadNextPacket overwrites it from each incoming header and
        /// ProcessPacket steps it for the reply; because it is a byte, it wraps from 255 to 0.
        /// </summary>
        private byte sequence;
        /// <summary>
        /// Stays null until the first ReadNextPacket call, which uses that null to know it must
        /// send the handshake. Afterwards it holds bytes received but not yet framed.
        /// </summary>
        private dmZ inputBuffer;
        /// <summary>
        /// Reply built but not yet written. ProcessInput and Flush only read a new packet while
        /// this is null, so at most one reply is buffered at a time.
        /// </summary>
        private byte[] pendingOutput;
        private LvJ connectedAt;
        private LvJ lastActivity;
        private bool authenticated;
        private bool sslRequested;
        /// <summary>
        /// Challenge sent in the handshake (both random parts joined). CheckPassword needs the same
        /// bytes to verify the client's reply.
        /// </summary>
        private byte[] scramble;
        private int sslState;
        private bool closed;
        private bool hasSocket;
        /// <summary>
        /// Frame-size limit read in a() and passed to LGu.f each time a packet header is parsed.
        /// </summary>
        private long maxPacketSize;

        /// <summary>
        /// The remote address is passed to the base constructor twice. A null socket leaves
        /// hasSocket false, and ProcessInput then writes replies to the log instead of sending
        /// them.
        /// </summary>
        public MySqlSession(MySqlServer multiServer, Socket socket, String remoteAddress, LvE log) : base(multiServer, socket, remoteAddress, remoteAddress) {
            this.multiServer = multiServer;
            this.log = log;
            this.threadId = GetThreadID();
            this.sequence = 0;
            this.inputBuffer = null;
            this.pendingOutput = null;
            this.connectedAt = this.lastActivity = null;
            this.authenticated = false;
            this.sslRequested = false;
            this.sslState = SslNone;
            this.scramble = null;
            this.session = new SessionState();
            this.clientInfo = new ClientInfo();
            this.statements = new StatementCache();
            this.closed = false;
            this.hasSocket = (socket != null);
            this.systemDataSource = null;
        }
        /// <summary>
        /// Must run before any packet is processed, because ProcessPacket, Authenticate and all
        /// encoding helpers read this.server.t. It gives the session a fresh settings object, loads
        /// it from server.I and reads maxPacketSize with 0 as the default. connectedAt and
        /// lastActivity both start at this call's time.
        /// </summary>
        public void a(LmG server) {
            this.connectedAt = this.lastActivity = LvJ.g();
            this.server = server;
            this.server.t = new LHi(new SettingsListener());
            this.server.t.K(this.server.I);
            this.maxPacketSize = this.server.t.f(LHi.i, 0);
        }
        /// <summary>
        /// Returns the databases on which the current user has any permission bit (W result above
        /// zero), sorted by name through m. With no logged-in user the list is empty, so
        /// FindDatabase, GetDriver and ShowDatabases all fail or return nothing before login.
        /// </summary>
        public LmQ[] u() {
            diu<LmQ> databases = new diu<LmQ>();
            if (this.session.User != null) {
                foreach(LmQ db in this.server.cxl.x())
                if (db.W(this.session.User.cyh) > 0) databases.Add(db.u());
            }
            databases.C(new Comparison<LmQ>(this.m));
            return databases.u();
        }
        /// <summary>
        /// Sends raw bytes immediately; ResultStream calls it to push 4096-byte chunks while a
        /// large result is still being built. Send errors are logged rather than thrown, so a
        /// failed chunk does not stop the result loop.
        /// </summary>
        public void x(byte[] buffer) {
            if (this.closed || buffer == null) return;
            try {
                this.d(buffer, (byte) 1);
            } catch (Exception e) {
                if (log != null) log.Write(LogError, this.d(), dHQ.R(e));
            }
        }
        /// <summary>
        /// Marks the session closed and drops buffered input and output. It holds lock P, so it
        /// cannot interleave with AG. Once closed is set, WriteResultSet stops streaming rows and
        /// no further replies are written.
        /// </summary>
        public void R() {
            lock(this.P) {
                this.closed = true;
                this.pendingOutput = null;
                if (this.inputBuffer != null) {
                    try {
                        this.inputBuffer.FU();
                    } catch (IOException) {
                    }
                    this.inputBuffer = null;
                }
            }
        }
        /// <summary>
        /// When a TLS switch is in progress, this connect callback marks it established and
        /// replaces the address text used in the log line and in the server notification.
        /// </summary>
        public override void Ao(int id, String remoteAddress) {
            if (this.sslState == SslStarting) {
                this.sslState = SslEstablished;
                remoteAddress = "SSL Handshake OK";
            }
            if (this.log != null) {
                this.log.Write(LogInfo, this.d(), "Connected: " + remoteAddress);
            }
            this.multiServer.u(this.d(), id, remoteAddress);
        }
        /// <summary>
        /// Releases buffers through R before logging and notifying the server, so no late reply is
        /// written for a disconnected client.
        /// </summary>
        public override void AD(int id, String remoteAddress) {
            this.R();
            if (this.log != null) {
                this.log.Write(LogInfo, this.d(), "Disconnected: " + remoteAddress);
            }
            this.multiServer.l(this.d(), id, remoteAddress);
        }

        /// <summary>
        /// Flush sends a pending reply or produces the next one. On the very first call that reply
        /// is the server handshake, because inputBuffer is still null.
        /// </summary>
        public override void oP() {
            this.Flush();
        }

        /// <summary>
        /// Receive callback. New bytes are appended and packets are processed until the buffer is
        /// empty, a TLS switch starts (the remaining bytes then belong to TLS), the buffer is
        /// released, or a pass consumes nothing because only part of a packet has arrived. Example:
        /// two commands arrive in one read; the first ProcessInput answers the first command, the
        /// loop answers the second, and the loop ends on an empty buffer.
        /// </summary>
        public override void AG(byte[] data, bool recv) {
            lock(this.P) {
                if (this.log != null) this.log.WriteBytes(LogData, this.d(), "", data);
                this.AppendInput(data, false);
                this.ProcessInput();
                while (this.HasInput() && this.sslState != SslStarting) {
                    long left = this.inputBuffer.C();
                    this.ProcessInput();
                    if (this.inputBuffer == null || this.inputBuffer.C() == left) break;
                }
            }
        }
        /// <summary>
        /// Login check. session.User is set only after CheckPassword succeeds. Otherwise the method
        /// throws LC with an access-denied message, with the text of any exception raised during
        /// the check appended.
        /// </summary>
        public void x(string userName, string host, byte[] password, byte[] scramble) {
            // Cleared first so that a failed login never leaves an earlier user in the session.
            this.session.User = null;
            bool isAccessGranted = false;
            string exception = null;
            LHL db = this.multiServer.R(userName);
            if (db != null) {
                try {
                    if (CheckPassword(db.c, password, scramble)) {
                        this.session.User = db.J();
                        isAccessGranted = true;
                        if (this.log != null) this.log.Write(LogInfo, this.d(), ResourceMessages.Format("User {0} connected from {1}:{2}.", userName, dW(), String.Concat(this.du())));
                    }
                } catch (Exception _e1) {
                    exception = dHQ.R(_e1);
                }
            }
            if (!isAccessGranted) {
                throw new LC("Connection", ResourceMessages.Format("Access denied for user '{0}'@'{1}'.{2}", userName, dW(), exception));
            }
        }
        /// <summary>
        /// Permission check that returns an error packet, or null when access is allowed.
        /// FindDatabase throws LC first if the database is not visible to the user. Any shared bit
        /// is enough: flags 16 against permissions 24 gives 16 AND 24 = 16, which is non-zero, so
        /// access is allowed. The table argument is not consulted here.
        /// </summary>
        public Lvp C(int flags, string db, string table) {
            LmQ database = this.FindDatabase(db);
            if ((database.W(this.session.User.cyh) & flags) == 0) {
                return Lvp.r.i(ResourceMessages.Format("Access denied for user '{0}'@'{1}'.{2}", this.session.User.cyh, this.session.User.U, "The user does not have the permission."));
            }
            return null;
        }
        /// <summary>
        /// Increments a counter shared by all sessions under threadLock. Once the counter reaches
        /// 16777215 (the largest 24-bit value), the next id is 1, so ids stay within 1..16777215.
        /// </summary>
        private static int GetThreadID() {
            int result;
            lock(threadLock) {
                if (threadCounter >= 16777215) threadCounter = 0;
                result = ++threadCounter;
            }
            return result;
        }
        /// <summary>
        /// Verifies the client's scrambled password reply against the value LHL.W returns for the
        /// account. An empty reply matches only an account with no stored value. Otherwise the
        /// method computes SHA1(scramble + stored), XORs it with the client bytes and hashes the
        /// result once more; the login succeeds only when that hash equals the stored bytes. Any
        /// exception during the computation is rethrown as LC.
        /// </summary>
        private static bool CheckPassword(string user, byte[] client, byte[] scramble) {
            byte[] friend = LHL.W(user);
            if (client.Length == 0) {
                return (friend == null || friend.Length <= 0) && true;
            }
            if (friend == null) return false;
            try {
                HashAlgorithm alg = SHA1.Create();
                dmZ mix = new dmZ();
                mix.XP(scramble);
                mix.XP(friend);
                byte[] mixed = alg.ComputeHash(mix.b());
                // Reads one client byte for each byte of the 20-byte hash. A reply shorter than
                // that raises an index exception, which the catch turns into LC.
                for (int i = 0;
                    i < mixed.Length;
                    ++i) mixed[i] = (byte)(client[i] ^ mixed[i]);
                mixed = alg.ComputeHash(mixed);
                // When the lengths differ, the code falls through to the final return false.
                if (friend.Length == mixed.Length) {
                    for (int i2 = 0;
                        i2 < friend.Length;
                        ++i2) {
                        if (friend[i2] != mixed[i2]) return false;
                    }
                    return true;
                }
            } catch (Exception e) {
                throw new LC("Connection", dHQ.R(e));
            }
            return false;
        }
        /// <summary>
        /// Maps the statement class to the permission bit that C tests. Any class other than the
        /// four listed needs bit 16, the same bit that UseDatabase, ListFields and login with a
        /// database require.
        /// </summary>
        private static int GetRequiredPermission(Gv cmd) {
            if (cmd is Qb) return 8;
            if (cmd is Hb) return 4;
            if (cmd is HC) return 1;
            if (cmd is QJ) return 2;
            return 16;
        }
        /// <summary>
        /// Chooses a database name in this order: the SHOW statement's own database, the schema of
        /// the statement's table, then its catalog, then the session's current database. A null
        /// command goes straight to the session database. The result is null or empty when none
        /// applies.
        /// </summary>
        private string GetDatabaseName(Gv cmd) {
            string databaseName = null;
            if (cmd is LGb) {
                databaseName = ((LGb) cmd).J();
            } else if (cmd != null) {
                QG database = cmd.It();
                if (database != null) {
                    string catalog = database.C();
                    string schema = database.b();
                    if (!ib.TO(schema)) {
                        databaseName = schema;
                    } else if (!ib.TO(catalog)) {
                        databaseName = catalog;
                    }
                }
            }
            if (ib.TO(databaseName) && this.session.Database != null) {
                databaseName = this.session.Database.a;
            }
            return databaseName;
        }
        /// <summary>
        /// Runs one command and serializes its result, either a single object or an array, into
        /// wire packets numbered from stamp. Any failure in dispatch or serialization becomes one
        /// error packet carrying the same stamp. Returns null when every byte has already been
        /// flushed by ResultStream.
        /// </summary>
        private byte[] BuildResponse(byte stamp, LvS packet, Encoding encoding) {
            Lvp error = null;
            object response = null;
            long time = 0L;
            try {
                long start = dvZ.a();
                response = this.DispatchCommand(packet, encoding);
                time = dvZ.a() - start;
                // A reply of type Lvp is an error and is handled by the shared error path at the
                // end, not by the packet loop.
                if (response is Lvp) error = (Lvp) response;
            } catch (Exception e) {
                error = Lvp.p.i(dHQ.R(e));
            }
            if (error == null) {
                try {
                    // A single reply is wrapped in a one-element array so one loop handles both
                    // single statements and multi-statement batches.
                    object[] packets = (response is object[]) ? ((object[]) response) : new object[]{
                        response
                    };
                    ResultStream stream = new ResultStream(this);
                    byte[] tick = new byte[]{
                        stamp
                    };
                    for (int i = 0; i < packets.Length; i++) {
                        // Tells the client whether another result follows this one in the same
                        // reply.
                        bool more = i + 1 < packets.Length;
                        object item = packets[i];
                        if (item is LmT) {
                            LmT stat = (LmT) item;
                            stream.ss(LGu.C(tick[0], stat.i(), stat.V(), stat.y(), stat.Q(), more, encoding));
                            if (this.log != null) this.log.Write(LogInfo, this.d(), ResourceMessages.Format("The {0} successful: {1} results ({2} ms).", "OK Packet", 0, time));
                        } else if (item is Lmp) {
                            Lmp eof = (Lmp) item;
                            stream.ss(LGu.C(tick[0], eof.b(), eof.N(), more));
                            if (this.log != null) this.log.Write(LogInfo, this.d(), ResourceMessages.Format("The {0} successful: {1} results ({2} ms).", "EOF Packet", 0, time));
                        } else if (item is LmC) {
                            LmC data = (LmC) item;
                            // Column definitions are labelled with the session's current database.
                            String database = GetDatabaseName(null);
                            try {
                                int count = this.WriteResultSet(stream, tick, database, data, more, encoding);
                                if (this.log != null) this.log.Write(LogInfo, this.d(), ResourceMessages.Format("The {0} successful: {1} results ({2} ms).", "Data Result Packet", count, time));
                            }
                            finally {
                                // The result is released in finally, even if writing it throws.
                                data.C();
                            }
                        } else if (item is LmJ) {
                            LmJ fields = (LmJ) item;
                            stream.ss(LGu.Q(tick[0], fields, more, encoding));
                            if (this.log != null) this.log.Write(LogInfo, this.d(), ResourceMessages.Format("The {0} successful: {1} results ({2} ms).", "Field Result Packet", 0, time));
                        } else if (item is Lvp) {
                            stream.ss(LGu.T(tick[0], (Lvp) item, encoding));
                            if (this.log != null) this.log.Write(LogError, this.d(), ResourceMessages.Format("The {0} successful: {1} results ({2} ms).", "Error Packet", 0, time));
                        } else if (item is Lmr) {
                            stream.ss(LGu.p(tick[0], (Lmr) item, more, encoding));
                            if (this.log != null) this.log.Write(LogInfo, this.d(), ResourceMessages.Format("The {0} successful: {1} results ({2} ms).", "Prepared OK Packet", 0, time));
                        }
                        // Advanced once per reply item. For a result set, WriteResultSet has
                        // already advanced tick for every packet except its final EOF, so this
                        // line accounts for that EOF. Example: stamp 1, 2 columns, 3 rows: column
                        // count 1, definitions 2-3, EOF 4, rows 5-7, final EOF 8, and tick becomes
                        // 9.
                        tick[0] = (byte)(tick[0] + 1);
                    }
                    // MX is the number of bytes still buffered after the automatic 4096-byte
                    // flushes.
                    return stream.MX() == 0 ? null : stream.MF();
                } catch (Exception e) {
                    error = Lvp.C.i(dHQ.R(e));
                }
            }
            // Releases a result set that failed partway through writing.
            if (response is LmC) {
                ((LmC) response).C();
            }
            // If no specific error was captured, the generic Lvp.p error is sent.
            if (error == null) {
                error = Lvp.p;
            }
            if (log != null) {
                log.Write(LogError, this.d(), error.b());
            }
            return LGu.T(stamp, error, encoding);
        }
        /// <summary>
        /// Maps the command byte to a handler. The reply can be LmT (OK), Lvp (error), LmC (result
        /// set), LmJ (field list), Lmr (prepared), LmO, Lmp (EOF), or an object array for several
        /// statements. Exceptions thrown by handlers are logged and returned as Lvp.T errors
        /// instead of propagating.
        /// </summary>
        private object DispatchCommand(LvS packet, Encoding encoding) {
            int command = packet.C();
            try {
                switch (command) {
                    case ComQuit:
                        return Quit();
                    case ComInitDb:
                        return this.UseDatabase(packet.Q());
                    case ComQuery:
                        return this.ExecuteQuery(packet.Q(), null);
                    case ComFieldList:
                        return this.ListFields(packet.Q());
                    case ComPing:
                        return new LmT();
                    case ComStmtPrepare:
                        return this.Prepare(packet.Q());
                    case ComStmtExecute:
                        return this.ExecuteStatement(packet.l(), packet.p());
                    case ComStmtClose:
                        return this.CloseStatement(packet.l());
                    case ComStmtSendLongData:
                        return this.AppendLongData(packet.l(), (int) packet.b(), packet.p());
                    case ComStmtReset:
                        return this.ResetStatement(packet.l());
                    // These commands are answered with a plain OK and do nothing else.
                    case ComSleep:
                    case ComConnect:
                    case ComTime:
                    case ComDelayedInsert:
                    case ComConnectOut:
                        return new LmT();
                    case ComSetOption:
                        return SetOption();
                    default:
                        return Lvp.T.i(ResourceMessages.Format("The command '{0}' is not supported.", command));
                }
            } catch (Exception e) {
                if (log != null) log.Write(LogError, this.d(), dHQ.R(e));
                return Lvp.T.i(dHQ.R(e));
            }
        }
        /// <summary>
        /// Parses the client's handshake response: capability flags, maximum packet size, character
        /// set id, 23 filler bytes, user name, length-prefixed auth reply, then an optional
        /// database or plugin name. The size and the collation names go into session settings.
        /// Returns null on success and an error packet for bad credentials. Malformed or
        /// unsupported packets throw LC.
        /// </summary>
        private Lvp Authenticate(byte[] handshake) {
            Lur stream = new Lur(handshake);
            LHi settings = this.server.t;
            try {
                stream.sn();
                stream.sv();
                this.clientInfo.Flags = stream.sB();
                long maximumPacketSize = stream.sB();
                // A non-positive size from the client is replaced by q (1073741824, which is 2^30
                // bytes) before it is stored.
                if (maximumPacketSize <= 0L) maximumPacketSize = q;
                settings.T(LHi.i, String.Concat(maximumPacketSize));
                int localeIndex = stream.sv();
                // The client's charset id must map to a known collation. That collation becomes
                // both the client setting and the result setting, and its encoding decodes the
                // following strings.
                LvH locale = LvH.J(localeIndex);
                if (locale == null) throw new LC("Connection", ResourceMessages.Format("The protocol version must greater than 4.1."));
                settings.T(LHi.c, locale.R());
                settings.T(LHi.E, locale.R());
                stream.DZ(23);
                // A packet that ends here with the TLS flag set is the short TLS request. It is
                // rejected as a handshake error, and ProcessPacket then switches to TLS instead of
                // replying.
                if (!stream.st() && (this.clientInfo.Flags & 2048) > 0) throw new LC("Connection", ResourceMessages.Format("Invalid handshake authentication packet."));
                this.clientInfo.UserName = LGu.N(stream, locale.Q(), locale.f());
                int length = (int) LGu.C(stream);
                byte[] authResponse = stream.DZ(length);
                string databaseName = null;
                if (stream.st()) {
                    databaseName = LGu.N(stream, locale.Q(), locale.f());
                }
                // When LGu.b says the string just read is a plugin name rather than a database, it
                // is moved into AuthPlugin.
                if (LGu.b(databaseName)) {
                    this.clientInfo.AuthPlugin = databaseName;
                    databaseName = null;
                }
                string communitySet = null;
                // An extra string is read only when the plugin matches LGu.F; it is passed as the
                // host argument of the login check.
                if (authResponse != null && this.clientInfo.AuthPlugin != null && ib.dk(LGu.F, this.clientInfo.AuthPlugin)) communitySet = LGu.N(stream, locale.Q(), locale.f());
                try {
                    this.x(this.clientInfo.UserName, communitySet, authResponse, this.scramble);
                }
                catch (LC e) {
                    return Lvp.r.i(dHQ.R(e));
                }
                // The initial database comes either from the string read earlier or from the next
                // string in the packet.
                if (databaseName != null || stream.st()) {
                    String promotion = null;
                    if (databaseName != null) {
                        promotion = databaseName;
                        databaseName = null;
                    } else {
                        promotion = LGu.N(stream, locale.Q(), locale.f());
                    }
                    if (promotion != null && promotion.Length > 0) {
                        // The user needs permission bit 16 on the requested database, otherwise
                        // the whole login fails with that message.
                        Lvp error = this.C(16, promotion, null);
                        if (error != null) throw new LC("Connection", error.b());
                        this.session.Database = this.FindDatabase(promotion);
                    }
                }
                // Flag 512 is required. It is checked only after the login itself, so credentials
                // are validated first.
                if ((this.clientInfo.Flags & 512) == 0) throw new LC("Connection", ResourceMessages.Format("The protocol version must greater than 4.1."));
                return null;
            }
            catch (IOException) {
                throw new LC("Connection", ResourceMessages.Format("Invalid handshake authentication packet."));
            }
        }
        /// <summary>
        /// The client encoding comes from setting LHi.c. An unknown collation falls back to LvH.E,
        /// and GetClientCharsetId falls back to id 8 in the same case.
        /// </summary>
        private Encoding GetClientEncoding() {
            LHi settings = this.server.t;
            String clientCollation = settings.O(LHi.c);
            LvH collation = LvH.T(clientCollation);
            return (collation == null) ? LvH.E : collation.Q();
        }
        private int GetClientCharsetId() {
            LHi settings = this.server.t;
            String clientCollation = settings.O(LHi.c);
            LvH collation = LvH.T(clientCollation);
            return (collation == null) ? 8 : collation.C();
        }
        /// <summary>
        /// The result encoding comes from LHi.E, or from LHi.X when LHi.E is empty. The two helpers
        /// below use the same lookup and fall back to 8 for the charset id and for the maximum
        /// length.
        /// </summary>
        private Encoding GetResultEncoding() {
            string obj = this.server.t.O(LHi.E);
            if (ib.TO(obj)) obj = this.server.t.O(LHi.X);
            var collation = LvH.T(obj);
            return (collation == null) ? LvH.E : collation.Q();
        }
        private int GetResultCharsetId() {
            string obj = this.server.t.O(LHi.E);
            if (ib.TO(obj)) obj = this.server.t.O(LHi.X);
            var collation = LvH.T(obj);
            return (collation == null) ? 8 : collation.C();
        }
        private int GetResultMaxLength() {
            string obj = this.server.t.O(LHi.E);
            if (ib.TO(obj)) obj = this.server.t.O(LHi.X);
            var collation = LvH.T(obj);
            return (collation == null) ? 8 : collation.S();
        }
        /// <summary>
        /// Central state machine. A null argument means the server handshake must be sent. Before
        /// login, a packet is treated as the handshake response; after login, as a command. The
        /// incoming sequence is stepped once here so replies carry the next number, and once more
        /// in finally. Example: a command with sequence 0 gives reply stamp 1 and leaves sequence
        /// at 2 until the next header overwrites it. The handshake itself goes out with 0.
        /// </summary>
        private byte[] ProcessPacket(byte[] response) {
            if (response != null) ++this.sequence;
            byte[] buffer = null;
            try {
                Encoding encoding = this.GetResultEncoding();
                Lvp rlt = null;
                if (!this.authenticated) {
                    if (response == null) {
                        try {
                            // The two random parts sent in the handshake are joined and kept,
                            // because CheckPassword needs exactly this challenge.
                            byte[] inspector = LGu.i();
                            byte[] metadata = LGu.C();
                            dmZ thread = new dmZ();
                            thread.XP(inspector);
                            thread.XP(metadata);
                            this.scramble = thread.b();
                            return LGu.J(this.sequence, this.threadId, inspector, metadata, this.server.o, this.server.M);
                        } catch (Exception e) {
                            rlt = Lvp.cwx.i(dHQ.R(e));
                        }
                    } else {
                        try {
                            rlt = this.Authenticate(response);
                        } catch (LC e) {
                            rlt = Lvp.cwx.i(dHQ.R(e));
                        }
                        // Read from the client flags even when the login failed, because a failed
                        // parse of the short TLS request is how a TLS switch begins.
                        this.sslRequested = ((this.clientInfo.Flags & 2048) == 2048);
                        if (rlt == null) {
                            this.authenticated = true;
                            // Successful login is acknowledged with an OK packet that has zero
                            // counts and an empty message.
                            return LGu.C(this.sequence, 0, 0, 0, "", false, encoding);
                        }
                        // During a pending TLS request no error reply is sent. ProcessInput sees
                        // the null reply and sslRequested, and starts the switch.
                        if (!this.authenticated && this.sslRequested && this.sslState == SslNone) return null;
                    }
                } else {
                    try {
                        LvS packet = LvS.u(response, encoding);
                        if (packet != null) {
                            int error = packet.C();
                            if (error == ComQuery) {
                                if (log != null) log.Write(LogInfo, this.d(), LvS.i(error) + ":" + packet.Q());
                            } else if (error == ComStmtPrepare) {
                                if (log != null) log.Write(LogInfo, this.d(), LvS.i(error) + ":" + packet.Q());
                            } else if (error == ComQuit) {
                                if (log != null) log.Write(LogInfo, this.d(), LvS.i(error));
                                // After quit handling no reply packet is produced.
                                this.dH();
                                return null;
                            }
                            else if (log != null) log.Write(LogInfo, this.d(), LvS.i(error));
                        }
                        return buffer = this.BuildResponse(this.sequence, packet, encoding);
                    } catch (LmA e) {
                        if (log != null) log.Write(LogError, this.d(), ResourceMessages.Format("The query failed: '{0}'.", dHQ.R(e)));
                        rlt = Lvp.p.i(dHQ.R(e));
                    }
                }
                // A generic error reply is the fallback when no specific error object was
                // produced.
                if (rlt == null) {
                    buffer = LGu.T(this.sequence, Lvp.p, encoding);
                    if (log != null) {
                        log.Write(LogError, this.d(), ResourceMessages.Format("Unknown command."));
                    }
                } else {
                    buffer = LGu.T(this.sequence, rlt, encoding);
                    if (log != null) {
                        log.Write(LogError, this.d(), rlt.b());
                    }
                }
                return buffer;
            }
            finally {
                // Runs on every path, including the early returns for the handshake and for quit.
                ++this.sequence;
            }
        }
        /// <summary>
        /// Records the activity time and appends bytes to the input buffer, creating the buffer if
        /// needed. With clear set, the buffer is emptied first; ReadNextPacket uses this to keep
        /// only the unconsumed tail. Write errors are ignored.
        /// </summary>
        private void AppendInput(byte[] newBuffer, bool clear) {
            this.lastActivity = LvJ.g();
            if (this.inputBuffer == null) {
                this.inputBuffer = new dmZ();
            }
            if (clear) this.inputBuffer.H();
            try {
                this.inputBuffer.XP(newBuffer);
            } catch (IOException) {
            }
        }
        /// <summary>
        /// Reads a new reply only when none is pending. On the first call that reply is the
        /// handshake. It is sent unless the session is closed, and pendingOutput is cleared on
        /// every path so a reply is never sent twice.
        /// </summary>
        private void Flush() {
            try {
                if (this.pendingOutput == null) {
                    this.pendingOutput = this.ReadNextPacket();
                }
                if (!this.closed && this.pendingOutput != null) {
                    this.d(this.pendingOutput, (byte) 1);
                }
                this.pendingOutput = null;
            }
            catch (Exception e) {
                if (log != null) log.Write(LogError, this.d(), dHQ.R(e));
                this.pendingOutput = null;
            }
        }
        /// <summary>
        /// Under lock P, the first call creates the buffer and returns the handshake. Later calls
        /// frame one packet. LGu.f fills slot 0 with the payload length and slot 1 with the
        /// sequence, enforcing maxPacketSize. The total size adds 3 length bytes and 1 sequence
        /// byte. Example: a payload of 5 in a 12-byte buffer processes 9 bytes and keeps 3. An
        /// incomplete packet returns null and leaves the buffer untouched.
        /// </summary>
        private byte[] ReadNextPacket() {
            lock(this.P) {
                if (this.inputBuffer == null) {
                    this.inputBuffer = new dmZ();
                    return this.ProcessPacket(null);
                } else if (this.inputBuffer.C() > 0L) {
                    byte[] buffer = this.inputBuffer.b();
                    int[] sliceBuffer = new int[2];
                    try {
                        LGu.f(buffer, sliceBuffer, this.maxPacketSize);
                    } catch (LC e) {
                        if (log != null) log.Write(LogError, this.d(), dHQ.R(e));
                        // A framing error drops all buffered input, because the packet boundary
                        // can no longer be trusted, and answers with an error one sequence number
                        // ahead.
                        this.inputBuffer.H();
                        return LGu.T((byte)(this.sequence + 1), Lvp.p.i(dHQ.R(e)), this.GetResultEncoding());
                    }
                    int size = sliceBuffer[0] + 3 + 1;
                    // The header's sequence is stored before ProcessPacket steps it for the reply.
                    this.sequence = (byte) sliceBuffer[1];
                    if (size <= buffer.Length) {
                        byte[] buffer_ = new byte[size];
                        byte[] buffer_next = new byte[buffer.Length - size];
                        dvZ.o(buffer, 0, buffer_, 0, size);
                        dvZ.o(buffer, size, buffer_next, 0, buffer.Length - size);
                        this.AppendInput(buffer_next, true);
                        return this.ProcessPacket(buffer_);
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Reads at most one packet into pendingOutput, then checks for a TLS switch, then sends.
        /// The switch check must come after the TLS request packet has been handled (it produces no
        /// reply) and before anything else is written. The input buffer is emptied before dL so
        /// those bytes are not parsed as MySQL packets.
        /// </summary>
        private void ProcessInput() {
            if (this.pendingOutput == null) {
                try {
                    this.pendingOutput = this.ReadNextPacket();
                }
                catch (Exception e) {
                    if (log != null) log.Write(LogError, this.d(), dHQ.R(e));
                }
            }
            if (this.server.M && this.sslRequested && this.sslState == SslNone) {
                this.sslState = SslStarting;
                try {
                    // bytes after the SSL request are the client's first TLS bytes
                    byte[] pending = this.inputBuffer != null ? this.inputBuffer.b() : null;
                    this.AppendInput(new byte[0], true);
                    this.dL(pending);
                }
                catch (Exception e) {
                    if (log != null) log.Write(LogError, this.d(), dHQ.R(e));
                }
            }
            if (!this.closed && this.pendingOutput != null) {
                try {
                    // Without a socket the reply is only written to the data log.
                    if (this.hasSocket) {
                        this.d(this.pendingOutput, (byte) 1);
                    } else {
                        if (log != null) log.WriteBytes(LogData, this.d(), "", this.pendingOutput);
                        if (log != null) log.WriteBytes(LogData, this.d(), "", this.pendingOutput);
                    }
                    this.pendingOutput = null;
                }
                catch (Exception e) {
                    if (log != null) log.Write(LogError, this.d(), dHQ.R(e));
                    this.pendingOutput = null;
                }
            }
        }
        /// <summary>
        /// True only when a buffer exists and holds at least one unread byte.
        /// </summary>
        private bool HasInput() {
            bool result = this.inputBuffer != null && this.inputBuffer.C() > 0L;
            return result;
        }
        /// <summary>
        /// Writes one result set: column count, one definition per column, EOF, the rows, and a
        /// final EOF. Every packet except the final EOF uses tick[0] and then advances it.
        /// Streaming results (R true) are read until Q returns false and stop early with no final
        /// EOF if the session closes. Other results are written by index from 0 to b()-1. Returns
        /// the number of rows written; any exception becomes a generic protocol LC.
        /// </summary>
        private int WriteResultSet(Lup stream, byte[] tick, string database, LmC data, bool more, Encoding encoding) {
            int packetsSent = 0;
            if (data == null) {
                throw new LC("Protocol", ResourceMessages.Format("The data packet cannot be null."));
            }
            try {
                stream.ss(LGu.H(tick[0]++, data.l(), null));
                for (int i = 0;
                    i < data.l();
                    i++) {
                    LmZ desc = data.V(i);
                    stream.ss(LGu.e(tick[0]++, desc, database, false, encoding));
                }
                stream.ss(LGu.C(tick[0]++, 0, 0, more));
                if (data.R()) {
                    while (data.Q()) {
                        if (this.closed) return packetsSent;
                        stream.ss(LGu.R(tick[0]++, data, -1, encoding));
                        packetsSent++;
                    }
                } else {
                    for (int i = 0;
                        i < data.b();
                        i++) {
                        stream.ss(LGu.R(tick[0]++, data, i, encoding));
                    }
                    packetsSent = data.b();
                }
                stream.ss(LGu.C(tick[0], 0, 0, more));
                return packetsSent;
            }
            catch (Exception) {
                throw new LC("Protocol", ResourceMessages.Format("Error creating EOF packet."));
            }
        }
        /// <summary>
        /// Goes through FindDatabase, so a database the user cannot see throws LC before any driver
        /// lookup. The driver returned by multiServer.g may be null.
        /// </summary>
        private LvL GetDriver(string database) {
            var db = this.FindDatabase(database);
            return this.multiServer.g(db);
        }
        /// <summary>
        /// Built once per session, on the first INFORMATION_SCHEMA select, with a driver registered
        /// for each database visible at that moment. Databases that become visible later are not
        /// added, because the connection is only built while the field is null.
        /// </summary>
        private LvL GetSystemDriver() {
            if (this.systemDataSource == null) {
                this.systemDataSource = new MySQL.Data.Client.MySQLInformationSchemaConnection();
                try {
                    this.systemDataSource.MG();
                } catch (Exception e) {
                    throw new LC("acquireSystemDataSource", ib.jW(e));
                }
                foreach(LmQ database in this.u()) {
                    LvL driver = this.GetDriver(database.a);
                    if (driver != null) {
                        this.systemDataSource.Set(database, driver);
                    }
                }
            }
            return this.systemDataSource;
        }
        /// <summary>
        /// Searches only the databases the current user may see, comparing names with ib.dk. With
        /// no match, including before login, it throws an unknown-database LC.
        /// </summary>
        private LmQ FindDatabase(String name) {
            foreach(LmQ database__1 in this.u())
            if (ib.dk(database__1.a, name)) {
                return database__1;
            }
            throw new LC("Connection", ResourceMessages.Format("Unknown database '{0}'.", name));
        }
        /// <summary>
        /// Calls dA and then replies with a plain OK.
        /// </summary>
        private object Quit() {
            this.dA();
            var result = new LmT();
            return result;
        }
        /// <summary>
        /// Needs permission bit 16. Denial is returned as an error packet, while an unknown
        /// database throws from FindDatabase. On success the session's current database changes and
        /// an OK with a message is returned.
        /// </summary>
        private object UseDatabase(string database) {
            var error = this.C(16, database, null);
            if (error != null) return error;
            this.session.Database = this.FindDatabase(database);
            return new LmT(0, 0, 0, ResourceMessages.Format("Database Changed."));
        }

        /// <summary>
        /// Splits the SQL text into statements and runs them in order, collecting one reply per
        /// statement. Processing stops at the first error, so later entries stay null and
        /// BuildResponse writes nothing for them. A single statement returns its reply directly;
        /// more than one returns the array.
        /// </summary>
        private object ExecuteQuery(string sql, CQ message) {
            Qy[] query;
            try {
                query = Qy.V(sql, SqlStatementFactory.GetInstance());
            } catch (Exception e) {
                throw new LC("Connection", dHQ.R(e));
            }
            object[] intent = new object[query.Length];
            for (int i = 0;
                i < query.Length;
                ++i) {
                Qy line = query[i];
                Gv declaration = line.E();
                try {
                    // Only select, call and the three update-type classes are checked here. Other
                    // statement kinds run without a permission check.
                    if (declaration is Qb || declaration is HC || declaration is QJ || declaration is Hb || declaration is GQ) {
                        Lvp denied = this.CheckStatementPermission(declaration);
                        if (denied != null) { intent[i] = denied; break; }
                    }
                    if (declaration is Qb) intent[i] = this.ExecuteSelect(line, message);
                    else if (declaration is HC) {
                        int result = this.ExecuteUpdate(line, message);
                        intent[i] = new LmT(result, 0, 0, "");
                    } else if (declaration is QJ) {
                        int result = this.ExecuteUpdate(line, message);
                        intent[i] = new LmT(result, 0, 0, "");
                    } else if (declaration is Hb) {
                        int result = this.ExecuteUpdate(line, message);
                        intent[i] = new LmT(result, 0, 0, "");
                    } else if (declaration is TransactionStatement) intent[i] = this.Acknowledge((TransactionStatement) declaration);
                    else if (declaration is GQ) intent[i] = this.CallProcedure(line);
                    else if (declaration is DescribeStatement) intent[i] = this.Describe((DescribeStatement) declaration);
                    else if (declaration is LGb) intent[i] = this.Show(line);
                    else if (declaration is SetStatement) intent[i] = this.SetVariables((SetStatement) declaration);
                    else if (declaration is LGW) {
                        LGW def = (LGW) declaration;
                        intent[i] = this.SelectVariable(def.a(), def.x());
                    } else if (declaration is LGE) intent[i] = this.Grant((LGE) declaration);
                    else if (declaration is UseStatement) {
                        string database = ((UseStatement) declaration).GetDatabaseName();
                        intent[i] = this.UseDatabase(database);
                    } else intent[i] = new LmT();
                    // A statement that fails ends the batch, as its error is the last reply.
                    if (intent[i] is Lvp) break;
                }
                catch (LC e) {
                    // The failing statement's text and the exception are logged together at info
                    // level before the error reply replaces the statement's result.
                    if (log != null) {
                        dmO blindness = new dmO();
                        blindness.Uj(ResourceMessages.Format("Failure executing the SQL statement '{0}'.", line.p())).Uj("\r\n");
                        blindness.Uj(dHQ.R(e));
                        log.Write(LogInfo, this.d(), blindness.ToString());
                    }
                    intent[i] = Lvp.T.i(dHQ.R(e));
                    break;
                }
            }
            // A one-element batch is unwrapped so the client gets a single reply instead of a
            // multi-result sequence.
            return intent.Length == 1 ? intent[0] : intent;
        }

        /// <summary>
        /// Selects of a recognized built-in function and selects on INFORMATION_SCHEMA need no
        /// check. Every other statement needs the bit chosen by GetRequiredPermission on its
        /// database, with the table name from O() passed along.
        /// </summary>
        private Lvp CheckStatementPermission(Gv declaration) {
            if (declaration is Qb && SqlFunctionDetector.FindSpecialFunction(declaration) != null) return null;
            string database = GetDatabaseName(declaration);
            if (declaration is Qb && ib.dk(database, "INFORMATION_SCHEMA")) return null;
            return this.C(GetRequiredPermission(declaration), database, declaration.O());
        }

        /// <summary>
        /// Needs bit 16 on the current database. The field list itself is built by xs.
        /// </summary>
        private object ListFields(string name) {
            var error = this.C(16, this.GetDatabaseName(null), null);
            if (error != null) return error;
            return this.xs(name);
        }
        /// <summary>
        /// Parses one statement. A syntax error returns an error packet that quotes the SQL. It
        /// then checks the permission the statement kind needs, caches it with the current result
        /// charset id, and returns its id, column definitions and parameter definitions to the
        /// client.
        /// </summary>
        private object Prepare(string sql) {
            Qy decl;
            try {
                decl = Qy.J(sql);
            } catch (Exception) {
                return Lvp.H.i(ResourceMessages.Format("There is an error in the SQL syntax; check the manual that corresponds to your '{0}' for the right syntax for SQL '{1}'", LvC.L, sql));
            }
            Gv command = decl.E();
            int type = GetRequiredPermission(command);
            string database = GetDatabaseName(decl.E());
            string target = command.O();
            {
                Lvp result = this.C(type, database, target);
                if (result != null) return result;
            }
            int count = this.GetResultCharsetId();
            PreparedStatement statement = this.statements.Add(decl, count);
            return new Lmr((int) statement.Id, statement.Columns, statement.Parameters);
        }
        /// <summary>
        /// Removing an unknown handle does nothing. The reply is always LmO.
        /// </summary>
        private object CloseStatement(long handle) {
            this.statements.Remove(handle);
            var error = new LmO();
            return error;
        }
        /// <summary>
        /// Decodes a statement-execute payload: a flags byte, an iteration count, a null bitmap of
        /// (count+7)/8 bytes, and a new-types flag followed by one 2-byte type per parameter.
        /// Values then follow for parameters that are not null and have no buffered long data.
        /// Without new types, stmt.Types keeps the types from the previous execution.
        /// </summary>
        private object ExecuteStatement(long handle, byte[] value) {
            PreparedStatement stmt = this.statements.Get(handle);
            if (stmt == null) throw new LC("Connection", ResourceMessages.Format("No prepared SQL statement."));
            Lur reader = new Lur(value);
            int count = stmt.Parameters.Length;
            Encoding encoding = this.GetClientEncoding();
            int clientCharsetID = this.GetClientCharsetId();
            int[] typeToMethod = stmt.Types;
            object[] reg = new object[count];
            try {
                reader.sv();
                reader.sB();
                if (count > 0) {
                    // The null bitmap has one bit per parameter. Example: 10 parameters need 2
                    // bytes, and parameter 9 is null when bit 1 of byte 1 is set.
                    byte[] unmodifiable = reader.DZ((count + 7) / 8);
                    int typePorts = reader.sv();
                    if (typePorts == 1) {
                        for (int i = 0;
                            i < count;
                            ++i) typeToMethod[i] = reader.sk() & 32767;
                    }
                    for (int i = 0;
                        i < count;
                        ++i) {
                        bool short_ = (unmodifiable[i / 8] & 1 << i % 8) > 0;
                        // Parameters with long data already buffered are skipped here and filled
                        // in the next loop.
                        if (stmt.Values[i] == null) {
                            reg[i] = short_ ? null : SqlTypeConverter.ReadValue(typeToMethod[i], reader, encoding);
                        }
                    }
                }
                for (int i = 0;
                    i < count;
                    ++i) {
                    byte[] group = (byte[]) stmt.Values[i];
                    if (group != null) {
                        int type = typeToMethod[i];
                        // For type codes 15 and 249 through 254, buffered long data is decoded
                        // with the client charset id and appended to any value read from the
                        // payload.
                        if (type == 15 || type >= 249 && type <= 254) {
                            object list = reg[i];
                            dmO cube = new dmO();
                            if (list != null) {
                                cube.Uj((string) list);
                            }
                            cube.Uj(LvH.a(group, clientCharsetID));
                            reg[i] = cube.ToString();
                        }
                    }
                }
                // Buffered long data is dropped after use, so it does not carry into the next
                // execution.
                stmt.Values = new object[count];
            }
            catch (IOException e) {
                throw new LC("Connection", dHQ.R(e));
            }
            var message = new CQ();
            for (int i = 0;
                i < count;
                ++i) message.Add(new CH(null, reg[i]));
            Gv declaration = stmt.Query.E();
            // Update-type statements reply with the affected-row count in an OK packet. Anything
            // else runs as a select.
            if (declaration is HC || declaration is QJ || declaration is Hb) return new LmT(this.ExecuteUpdate(stmt.Query, message), 0, 0, "");
            LmC result = this.ExecuteSelect(stmt.Query, message);
            if (result != null) {
                result.i(true);
            }
            return result;
        }
        /// <summary>
        /// Appends one chunk to the bytes buffered for a parameter. Example: chunks "ab" then "cd"
        /// leave "abcd". A position outside the parameter range or a null chunk is ignored. The
        /// reply is always LmO, while an unknown handle throws LC.
        /// </summary>
        private object AppendLongData(long handle, int pos, byte[] add) {
            PreparedStatement stmt = this.statements.Get(handle);
            if (stmt == null) throw new LC("Connection", ResourceMessages.Format("No prepared SQL statement."));
            if (pos > -1 && pos < stmt.Parameters.Length && add != null) {
                dmZ container = new dmZ();
                try {
                    byte[] called = (byte[]) stmt.Values[pos];
                    try {
                        if (called != null) {
                            container.XP(called);
                        }
                        container.XP(add);
                    } catch (IOException e) {
                        throw new LC("Connection", dHQ.R(e));
                    }
                    stmt.Values[pos] = container.b();
                } finally {
                    try {
                        container.FU();
                    } catch (IOException) {
                    }
                }
            }
            var result = new LmO();
            return result;
        }
        /// <summary>
        /// Clears every buffered long-data value of the statement and replies OK. An unknown handle
        /// throws LC.
        /// </summary>
        private object ResetStatement(long handle) {
            PreparedStatement stmt = this.statements.Get(handle);
            if (stmt == null) throw new LC("Connection", ResourceMessages.Format("No prepared SQL statement."));
            stmt.Values = new object[stmt.Parameters.Length];
            var result = new LmT();
            return result;
        }
        /// <summary>
        /// Option changes are acknowledged with an EOF packet with zero counts; nothing is changed.
        /// </summary>
        private object SetOption() {
            var eof = new Lmp(0, 0);
            return eof;
        }
        /// <summary>
        /// Transaction statements are acknowledged with OK; nothing is sent to a driver.
        /// </summary>
        private object Acknowledge(TransactionStatement use) {
            var result = new LmT();
            return result;
        }
        /// <summary>
        /// Column metadata for the described table, using the non-FULL column layout and rows from
        /// GetColumns.
        /// </summary>
        private object Describe(DescribeStatement show) {
            LmZ[] descs = LGG.J(false);
            string database = GetDatabaseName(show);
            string type = show.O();
            dmL records = GetColumns(database, type);
            var data = new LmC(database, descs, records);
            return data;
        }
        /// <summary>
        /// Dispatches on the SHOW kind code returned by d(). Codes 0 and 1, code 31 without the
        /// SESSION scope, and any code not listed fall through to the not-supported LC at the end.
        /// </summary>
        private LmC Show(Qy command) {
            LGb set = (LGb) command.E();
            string database = GetDatabaseName(set);
            switch (set.d()) {
                case 0:
                case 1:
                    break;
                case 2:
                {
                    var data = ShowCharacterSets(set.Ik());
                    return data;
                }
                case 3:
                {
                    var data = ShowCollations(set.Ik());
                    return data;
                }
                case 4:
                {
                    var data = ShowColumns(database, set.Q(), set.O());
                    return data;
                }
                case 8:
                {
                    var data = ShowCreateTable(set.O());
                    return data;
                }
                case 10:
                {
                    var data = ShowDatabases();
                    return data;
                }
                case 15:
                {
                    var data = ShowGrants(set.Ik());
                    return data;
                }
                case 17:
                {
                    var data = ShowIndexes(database, set.O());
                    return data;
                }
                case 25:
                {
                    var data = ShowProcedureStatus(database, set.Ik());
                    return data;
                }
                // Only the SESSION scope of this SHOW kind is answered.
                case 31:
                    if (ib.dk("SESSION", set.Q())) {
                        var data = ShowSessionStatus(set.Ik());
                        return data;
                    }
                    break;
                case 32:
                {
                    var data = this.ShowTableStatus(database, set.Q(), set.Ik());
                    return data;
                }
                case 33:
                {
                    var data = this.ShowTables(database, set.Q(), set.Ik());
                    return data;
                }
                case 34:
                {
                    var data = this.ShowKeys(set.O(), set.Ik());
                    return data;
                }
                case 35:
                {
                    var data = this.ShowVariables(set.Q(), set.Ik());
                    return data;
                }
                case 36:
                {
                    var data = ShowWarnings();
                    return data;
                }
            }
            throw new LC("Connection", ResourceMessages.Format("The SQL statement '{0}' is not supported.", command.p()));
        }
        /// <summary>
        /// LGv.W filters the known charset names by the statement's pattern or condition into
        /// columns. Each surviving name is looked up again and turned into one row; names that no
        /// longer resolve are skipped.
        /// </summary>
        private LmC ShowCharacterSets(HL result) {
            LmZ[] descs = LGG.g;
            var names = new string[LvH.I.Length];
            for (int i = 0;
                i < LvH.I.Length;
                ++i) {
                var collation = LvH.I[i];
                names[i] = collation.R();
            }
            {
                var columns = new dmL();
                LGv.W(names, result, columns);
                var data = new dmL();
                for (int i = 0;
                    i < columns.V();
                    i++) {
                    String id = (String) columns.W(i);
                    var collation = LvH.T(id);
                    if (collation != null) {
                        duL record = new LmS();
                        try {
                            record.Ar("CHARSET", collation.R());
                            record.Ar("DESCRIPTION", collation.H());
                            record.Ar("DEFAULT_COLLATION", collation.p() ?? "");
                            record.Ar("MAXLEN", String.Concat(collation.S()));
                            data.Add(record);
                        } catch (LC e) {
                            throw new LC("Connection", dHQ.R(e));
                        }
                    }
                }
                var reg = new LmC("INFORMATION_SCHEMA", descs, data);
                return reg;
            }
        }
        /// <summary>
        /// Same filtering scheme as ShowCharacterSets, but over collation names, resolved through
        /// LvH.W.
        /// </summary>
        private LmC ShowCollations(HL result) {
            LmZ[] descs = LGG.cyd;
            var names = new string[LvH.I.Length];
            for (int i = 0;
                i < LvH.I.Length;
                ++i) {
                var collation = LvH.I[i];
                names[i] = collation.p();
            }
            {
                var columns = new dmL();
                LGv.W(names, result, columns);
                var data = new dmL();
                for (int i = 0;
                    i < columns.V();
                    i++) {
                    String id = (String) columns.W(i);
                    var collation = LvH.W(id);
                    if (collation != null) {
                        duL row = new LmS();
                        try {
                            row.Ar("COLLATION", collation.p());
                            row.Ar("CHARSET", collation.R());
                            row.Ar("ID", String.Concat(collation.C()));
                            row.Ar("DEFAULT", collation.l() ? "Yes" : "No");
                            row.Ar("COMPILED", collation.b() ? "Yes" : "No");
                            row.Ar("SORTLEN", String.Concat(collation.T()));
                            data.Add(row);
                        } catch (LC e) {
                            throw new LC("Connection", dHQ.R(e));
                        }
                    }
                }
                var definition = new LmC("INFORMATION_SCHEMA", descs, data);
                return definition;
            }
        }
        /// <summary>
        /// The FULL keyword selects the wider column layout. DEFAULT is always null and PRIVILEGES
        /// is a fixed list. KEY shows PRI only for key columns, and EXTRA is auto_increment or
        /// empty.
        /// </summary>
        private LmC ShowColumns(String database, String full, String variableName) {
            bool inclusive = full != null && dmr.u(full, "FULL");
            var descs = LGG.J(inclusive);
            LvL driver = this.GetDriver(database);
            CA[] columns;
            try {
                // Every driver call in this class is made while holding the driver's lock, which
                // serializes sessions that obtain the same driver object.
                lock(driver) {
                    columns = driver.qG(null, null, variableName);
                }
            }
            catch (Exception e) {
                throw new LC("Connection", dHQ.R(e));
            }
            var records = new dmL();
            foreach(CA column in columns) {
                LmS column_record = new LmS();
                column_record.Ar("FIELD", column.E());
                column_record.Ar("TYPE", SqlTypeConverter.GetColumnType(column.O(), new int[2]));
                column_record.Ar("NULL", column.LJ() ? "YES" : "NO");
                column_record.Ar("KEY", column.Ld() ? "PRI" : "");
                column_record.Ar("DEFAULT", (string) null);
                String extra = "";
                if (column.LO()) {
                    extra += "auto_increment";
                }
                column_record.Ar("EXTRA", extra);
                column_record.Ar("PRIVILEGES", "select,insert,update,references");
                column_record.Ar("COMMENT", "");
                records.Add(column_record);
            }
            var reg = new LmC(database, descs, records);
            return reg;
        }
        /// <summary>
        /// Builds CREATE TABLE text from column metadata. Key column lengths are capped at 255. A
        /// comma goes before each column except the first, detected by comparing the text length
        /// with headerLength. Key columns are gathered into one clause; key columns a and b give
        /// PRIMARY KEY(`a`, `b`).
        /// </summary>
        private LmC ShowCreateTable(string name) {
            LmZ[] descs = LGG.s;
            String database = GetDatabaseName(null);
            LvL driver = this.GetDriver(database);
            CA[] columns;
            try {
                lock(driver) {
                    columns = driver.qG(null, null, name);
                }
            } catch (Exception e) {
                throw new LC("Connection", dHQ.R(e));
            }
            dmO defs = new dmO();
            defs.Uj("CREATE TABLE `").Uj(name).Uj("` (");
            int headerLength = defs.a();
            dmO pk = new dmO();
            string delimiter = "\n", space = "  ";
            foreach(CA column in columns) {
                string colName = column.E();
                int size = column.O();
                int length = column.g();
                bool isKey = column.Ld();
                if (isKey && length > 255) {
                    length = 255;
                }
                string dataType = SqlTypeConverter.GetColumnDefinition(size, length, true);
                string nullable = column.LJ() ? "" : "NOT NULL";
                if (defs.a() > headerLength) {
                    defs.Uj(",");
                }
                defs.Uj(delimiter).Uj(space).Uj("`").Uj(colName).Uj("`");
                defs.Uj(" ").Uj(dataType);
                if (nullable != "") {
                    defs.Uj(" ").Uj(nullable);
                }
                if (isKey) {
                    if (pk.a() > 0) {
                        pk.Uj(", ");
                    }
                    pk.Uj("`").Uj(colName).Uj("`");
                }
            }
            if (pk.a() > 0) {
                defs.Uj(", ").Uj(delimiter).Uj(space).Uj("PRIMARY KEY(").Uj(pk.ToString()).Uj(")");
            }
            defs.Uj(delimiter).Uj(")  DEFAULT CHARSET=utf8");
            duL row = new LmS();
            row.Ar("CREATE_TABLE", defs.ToString());
            dmL records = new dmL();
            records.Add(row);
            var data = new LmC(database, descs, records);
            return data;
        }
        /// <summary>
        /// One row per database visible to the user, in the sorted order produced by u().
        /// </summary>
        private LmC ShowDatabases() {
            LmZ[] descs = LGG.O("Database", "Database", "Database");
            dmL records = new dmL();
            foreach(LmQ database in this.u()) {
                duL row = new LmS();
                row.Ar("Database", database.a);
                records.Add(row);
            }
            var data = new LmC("INFORMATION_SCHEMA", descs, records);
            return data;
        }
        /// <summary>
        /// One row per key column. SEQ_IN_INDEX counts key columns 1, 2, 3 in metadata order, and
        /// each index is named after its column with "_UNIQUE" appended.
        /// </summary>
        private LmC ShowIndexes(string database, string table) {
            LmZ[] descs = LGG.Y;
            LvL driver = this.GetDriver(database);
            CA[] columns;
            lock(driver) {
                try {
                    columns = driver.qG(null, null, table);
                } catch (Exception e) {
                    throw new LC("Connection", d(), dHQ.R(e));
                }
            }
            int id = 0;
            dmL records = new dmL();
            foreach(CA column in columns) {
                if (column.Ld()) {
                    id = id + 1;
                    duL row = new LmS();
                    row.Ar("TABLE", column.K());
                    row.Ar("NON_UNIQUE", "0");
                    row.Ar("KEY_NAME", column.E() + "_UNIQUE");
                    row.Ar("SEQ_IN_INDEX", String.Concat(id));
                    row.Ar("COLUMN_NAME", column.E());
                    row.Ar("NULL", "");
                    row.Ar("INDEX_TYPE", "BTREE");
                    row.Ar("COMMENT", "");
                    row.Ar("INDEX_COMMENT", "");
                    records.Add(row);
                }
            }
            var data = new LmC(database, descs, records);
            return data;
        }
        /// <summary>
        /// Always returns an empty result with the procedure-status layout; the filter is not
        /// applied.
        /// </summary>
        private LmC ShowProcedureStatus(string database, HL result) {
            LmZ[] descs = LGG.v;
            dmL records = new dmL();
            var data = new LmC(database, descs, records);
            return data;
        }
        /// <summary>
        /// Always returns an empty result with the session-status layout.
        /// </summary>
        private LmC ShowSessionStatus(HL result) {
            LmZ[] data = LGG.o;
            dmL records = new dmL();
            var set = new LmC("INFORMATION_SCHEMA", data, records);
            return set;
        }
        /// <summary>
        /// Always returns an empty result labelled with the session's current database.
        /// </summary>
        private LmC ShowGrants(HL result) {
            LmZ[] data = LGG.x;
            dmL records = new dmL();
            string database = GetDatabaseName(null);
            var set = new LmC(database, data, records);
            return set;
        }
        /// <summary>
        /// Lists base tables (Ir) first, then views (IL), keeping only rows whose NAME passes the
        /// LGv.O filter. The engine column is a fixed value, and an empty database name falls back
        /// to the session database.
        /// </summary>
        private LmC ShowTableStatus(string database, String full, HL result) {
            LmZ[] data = LGG.e;
            dmL records = new dmL();
            if (ib.TO(database)) database = GetDatabaseName(null);
            LvL driver = this.GetDriver(database);
            try {
                Cp[] browser;
                Cp[] server;
                lock(driver) {
                    browser = driver.Ir(null, null);
                    server = driver.IL(null, null);
                }
                if (browser != null) {
                    foreach(Cp table in browser) {
                        duL ctx_record = new LmS();
                        ctx_record.Ar("NAME", table.d());
                        ctx_record.Ar("ENGINE", "InnoDB");
                        ctx_record.Ar("COMMENT", "");
                        if (LGv.O(result, ctx_record, "NAME")) {
                            records.Add(ctx_record);
                        }
                    }
                }
                if (server != null) {
                    foreach(Cp table in server) {
                        duL __ctx_record = new LmS();
                        __ctx_record.Ar("NAME", table.d());
                        __ctx_record.Ar("ENGINE", "InnoDB");
                        __ctx_record.Ar("COMMENT", "");
                        if (LGv.O(result, __ctx_record, "NAME")) {
                            records.Add(__ctx_record);
                        }
                    }
                }
            } catch (Exception e) {
                throw new LC("Connection", d(), dHQ.R(e));
            }
            var data_ = new LmC("INFORMATION_SCHEMA", data, records);
            return data_;
        }
        /// <summary>
        /// The column header is "Tables_in_" plus the database name; database shop gives
        /// "Tables_in_shop". Rows come from GetTables and are filtered on TableName.
        /// </summary>
        private LmC ShowTables(string database, String full, HL result) {
            string type = "Tables_in_" + database;
            bool inclusive = full != null && dmr.u(full, "FULL");
            var data = LGG.i(inclusive, "TableName", type, type);
            var set = GetTables(database);
            var enumerable = new dmL();
            foreach(duL def in set)
            if (LGv.O(result, def, "TableName")) {
                enumerable.Add(def);
            }
            var data_ = new LmC("INFORMATION_SCHEMA", data, enumerable);
            return data_;
        }
        /// <summary>
        /// Always returns an empty key list labelled with the session's current database.
        /// </summary>
        private LmC ShowKeys(string database, HL result) {
            LmZ[] descs = LGG.Y;
            var data = new dmL();
            string name = GetDatabaseName(null);
            var set = new LmC(name, descs, data);
            return set;
        }
        /// <summary>
        /// The scope name picks a settings object through server.W. Its names are filtered by the
        /// statement's condition, and variables whose value is null are left out.
        /// </summary>
        private LmC ShowVariables(string name, HL result) {
            LmZ[] data = LGG.M;
            LHi self = this.server.W(name);
            string[] attributes = self.d();
            dmL props = new dmL();
            LGv.W(attributes, result, props);
            dmL items = new dmL();
            for (int i = 0;
                i < props.V();
                i++) {
                String attribute = (String) props.W(i);
                String content = self.O(attribute);
                if (content != null) {
                    duL row = new LmS();
                    try {
                        row.Ar("VARIABLE_NAME", attribute);
                        row.Ar("VALUE", content);
                        items.Add(row);
                    } catch (LC e) {
                        throw new LC("Connection", dHQ.R(e));
                    }
                }
            }
            var data_ = new LmC("INFORMATION_SCHEMA", data, items);
            return data_;
        }
        private LmC ShowWarnings() {
            LmZ[] descs = LGG.n;
            dmL records = new dmL();
            var data = new LmC("", descs, records);
            return data;
        }
        /// <summary>
        /// The "@" scope stores user variables as given. NAMES takes the part before the first dot
        /// when there are one or two parts, so "utf8.x" stores "utf8"; with more parts the empty
        /// string is stored. CHARACTER SET stores the value for client and result and "utf8" for
        /// LHi.X. TRANSACTION is ignored, and any other name must already exist or LC is thrown.
        /// </summary>
        private object SetVariables(SetStatement set) {
            for (int i = 0;
                i < set.GetCount();
                i++) {
                string type = set.GetScope(i);
                string name = set.GetName(i);
                string value = set.GetValue(i);
                LHi self = this.server.W(type);
                if (type == "@") {
                    self.T(name, value);
                } else if (dmr.u(name, "NAMES")) {
                    var segments = ib.dW(value, '.');
                    string catalog = "";
                    if (segments.Length == 1 || segments.Length == 2) {
                        catalog = segments[0];
                    }
                    self.T(LHi.c, catalog);
                    self.T(LHi.E, catalog);
                    self.T(LHi.X, catalog);
                } else if (dmr.u(name, "CHARACTER SET")) {
                    var catalog = value;
                    self.T(LHi.c, catalog);
                    self.T(LHi.E, catalog);
                    self.T(LHi.X, "utf8");
                } else if (!dmr.u(name, "TRANSACTION")) {
                    if (self.d(name)) {
                        self.T(name, value);
                    } else {
                        throw new LC("Connection", ResourceMessages.Format("The variable '{0}' cannot be found.", name));
                    }
                }
            }
            var reg = new LmT();
            return reg;
        }
        /// <summary>
        /// Builds a one-row result for a recognized built-in function name. The connection-id
        /// function uses layout LGG.w, and every other function gets a column named after it. A
        /// name with no matching branch yields the column layout with no rows.
        /// </summary>
        private LmC SelectFunction(string name) {
            LmZ[] data;
            if (name == null) throw new LC("Connection", ResourceMessages.Format("The function name cannot be null."));
            if (ib.dk(SqlFunctionDetector.ConnectionIdFunction, name)) {
                data = LGG.w;
            } else {
                data = LGG.i(name);
            }
            string record = null;
            if (dmr.u(name, SqlFunctionDetector.ConnectionIdFunction)) {
                // The connection-id function answers with this session's id string.
                record = d();
            } else if (dmr.u(name, SqlFunctionDetector.CurrentUserFunction)) {
                record = (session.User == null) ? "" : session.User.cyh;
            } else if (dmr.u(name, SqlFunctionDetector.DatabaseFunction)) {
                // Without a current database the text NULL is returned, not an empty result.
                record = (session.Database == null) ? "NULL" : session.Database.a;
            } else if (dmr.u(name, SqlFunctionDetector.TimeDiffFunction)) {
                // The local offset from UTC, formatted as two-digit hours, minutes and seconds.
                var difference = DateTime.Now - DateTime.UtcNow;
                record = string.Format("{0:00}:{1:00}:{2:00}", difference.Hours, difference.Minutes, difference.Seconds);
            } else if (dmr.u(name, SqlFunctionDetector.VersionFunction)) {
                // The version is read from the server-wide settings (server.I), while the last
                // insert id is read from this session's settings (server.t).
                record = server.I.O(LHi.s);
            } else if (dmr.u(name, SqlFunctionDetector.ScopeIdentityFunction) || dmr.u(name, SqlFunctionDetector.LastInsertIdFunction)) {
                record = server.t.O("last_insert_id");
            } else if (dmr.u(name, SqlFunctionDetector.UserFunction)) {
                record = session.User.cyh + "@" + session.User.U;
            }
            if (record != null) {
                duL result = new LmS();
                try {
                    result.Ar(name, record);
                } catch (LC e) {
                    throw new LC("Connection", dHQ.R(e));
                }
                var reg = new LmC("", data, result);
                return reg;
            } else {
                var result = new LmC("", data);
                return result;
            }
        }
        /// <summary>
        /// One column named after the variable. A row is returned only when the chosen scope has a
        /// value for it.
        /// </summary>
        private LmC SelectVariable(string scope, string name) {
            var columns = LGG.a(name);
            var self = this.server.W(scope);
            var record = self.O(name);
            if (record != null) {
                duL result = new LmS();
                result.Ar(name, record);
                var reg = new LmC("", columns, result);
                return reg;
            } else {
                var result = new LmC("", columns);
                return result;
            }
        }
        /// <summary>
        /// Grants are acknowledged with an empty result in the LGG.Q layout.
        /// </summary>
        private LmC Grant(LGE grant) {
            var result = new LmC("", LGG.Q);
            return result;
        }

        /// <summary>
        /// Builds field definitions for a field-list request. The column records of the table in
        /// the current database are projected on ColumnName by LGv.x, and each projected record
        /// becomes a definition with the result charset id and maximum length.
        /// </summary>
        public LmJ xs(string table) {
            string database = GetDatabaseName(null);
            {
                dmL tables = GetColumns(database, table);
                duL[] input = new duL[tables.V()];
                for (int i = 0;
                    i < tables.V();
                    ++i) {
                    input[i] = (duL) tables.W(i);
                }
                int count = this.GetResultCharsetId();
                var entity = GetResultMaxLength();
                var descriptor = new dmL();
                LGv.x(input, "ColumnName", null, descriptor);
                LmZ[] descs = new LmZ[descriptor.V()];
                for (int i = 0;
                    i < descriptor.V();
                    ++i) {
                    duL item = (duL) descriptor.W(i);
                    descs[i] = LGG.d(item, count, entity);
                }
                var result = new LmJ(descs);
                return result;
            }
        }
        /// <summary>
        /// Returns an empty list when no database name is given. Otherwise it lists base tables,
        /// then views, each tagged with its TABLE_TYPE.
        /// </summary>
        private dmi<duL> GetTables(string database) {
            var result = new dmi<duL>();
            if (!ib.TO(database)) {
                LvL driver = this.GetDriver(database);
                try {
                    Cp[] bases;
                    Cp[] server;
                    lock(driver) {
                        bases = driver.Ir(null, null);
                        server = driver.IL(null, null);
                    }
                    if (bases != null) {
                        foreach(Cp table in bases) {
                            duL record = new LmS();
                            record.Ar("SchemaName", table.C());
                            record.Ar("TableName", table.d());
                            record.Ar("TABLE_TYPE", "BASE TABLE");
                            result.Add(record);
                        }
                    }
                    if (server != null) {
                        foreach(Cp table in server) {
                            duL record = new LmS();
                            record.Ar("SchemaName", table.C());
                            record.Ar("TableName", table.d());
                            record.Ar("TABLE_TYPE", "VIEW");
                            result.Add(record);
                        }
                    }
                }
                catch (Exception e) {
                    throw new LC("Connection", d(), dHQ.R(e));
                }
            }
            return result;
        }
        /// <summary>
        /// Produces one record per column under two sets of keys: TableName, ColumnName and the
        /// like for xs and LGv.x, and FIELD, TYPE and the like for DESCRIBE. An empty database name
        /// falls back to the session database.
        /// </summary>
        private dmL GetColumns(string database, string name) {
            if (ib.TO(database)) database = GetDatabaseName(null);
            LvL driver = this.GetDriver(database);
            CA[] columns;
            lock(driver) {
                try {
                    columns = driver.qG(null, null, name);
                } catch (Exception e) {
                    throw new LC("Connection", dHQ.R(e));
                }
            }
            var records = new dmL();
            foreach(CA column in columns) {
                duL record = new LmS();
                record.Ar("TableName", column.K());
                record.Ar("ColumnName", column.E());
                record.Ar("IsNullable", String.Concat(column.LJ()));
                record.Ar("DataType", String.Concat(column.O()));
                record.Ar("ColumnSize", String.Concat(column.g()));
                record.Ar("IsKey", String.Concat(column.Ld()));
                record.Ar("MySqlDataType", SqlTypeConverter.GetColumnDefinition(column.O(), column.g(), true));
                record.Ar("FIELD", column.E());
                record.Ar("TYPE", SqlTypeConverter.GetColumnDefinition(column.O(), column.g(), true));
                record.Ar("NULL", column.LJ() ? "YES" : "NO");
                record.Ar("KEY", column.Ld() ? "PRI" : "NO");
                record.Ar("DEFAULT", "NULL");
                record.Ar("EXTRA", "");
                record.Ar("PRIVILEGES", "select,insert,update,references");
                record.Ar("COMMENT", "");
                record.Ar("COLUMNSIZE", String.Concat(column.g()));
                records.Add(record);
            }
            return records;
        }
        /// <summary>
        /// Runs an update-type statement on the driver of its database and returns the driver's
        /// count. A missing parse tree throws LC before any driver is looked up.
        /// </summary>
        private int ExecuteUpdate(Qy command, CQ parameters) {
            if (command.E() == null) throw new LC("Connection", ResourceMessages.Format("The SQL text cannot be null."));
            var statement = command.E();
            string database = GetDatabaseName(statement);
            var driver = this.GetDriver(database);
            lock(driver) {
                try {
                    return driver.II(command, parameters);
                } catch (Exception e) {
                    if (log != null) log.Write(LogInfo, this.d(), dHQ.R(e));
                    throw new LC("Connection", dHQ.R(e));
                }
            }
        }
        /// <summary>
        /// A built-in function call is answered locally by SelectFunction. INFORMATION_SCHEMA goes
        /// to the per-session system driver, and any other database goes to its own driver.
        /// Preparing the command (Ic) and fetching rows (qs) happen under one lock so no other call
        /// can come between them.
        /// </summary>
        private LmC ExecuteSelect(Qy command, CQ message) {
            String datatype = SqlFunctionDetector.FindSpecialFunction(command.E());
            if (datatype != null) {
                var set = SelectFunction(datatype);
                return set;
            }
            string database = GetDatabaseName(command.E());
            LvL driver;
            if (ib.dk(database, "INFORMATION_SCHEMA")) {
                driver = GetSystemDriver();
            } else {
                driver = this.GetDriver(database);
            }
            int pos = this.GetResultCharsetId();
            Nv rows;
            try {
                lock(driver) {
                    Qy result = driver.Ic(command, message);
                    rows = driver.qs(result, message, 0);
                }
            } catch (Exception e) {
                throw new LC("Connection", dHQ.R(e));
            }
            var descs = LGG.i(rows, pos);
            return new LmC(database, descs, rows);
        }
        /// <summary>
        /// Fetches the procedure's parameter metadata and keeps the entries whose T() is 1. The
        /// call must supply at least that many arguments; otherwise the first missing one is named.
        /// Example: three such parameters and one argument name the parameter at index 1. A result
        /// with no columns is answered with OK.
        /// </summary>
        private object CallProcedure(Qy command) {
            string database = GetDatabaseName(command.E());
            var driver = this.GetDriver(database);
            int pos = this.GetResultCharsetId();
            Gv use = command.E();
            Nv data;
            lock(driver) {
                try {
                    Cr[] definition = driver.qD(null, null, use.O());
                    diu<Cr> args = new diu<Cr>();
                    foreach(Cr parameter in definition) {
                        if (parameter.T() == 1) {
                            args.Add(parameter);
                        }
                    }
                    GC<Sf> arguments = use.J();
                    if (args.m() > 0) {
                        if (arguments == null || arguments.d() < args.m()) {
                            string name = args.Yr(arguments == null ? 0 : arguments.d()).d();
                            throw new LC("Connection", ResourceMessages.Format("The parameter '{0}' could not be found.", name));
                        }
                    }
                    CQ list = new CQ();
                    for (int i = 0;
                        i < args.m();
                        ++i) {
                        Sf requested = arguments.i(i);
                        Cr parameter = args.Yr(i);
                        // Pairs each kept parameter's metadata with the argument in the same
                        // position.
                        list.Add(new CH(parameter.d(), parameter.W(), requested.Q()));
                    }
                    data = driver.IY(Qy.J(use.O()), list);
                } catch (Exception e) {
                    throw new LC("Connection", dHQ.R(e));
                }
            }
            LmZ[] descs = LGG.i(data, pos);
            if (descs.Length == 0) {
                var result = new LmT();
                return result;
            }
            var set = new LmC(database, descs, data);
            return set;
        }

        /// <summary>
        /// Comparison used by u(). A first argument that is not LmQ sorts first; otherwise database
        /// names are ordered with string.CompareTo.
        /// </summary>
        public int m(object a, object b) {

            if (a == null || !(a is LmQ)) return -1;
            if (b == null || !(a is LmQ)) return 1;
            return ((LmQ) a).a.CompareTo(((LmQ) b).a);
        }
        private static object threadLock = new object();
        /// <summary>
        /// Maximum packet size used when the client announces zero or less: 1073741824 bytes, which
        /// is 2^30.
        /// </summary>
        public static long q = 1073741824L;
        private static int threadCounter = 0;
        /// <summary>
        /// Settings change callback with an empty body, so changes to session settings trigger no
        /// action.
        /// </summary>
        private sealed class SettingsListener : Lmm {
            public void Is(string name, string value) {
            }
        }
        /// <summary>
        /// Filled by Authenticate. Flags also decides whether a TLS switch was requested.
        /// </summary>
        private sealed class ClientInfo {
            public int Flags;
            public string UserName;
            public string AuthPlugin;
        }
        /// <summary>
        /// Buffers serialized packets and sends them through the session whenever 4096 or more
        /// bytes are buffered, so large results go out while still being built. BuildResponse
        /// returns whatever remains at the end.
        /// </summary>
        private sealed class ResultStream : LuO {
            private readonly MySqlSession connection;
            public ResultStream(MySqlSession connection) {
                this.connection = connection;
            }
            public override void qo(byte[] buffer, int offset, int count) {
                base.qo(buffer, offset, count);
                if (this.MX() >= 4096) {
                    this.connection.x(this.MF());
                    this.MU();
                }
            }
        }
        private sealed class SessionState {
            public LmQ Database;
            public LHL User;
        }
        /// <summary>
        /// Per-session store of prepared statements keyed by id. Every access to the dictionary is
        /// made under a lock on it.
        /// </summary>
        private sealed class StatementCache {
            private dNk<long, PreparedStatement> statements;
            private int lastId = 0;
            public StatementCache() {
                statements = new dNk<long, PreparedStatement>();
            }
            /// <summary>
            /// The parameter count comes from the parse tree, and every parameter gets the same
            /// fixed placeholder definition named "?". Only select statements get column
            /// definitions, named from the selected fields.
            /// </summary>
            public PreparedStatement Add(Qy query, int charsetId) {
                var statement = new PreparedStatement();
                statement.Id = this.NextId();
                statement.Query = query;
                int parameterCount = query.E().J().d();
                statement.Parameters = new LmZ[parameterCount];
                for (int i = 0;
                    i < parameterCount;
                    i++) {
                    statement.Parameters[i] = new LmZ("", "", "", "?", "", charsetId, 0, 253, 128, 0);
                }
                statement.Values = new object[parameterCount];
                statement.Types = new int[parameterCount];
                Gv declaration = query.E();
                GC<GO> fields = declaration.Iv();
                int columnCount = (declaration is Qb) ? (fields.d()) : 0;
                statement.Columns = new LmZ[columnCount];
                for (int i = 0;
                    i < columnCount;
                    i++) {
                    GO field = fields.i(i);
                    statement.Columns[i] = new LmZ("", field.g(), field.g(), field.V(), field.R(), charsetId, 0, 253, 0, 0);
                }
                lock(this.statements) {
                    this.statements.d(statement.Id, statement);
                }
                return statement;
            }
            public void Remove(long id) {
                lock(this.statements) {
                    if (this.statements.ContainsKey(id)) {
                        this.statements.i(id);
                    }
                }
            }
            public PreparedStatement Get(long id) {
                lock(this.statements) {
                    if (this.statements.ContainsKey(id)) {
                        return this.statements.W(id);
                    }
                }
                return null;
            }
            /// <summary>
            /// Ids count 1 to 999999; after 999999 the next id is 0, then counting resumes from 1.
            /// </summary>
            private long NextId() {
                if (this.lastId >= 999999) {
                    this.lastId = 0;
                } else {
                    this.lastId = this.lastId + 1;
                }
                return this.lastId;
            }
        }
        /// <summary>
        /// Values holds long-data bytes per parameter between executions, and Types remembers the
        /// last bound parameter types for executions that send no new types.
        /// </summary>
        private sealed class PreparedStatement {
            public long Id;
            public Qy Query;
            public LmZ[] Columns;
            public LmZ[] Parameters;
            public object[] Values;
            public int[] Types;
        }
    }
}
