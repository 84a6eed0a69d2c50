using SQLBroker;
namespace syleto {
    using System;
    using System.IO;
    using System.Net.Sockets;

    /// <summary>
    /// One TDS client connection of TdsServer. Received bytes are cut into packets, the packets of a
    /// message are joined (LCX), and each message is answered by its type: PRELOGIN, LOGIN7,
    /// SQL batch, RPC and attention. Statements go to the handlers (TdsVariableHandler, LSZ, LCu, LCv)
    /// through the session view LCN; what they send is gathered into packets of the negotiated
    /// size, and the last packet of the answer is marked as its end.
    /// </summary>
    internal sealed class TdsSession : LiJ {

        private const int DefaultPacketSize = 4096;

        private TdsServer server;

        private LvE log;

        private LCi context;

        private LCN view;

        private LCX message = new LCX();

        private MemoryStream received = new MemoryStream();

        private MemoryStream pending = new MemoryStream();

        private short responseType = 4;

        private byte packetNumber;

        private bool loggedIn;

        private long written;

        private dmi<string> prepared = new dmi<string>();

        private LCd security;

        private LCb cursors = new LCb();

        public TdsSession(TdsServer owner, Socket socket, string key, LvE logger) : base(owner, socket, key, "TDS") {
            server = owner;
            log = logger;
            context = new LCi();
            context.V = DefaultPacketSize;
            context.I = LHb.T(38735446068L);
            context.dcf = new LCy();
            context.dcg = owner.W();
            context.t = new LCE();
            context.dch = DateTime.Now;
            view = new LCN(this);
        }

        /// <summary>
        /// True while the connection is open.
        /// </summary>
        public bool u() {
            return dG();
        }

        /// <summary>
        /// Sets the server process id the client is told in every packet header and as @@SPID;
        /// the session's @@ variables are the server's with this @@SPID.
        /// </summary>
        public void b(short processId) {
            context.L = processId;
            LCE system = new LCE();
            dmv<LCf> variables = server.W().W().x();
            try {
                while (variables.MoveNext()) {
                    LCf variable = variables.Current;
                    system.u(variable.W(), variable.g());
                    system.C(variable.W(), variable.b());
                }
            } finally {
                ((IDisposable) variables).Dispose();
            }
            system.C("@@SPID", processId);
            context.dcg = system;
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void O() {
            dH();
        }

        public LCi a() {
            return context;
        }

        /// <summary>
        /// Adds bytes to the answer being sent. Full packets go out as soon as they are filled; the
        /// rest waits for the end of the answer, so the end-of-message mark is set by the session
        /// once the whole request is answered. Never asks the row stream to pause.
        /// </summary>
        public bool wA(short type, byte[] data, int status, bool flag) {
            responseType = type;
            if (data != null && data.Length > 0) {
                pending.Write(data, 0, data.Length);
                written += data.Length;
            }
            int payload = context.V - 8;
            while (pending.Length > payload) {
                byte[] all = pending.ToArray();
                SendPacket(type, 0, all, 0, payload);
                pending.SetLength(0);
                pending.Write(all, payload, all.Length - payload);
            }
            return false;
        }

        /// <summary>
        /// The data source of a database the user may use, or null.
        /// </summary>
        public LvL H(string name) {
            if (ib.TO(name)) {
                name = context.s;
            }
            LSQ[] databases = context.u;
            if (databases != null) {
                for (int index = 0; index < databases.Length; index++) {
                    if (dmr.u(databases[index].p, name)) {
                        return server.u(databases[index]);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The database a statement addresses: the catalog of its table, else the current one. With
        /// flag set, having none is an error.
        /// </summary>
        public string R(Qy query, bool flag) {
            string name = null;
            Gv statement = query == null ? null : query.E();
            if (statement != null && statement.It() != null) {
                name = statement.It().C();
            }
            if (ib.TO(name)) {
                name = context.s;
            }
            if (flag && ib.TO(name)) {
                throw new CodedReason(20, CommonResource.NoDatabaseSelected);
            }
            return name;
        }

        /// <summary>
        /// Sends bytes as one whole message of the given type (the TLS handshake of LCd).
        /// </summary>
        public void T(byte flags, short type, byte[] data) {
            byte[] packet = new byte[data.Length + 8];
            packet[0] = (byte) type;
            packet[1] = 1;
            packet[2] = (byte) (packet.Length >> 8);
            packet[3] = (byte) packet.Length;
            packet[4] = (byte) (context.L >> 8);
            packet[5] = (byte) context.L;
            packet[6] = 1;
            Array.Copy(data, 0, packet, 8, data.Length);
            d(packet, flags);
        }

        /// <summary>
        /// While the login is encrypted, the TLS handshake comes in PRELOGIN packets and the
        /// login itself as TLS records; what these decrypt to is read as packets again and the
        /// rest of the connection is plain.
        /// </summary>
        public override void AG(byte[] data, bool isReceived) {
            received.Write(data, 0, data.Length);
            while (true) {
                byte[] buffer = received.ToArray();
                if (security != null && buffer.Length > 0 && buffer[0] != 0x12) {
                    received.SetLength(0);
                    security.p(buffer);
                    byte[] plain = security.i();
                    if (plain != null) {
                        security = null;
                        AG(plain, isReceived);
                    }
                    return;
                }
                if (buffer.Length < 8) {
                    return;
                }
                int length = buffer[2] << 8 | buffer[3];
                if (length < 8) {
                    log.Write(0, d(), CommonResource.InvalidPacketHeader);
                    dH();
                    return;
                }
                if (buffer.Length < length) {
                    return;
                }
                Packet packet = new Packet();
                packet.Header.Type = buffer[0];
                packet.Header.Status = buffer[1];
                packet.Header.Length = length;
                packet.Header.ProcessId = buffer[4] << 8 | buffer[5];
                packet.Header.PacketId = buffer[6];
                packet.Header.Window = buffer[7];
                packet.Data = new byte[length - 8];
                Array.Copy(buffer, 8, packet.Data, 0, length - 8);
                received.SetLength(0);
                received.Write(buffer, length, buffer.Length - length);
                if (packet.Header.Type == 6) {
                    Attention();
                    continue;
                }
                if (security != null && packet.Header.Type == 0x12) {
                    security.p(packet.Data);
                    continue;
                }
                message.W(packet);
                if (packet.IsEndOfMessage()) {
                    Dispatch(message.V());
                }
            }
        }

        public override void AD(int code, string description) {
            server.l(d(), code, description);
        }

        /// <summary>
        /// Answers one whole client message, then sends what is left of the answer as its last
        /// packet.
        /// </summary>
        private void Dispatch(Packet request) {
            packetNumber = 0;
            responseType = 4;
            pending.SetLength(0);
            bool close = false;
            try {
                switch (request.Header.Type) {
                case 0x12:
                    Prelogin(request.Data);
                    break;
                case 0x10:
                    close = !Login(request.Data);
                    break;
                case 0x01:
                    RequireLogin();
                    Batch(request.Data);
                    break;
                case 0x03:
                    RequireLogin();
                    Rpc(request.Data);
                    break;
                case 0x0E:
                    RequireLogin();
                    WriteDone(0, 0, 0);
                    break;
                default:
                    throw new CodedReason(16, CommonResource.UnknownPacketType(request.Header.Type));
                }
            } catch (Exception error) {
                if (log != null) {
                    log.Write(0, d(), ib.jW(error));
                }
                WriteError(error);
                close = !loggedIn;
            }
            Flush();
            if (close) {
                dH();
            }
        }

        /// <summary>
        /// PRELOGIN answer: the server version, the encryption, no instance, no MARS. With a
        /// certificate, a client that offers encryption (ENCRYPT_OFF) gets its login encrypted
        /// (LCd); encryption of the whole connection is not supported.
        /// </summary>
        private void Prelogin(byte[] data) {
            LSS properties = server.J();
            bool encrypt = server.oo() != null && ClientEncryption(data) == 0;
            LQd body = new LQd();
            LQd options = new LQd();
            int offset = 5 * 5 + 1;
            offset = WriteOption(options, 0, offset, 6);
            offset = WriteOption(options, 1, offset, 1);
            offset = WriteOption(options, 2, offset, 1);
            offset = WriteOption(options, 3, offset, 0);
            WriteOption(options, 4, offset, 1);
            options.sq(0xFF);
            body.ss(options.y());
            body.sA(properties.b);
            body.sX(properties.U);
            body.sq(encrypt ? 0 : 2);
            body.sq(0);
            body.sq(0);
            wA(4, body.y(), 1, false);
            if (encrypt) {
                security = new LCd(this, d(), log);
                security.H(server.oo());
            }
        }

        /// <summary>
        /// The ENCRYPTION option of the client's PRELOGIN; 2 (not supported) when it is missing.
        /// </summary>
        private static int ClientEncryption(byte[] data) {
            for (int index = 0; index + 4 < data.Length && data[index] != 0xFF; index += 5) {
                int offset = data[index + 1] << 8 | data[index + 2];
                if (data[index] == 1 && offset < data.Length) {
                    return data[offset];
                }
            }
            return 2;
        }

        private static int WriteOption(LQd options, int token, int offset, int length) {
            options.sq(token);
            options.sX(offset);
            options.sX(length);
            return offset + length;
        }

        /// <summary>
        /// LOGIN7: checks the user's password, chooses the database and answers with the
        /// environment changes and LOGINACK; a refused login gets error 18456.
        /// </summary>
        private bool Login(byte[] data) {
            LQT login = LQT.i(data);
            context.J = login;
            context.q = login.UserName;
            context.A = login.AppName;
            context.W = login.HostName;
            context.C = login.ClientProcessId;
            context.dce = Math.Min(login.Version, LHC.N);
            if (context.dce < 0x70000000L) {
                context.dce = 0x70000000L;
            }
            try {
                server.H(login.UserName, login.Password);
            } catch (CodedReason) {
                if (log != null) {
                    log.Write(1, d(), CommonResource.LoginFailed(login.UserName));
                }
                WriteError(18456, 1, 14, CommonResource.LoginFailed(login.UserName));
                WriteDone(2, 0, 0);
                return false;
            }
            context.u = server.d(login.UserName);
            string database = login.Database;
            if (ib.TO(database) && context.u.Length > 0) {
                database = context.u[0].p;
            }
            if (!ib.TO(database) && H(database) == null) {
                WriteError(4060, 1, 11, ib.dr("Cannot open database \"{0}\" requested by the login. The login failed.", database));
                WriteDone(2, 0, 0);
                return false;
            }
            context.s = database;
            if (login.PacketSize >= 512 && login.PacketSize <= 32767) {
                context.V = login.PacketSize;
            }
            LSS properties = server.J();
            LQd buffer = new LQd();
            if (!ib.TO(database)) {
                LHC.J(buffer, 1, database, "master");
                LHC.d(buffer, context.dce, false, 5701, 2, 0, ib.dr("Changed database context to '{0}'.", database), properties.j, "", 1);
            }
            if (context.dce >= 0x71000000L) {
                LHC.J(buffer, context.I);
            }
            LHC.J(buffer, 2, "us_english", "");
            LHC.p(buffer, context.dce, properties.w, properties.b);
            LHC.J(buffer, 4, context.V.ToString(), DefaultPacketSize.ToString());
            LHC.b(buffer, context.dce, (short) 0, (short) 0, 0L);
            wA(4, buffer.y(), 1, false);
            loggedIn = true;
            if (log != null) {
                log.Write(2, d(), LCA.C(login.UserName, dW(), du()));
            }
            return true;
        }

        private void RequireLogin() {
            if (!loggedIn) {
                throw new CodedReason(14, CommonResource.HandshakeNecessary);
            }
        }

        /// <summary>
        /// SQL batch: the headers (TDS 7.2 and later), then the text; each statement is run in
        /// turn.
        /// </summary>
        private void Batch(byte[] data) {
            int start = SkipHeaders(data);
            string sql = LHX.x.GetString(data, start, data.Length - start);
            if (log != null) {
                log.Write(3, d(), sql);
            }
            Qy[] statements = Qy.V(sql, TdsServer.L);
            for (int index = 0; index < statements.Length; index++) {
                Execute(statements[index]);
            }
        }

        /// <summary>
        /// Runs one statement of a batch with the handler for its kind; a statement whose handler
        /// sends nothing is answered with a plain DONE.
        /// </summary>
        private void Execute(Qy query) {
            Gv statement = query.E();
            long before = written;
            if (statement is UseStatement) {
                UseDatabase(((UseStatement) statement).GetDatabaseName());
                return;
            }
            if (statement is LHO || statement is LHu) {
                new TdsVariableHandler(context).rj(view, query, null);
            } else if (statement is Qb && statement.It() == null && CallsFunction((Qb) statement)) {
                new LSZ().rj(view, query, null);
            } else if (statement is Qb && statement.It() == null && NamesVariable((Qb) statement)) {
                new TdsVariableHandler(context).rj(view, query, null);
            } else if (statement is Qb) {
                // The sessions of a database share its connection: one statement at a time.
                lock (H(R(query, false)) ?? (object) context) {
                    new LCu().rj(view, query, null);
                }
            } else {
                ExecuteUpdate(query, statement);
            }
            if (written == before) {
                WriteDone(0, 0, 0);
            }
        }

        private static bool CallsFunction(Qb select) {
            dmv<GO> items = select.Iv().C();
            try {
                while (items.MoveNext()) {
                    GO item = items.Current;
                    if (item is Hm && LSJ.V(item.V())) {
                        return true;
                    }
                }
            } finally {
                ((IDisposable) items).Dispose();
            }
            return false;
        }

        private static bool NamesVariable(Qb select) {
            dmv<GO> items = select.Iv().C();
            try {
                while (items.MoveNext()) {
                    string name = items.Current.V();
                    if (name != null && name.StartsWith("@")) {
                        return true;
                    }
                }
            } finally {
                ((IDisposable) items).Dispose();
            }
            return false;
        }

        /// <summary>
        /// INSERT, UPDATE, DELETE and other statements without rows: DONE with the count of rows
        /// they changed.
        /// </summary>
        private void ExecuteUpdate(Qy query, Gv statement) {
            string name = R(query, true);
            LvL database = H(name);
            if (database == null) {
                throw new CodedReason(20, ib.dr("The database '{0}' doesn't exist.", name));
            }
            int count;
            lock (database) {
                count = database.II(query, new CQ());
            }
            short command = 193;
            if (statement is HC) {
                command = 195;
            } else if (statement is QJ) {
                command = 197;
            } else if (statement is Hb) {
                command = 196;
            }
            WriteDone(16, command, count);
        }

        private void UseDatabase(string name) {
            if (H(name) == null) {
                throw new CodedReason(20, ib.dr("The database '{0}' doesn't exist.", name));
            }
            string old = context.s;
            context.s = name;
            LQd buffer = new LQd();
            LHC.J(buffer, 1, name, old);
            LHC.d(buffer, context.dce, false, 5701, 2, 0, ib.dr("Changed database context to '{0}'.", name), server.J().j, "", 1);
            LHC.b(buffer, context.dce, (short) 0, (short) 0, 0L);
            wA(4, buffer.y(), 1, false);
        }

        /// <summary>
        /// RPC: the procedure by name or id, its parameters, then the call. sp_executesql,
        /// sp_prepare, sp_execute, sp_prepexec, sp_unprepare, the server cursors (TdsServerCursor) and the
        /// catalog procedures (CatalogProcedures) are served.
        /// </summary>
        private void Rpc(byte[] data) {
            int start = SkipHeaders(data);
            byte[] body = new byte[data.Length - start];
            Array.Copy(data, start, body, 0, body.Length);
            Lur reader = new Lur(body);
            int nameLength = reader.sk();
            string procedure;
            int procedureId = 0;
            if (nameLength == 0xFFFF) {
                procedureId = reader.sk();
                procedure = ProcedureName(procedureId);
            } else {
                procedure = reader.Iw(nameLength * 2, LHX.x);
            }
            reader.sk();
            dmi<LQr> list = new dmi<LQr>();
            while (reader.st()) {
                list.Add(ReadParameter(reader));
            }
            LQr[] parameters = (LQr[]) list.ToArray(typeof(LQr));
            if (log != null) {
                log.Write(3, d(), procedure);
            }
            if (dmr.u(procedure, "sp_executesql")) {
                ExecuteSql(parameters.Length > 0 ? (string) parameters[0].Y : null, Skip(parameters, 2));
            } else if (dmr.u(procedure, "sp_prepare")) {
                int handle = Prepare((string) parameters[2].Y);
                WriteProcedureEnd(handle);
            } else if (dmr.u(procedure, "sp_execute")) {
                ExecuteSql(Prepared(parameters[0].Y), Skip(parameters, 1));
            } else if (dmr.u(procedure, "sp_prepexec")) {
                int handle = Prepare((string) parameters[2].Y);
                LQd buffer = new LQd();
                LHC.B(buffer, context.dce, 0, parameters[0].q, 1, 0, 0, LSN.m((short) 4), handle);
                wA(4, buffer.y(), 0, false);
                ExecuteSql((string) parameters[2].Y, Skip(parameters, 3));
            } else if (dmr.u(procedure, "sp_unprepare")) {
                int handle = Convert.ToInt32(parameters[0].Y);
                if (handle > 0 && handle <= prepared.u()) {
                    prepared[handle - 1] = null;
                }
                WriteProcedureEnd(null);
            } else if (dmr.u(procedure, "sp_cursoropen")) {
                TdsServerCursor cursor = new TdsServerCursor(view, parameters);
                cursor.u();
                cursors.O(cursor);
            } else if (dmr.u(procedure, "sp_cursorfetch")) {
                Cursor(parameters).i(parameters);
            } else if (dmr.u(procedure, "sp_cursoroption")) {
                Cursor(parameters).d(parameters);
            } else if (dmr.u(procedure, "sp_cursor")) {
                Cursor(parameters).N(parameters);
            } else if (dmr.u(procedure, "sp_cursorclose")) {
                Cursor(parameters).C();
            } else if (dmr.u(procedure, "sp_reset_connection")) {
                WriteProcedureEnd(null);
            } else {
                LSA rowset;
                lock (H(null) ?? (object) context) {
                    rowset = Catalog(procedure, parameters);
                }
                if (rowset == null) {
                    throw new CodedReason(16, CommonResource.ProcedureNotFound(procedure));
                }
                new LSZ().V(view, rowset, new LQd(), false);
                WriteProcedureEnd(null);
            }
        }

        /// <summary>
        /// The schema rowsets of the current database that ODBC and OLE DB clients ask for by
        /// procedure name (CatalogProcedures); null for any other procedure.
        /// </summary>
        private LSA Catalog(string procedure, LQr[] parameters) {
            LvL database = H(null);
            QG catalog = new QG(context.s, null, null);
            DateTime now = DateTime.Now;
            if (dmr.u(procedure, CatalogProcedures.dcn)) {
                return CatalogProcedures.i(database, parameters, now, catalog);
            } else if (dmr.u(procedure, CatalogProcedures.n)) {
                return CatalogProcedures.a(database, parameters, now, catalog);
            } else if (dmr.u(procedure, CatalogProcedures.t)) {
                return CatalogProcedures.O(database, parameters, now, catalog);
            } else if (dmr.u(procedure, CatalogProcedures.S)) {
                return CatalogProcedures.i(database, parameters, catalog);
            } else if (dmr.u(procedure, CatalogProcedures.q) || dmr.u(procedure, CatalogProcedures.Y)) {
                return CatalogProcedures.E(database, parameters, catalog);
            } else if (dmr.u(procedure, CatalogProcedures.m) || dmr.u(procedure, CatalogProcedures.dcr)) {
                return CatalogProcedures.p(database, parameters, catalog);
            } else if (dmr.u(procedure, CatalogProcedures.nr) || dmr.u(procedure, CatalogProcedures.nn)) {
                return CatalogProcedures.i(context.u);
            } else if (dmr.u(procedure, CatalogProcedures.nI) || dmr.u(procedure, CatalogProcedures.nV)) {
                return CatalogProcedures.d(database, parameters, catalog, dmr.u(procedure, CatalogProcedures.nV));
            } else if (dmr.u(procedure, CatalogProcedures.nS)) {
                return CatalogProcedures.i();
            } else if (dmr.u(procedure, CatalogProcedures.nC)) {
                return CatalogProcedures.E();
            } else if (dmr.u(procedure, CatalogProcedures.nO)) {
                return CatalogProcedures.E(database, context.I, parameters, catalog);
            } else if (dmr.u(procedure, CatalogProcedures.nq)) {
                return CatalogProcedures.p(database, context.I, parameters, catalog);
            } else if (dmr.u(procedure, CatalogProcedures.nY)) {
                return CatalogProcedures.J();
            } else if (dmr.u(procedure, CatalogProcedures.nD)) {
                return CatalogProcedures.E(parameters);
            } else if (dmr.u(procedure, CatalogProcedures.nx)) {
                return CatalogProcedures.W();
            }
            return null;
        }

        /// <summary>
        /// Runs a statement given as text with its parameters; statements with rows or counts go
        /// through LCv, which ends the answer as a procedure does.
        /// </summary>
        private void ExecuteSql(string sql, LQr[] arguments) {
            if (sql == null) {
                throw new CodedReason(16, CommonResource.SqlTextNull);
            }
            Qy query = Qy.i(sql, TdsServer.L);
            Gv statement = query.E();
            bool answeredHere = statement is Qb && statement.It() == null && (CallsFunction((Qb) statement) || NamesVariable((Qb) statement));
            if (statement is LHO || statement is LHu || statement is UseStatement || answeredHere) {
                Execute(query);
                WriteProcedureEnd(null);
                return;
            }
            string name = R(query, true);
            LvL database = H(name);
            if (database == null) {
                throw new CodedReason(20, ib.dr("The database '{0}' doesn't exist.", name));
            }
            lock (database) {
                new LCv(context, database).rj(view, query, arguments);
            }
        }

        /// <summary>
        /// The open server cursor (TdsServerCursor) that the first parameter names.
        /// </summary>
        private TdsServerCursor Cursor(LQr[] parameters) {
            TdsServerCursor cursor = parameters.Length == 0 ? null : cursors.d(Convert.ToInt32(parameters[0].Y));
            if (cursor == null) {
                throw new CodedReason(16, "Parameters are invalid.");
            }
            return cursor;
        }

        private int Prepare(string sql) {
            prepared.Add(sql);
            return prepared.u();
        }

        private string Prepared(object handle) {
            int index = Convert.ToInt32(handle);
            if (index <= 0 || index > prepared.u() || prepared[index - 1] == null) {
                throw new CodedReason(16, CommonResource.StatementNotPrepared);
            }
            return (string) prepared[index - 1];
        }

        private static LQr[] Skip(LQr[] parameters, int count) {
            int length = Math.Max(0, parameters.Length - count);
            LQr[] rest = new LQr[length];
            Array.Copy(parameters, parameters.Length - length, rest, 0, length);
            return rest;
        }

        /// <summary>
        /// The names of the procedures a client may call by id.
        /// </summary>
        private static string ProcedureName(int id) {
            switch (id) {
            case 1:
                return "sp_cursor";
            case 2:
                return "sp_cursoropen";
            case 7:
                return "sp_cursorfetch";
            case 8:
                return "sp_cursoroption";
            case 9:
                return "sp_cursorclose";
            case 10:
                return "sp_executesql";
            case 11:
                return "sp_prepare";
            case 12:
                return "sp_execute";
            case 13:
                return "sp_prepexec";
            case 15:
                return "sp_unprepare";
            }
            return "#" + id;
        }

        /// <summary>
        /// One RPC parameter: name, status, type information and value.
        /// </summary>
        private LQr ReadParameter(Lur reader) {
            LQr parameter = new LQr();
            parameter.q = LHp.EE(reader);
            parameter.c = reader.sv();
            int type = reader.sv();
            int length = 0;
            short precision = 0;
            short scale = 0;
            LQN collation = context.I;
            switch (type) {
            case 0x24:
            case 0x26:
            case 0x68:
            case 0x6D:
            case 0x6E:
            case 0x6F:
                length = reader.sv();
                break;
            case 0x6A:
            case 0x6C:
                length = reader.sv();
                precision = (short) reader.sv();
                scale = (short) reader.sv();
                break;
            case 0x29:
            case 0x2A:
            case 0x2B:
                scale = (short) reader.sv();
                break;
            case 0xA5:
            case 0xAD:
                length = reader.sk();
                break;
            case 0xA7:
            case 0xAF:
            case 0xE7:
            case 0xEF:
                length = reader.sk();
                if (context.dce >= 0x71000000L) {
                    reader.DZ(5);
                }
                break;
            case 0x23:
            case 0x63:
                length = reader.sB();
                if (context.dce >= 0x71000000L) {
                    reader.DZ(5);
                }
                break;
            case 0x22:
                length = reader.sB();
                break;
            }
            parameter.Y = ReadValue(reader, type, length, precision, scale, collation);
            return parameter;
        }

        private object ReadValue(Lur reader, int type, int length, short precision, short scale, LQN collation) {
            bool unbounded = length == 0xFFFF && context.dce >= LHC.cyy;
            switch (type) {
            case 0x1F:
                return LHp.i(reader);
            case 0x30:
                return LHp.C(reader);
            case 0x32:
                return LHp.E(reader);
            case 0x34:
                return LHp.f(reader);
            case 0x38:
                return LHp.W(reader);
            case 0x3A:
                return LHp.O(reader);
            case 0x3B:
                return LHp.p(reader);
            case 0x3C:
                return LHp.K(reader);
            case 0x3D:
                return LHp.b(reader);
            case 0x3E:
                return LHp.x(reader);
            case 0x7A:
                return LHp.Ci(reader);
            case 0x7F:
                return LHp.CC(reader);
            case 0x24:
                return LHp.CE(reader);
            case 0x26:
                return LHp.Ch(reader);
            case 0x37:
            case 0x3F:
                return LHp.Cf(reader);
            case 0x68:
                return LHp.Cs(reader);
            case 0x6A:
            case 0x6C:
                return LHp.H(reader, precision, scale);
            case 0x6D:
                return LHp.CD(reader);
            case 0x6E:
                return LHp.Cn(reader);
            case 0x6F:
                return LHp.CW(reader);
            case 0x28:
                return LHp.CY(reader);
            case 0x29:
                return LHp.R(reader, scale);
            case 0x2A:
                return LHp.Q(reader, scale);
            case 0x2B:
                return LHp.p(reader, scale);
            case 0x2F:
                return LHp.CG(reader);
            case 0x27:
                return LHp.CO(reader);
            case 0x2D:
                return LHp.Cp(reader);
            case 0x25:
                return LHp.Cj(reader);
            case 0xA5:
            case 0xAD:
                return LHp.f(reader, context.dce, length);
            case 0xA7:
                if (unbounded) {
                    byte[] bytes = LHp.Cx(reader);
                    return bytes == null ? null : collation.u(bytes, 0, bytes.Length);
                }
                return LHp.l(reader, collation);
            case 0xAF:
                return LHp.b(reader, collation);
            case 0xE7:
                if (unbounded) {
                    return LHC.m(LHp.Cx(reader));
                }
                return LHp.Ct(reader);
            case 0xEF:
                return LHp.Cv(reader);
            case 0xF1:
                return LHp.CK(reader);
            case 0xF0:
                return LHp.Cb(reader);
            case 0x23:
                return LHp.T(reader, collation);
            case 0x22:
                return LHp.CA(reader);
            case 0x63:
                return LHp.CM(reader);
            case 0x62:
                return LHp.CL(reader);
            }
            throw new CodedReason(1, CommonResource.DataTypeCodeNotSupported(type));
        }

        /// <summary>
        /// The ALL_HEADERS block that starts SQL batches and RPCs from TDS 7.2 on.
        /// </summary>
        private int SkipHeaders(byte[] data) {
            if (context.dce >= LHC.cyy && data.Length >= 4) {
                int total = data[0] | data[1] << 8 | data[2] << 16 | data[3] << 24;
                if (total >= 4 && total <= data.Length) {
                    return total;
                }
            }
            return 0;
        }

        /// <summary>
        /// Attention: the request is cancelled; answered with a DONE with the attention bit.
        /// </summary>
        private void Attention() {
            packetNumber = 0;
            pending.SetLength(0);
            WriteDone(32, 0, 0);
            Flush();
        }

        private void WriteDone(int status, int command, long count) {
            LQd buffer = new LQd();
            LHC.b(buffer, context.dce, (short) status, (short) command, count);
            wA(4, buffer.y(), 1, false);
        }

        /// <summary>
        /// The end of a procedure without rows: return status 0, an output handle when given, and
        /// DONEPROC.
        /// </summary>
        private void WriteProcedureEnd(object handle) {
            LQd buffer = new LQd();
            LHC.b(buffer, 0);
            if (handle != null) {
                LHC.B(buffer, context.dce, 0, "", 1, 0, 0, LSN.m((short) 4), handle);
            }
            LHC.l(buffer, context.dce, (short) 0, (short) 224, 0L);
            wA(4, buffer.y(), 1, false);
        }

        private void WriteError(Exception error) {
            WriteError(50000, 1, 16, ib.jW(error));
            WriteDone(2, 0, 0);
        }

        private void WriteError(int number, int state, int severity, string text) {
            LQd buffer = new LQd();
            LHC.d(buffer, context.dce, true, number, state, severity, text, server.J().j, "", 1);
            wA(4, buffer.y(), 0, false);
        }

        /// <summary>
        /// Sends what is left of the answer as its last packet.
        /// </summary>
        private void Flush() {
            byte[] rest = pending.ToArray();
            pending.SetLength(0);
            SendPacket(responseType, 1, rest, 0, rest.Length);
        }

        private void SendPacket(short type, int status, byte[] data, int offset, int count) {
            byte[] packet = new byte[count + 8];
            packet[0] = (byte) type;
            packet[1] = (byte) status;
            packet[2] = (byte) ((count + 8) >> 8);
            packet[3] = (byte) (count + 8);
            packet[4] = (byte) (context.L >> 8);
            packet[5] = (byte) context.L;
            packet[6] = ++packetNumber;
            packet[7] = 0;
            Array.Copy(data, offset, packet, 8, count);
            if (log != null) {
                log.WriteBytes(3, d(), "TDS packet sent", packet);
            }
            d(packet, 0);
        }
    }
}
