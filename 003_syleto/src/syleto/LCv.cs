/*
 * Runs statements against one database for a session and writes their replies into an LQd buffer.
 * rj executes a statement with bound arguments, writes rows through J and ends with a done
 * sequence from wL. a writes only metadata, the table name and per-column flags, and O writes a
 * bare ending. If a continuation is set on the session while rows are written, the ending is held
 * back so a later call can finish the reply.
 */
using SQLBroker;
namespace syleto {
    using System;

    internal sealed class LCv
            : LSX {

        private LCi context;

        private LvL database;

        private Qy currentQuery;

        /// <summary>
        /// Set by d. When it is true, rj writes rows without their column metadata.
        /// </summary>
        private bool omitMetadata = false;

        public LCv(LCi sessionContext, LvL targetDatabase) {
            context = sessionContext;
            this.database = targetDatabase;
        }

        public override void rj(LSE session, Qy statement, object[] arguments) {
            currentQuery = statement;
            // A one-element array, so that M can fill in the affected-row count.
            int[] rowCount = new int[1];
            CQ parameters = new CQ();
            bool noArguments = arguments == null || !(arguments.Length > 0);
            if (!noArguments) {
                parameters = new CQ();
                for (int index = 0; index < arguments.Length; index++) {
                    LQr argument = (LQr) arguments[index];
                    string name = argument.q;
                    // An argument whose name ib.TO accepts takes the name of the query's parameter
                    // at the same position, when such a position exists.
                    if (ib.TO(name)) {
                        if (index < currentQuery.E().J().d()) {
                            name = currentQuery.E().J().i(index).R();
                        }
                    }
                    object value = argument.Y;
                    CH parameter = new CH(name, value);
                    parameters.Add(parameter);
                }
            }
            LSA resultSet = M(session, statement, 0, this.database, rowCount, parameters);
            LQd buffer = new LQd();
            try {
                int count = rowCount[0];
                int columnCount = resultSet.Pw().Length;
                bool noColumns = columnCount <= 0;
                // Only a result with columns goes through J, and the row count J returns replaces
                // the count from M.
                if (!noColumns) {
                    count = this.J(session, resultSet, buffer, true, omitMetadata);
                }
                bool pending = session.Me();
                if (!pending) {
                    // For codes other than 193, the count from M is used even when rows were
                    // written. For example, an HC statement with rowCount[0] = 5 and no columns
                    // ends with wL(session, buffer, 195, 5).
                    short command = GetCommandCode(statement.E());
                    bool isSelect = command == 193;
                    if (!isSelect) {
                        count = rowCount[0];
                    }
                    wL(session, buffer, command, count);
                }
            } catch (System.Exception ex) {
                // Any failure, including one that already carries a code, is rewrapped as code 4.
                throw new CodedReason(4, dHQ.R(ex));
            }
        }

        /// <summary>
        /// Clears the continuation first, so Me afterwards reflects only what W set while writing
        /// these rows. Returns W's row count and rewraps failures as code 16.
        /// </summary>
        protected int J(LSE session, LSA resultSet, LQd buffer, bool last, bool skipMetadata) {
            int count = 0;
            int result;
            try {
                session.Mj(null);
                bool skip = skipMetadata;
                if (!skip) {
                    p(session, resultSet.Pj(), resultSet.Pw(), buffer);
                }
                count = this.W(session, resultSet, buffer, last);
                bool pending = session.Me();
                if (!pending) {
                    // With a continuation pending, nothing is sent here.
                    LSX.R(session, 4, buffer, 0);
                }
            } catch (System.Exception ex) {
                throw new CodedReason(16, dHQ.R(ex));
            }
            result = count;
            return result;
        }

        /// <summary>
        /// Sends what the buffer already holds through O(..., false), appends the done sequence,
        /// then sends again through O(..., true).
        /// </summary>
        public override void wL(LSE session, LQd buffer, short command, int count) {
            long id = session.Mn();
            LSX.O(session, 4, buffer, false);
            WriteDone(buffer, id, command, count);
            LSX.O(session, 4, buffer, true);
        }

        /// <summary>
        /// Runs the statement in mode 2 and reports its shape without rows. It writes metadata, the
        /// table name and one flag byte per column, then a done sequence with code 193 and count 0.
        /// </summary>
        public void a(LSE session, Qy statement, object[] arguments) {
            currentQuery = statement;
            LSA resultSet = this.b(session, statement, 2, this.database, null);
            string[] tableName = new string[1];
            Gv parsed;
            QG table;
            LQd buffer;
            long id;
            int columnCount;
            byte[] flags;
            bool missing;
            try {
                // With no parsed statement, the table comes from the result set; otherwise it
                // comes from the statement's It().
                parsed = statement.E();
                missing = !(parsed == null);
                if (!missing) {
                    table = resultSet.Pj();
                } else {
                    table = parsed.It();
                }
                missing = table == null;
                if (!missing) {
                    // The name has three parts when C, b and H are all set, two when b and H are
                    // set, and one when only H is set. For example, C null, b 'dbo' and H 't' give
                    // {'dbo', 't'}.
                    bool notThreeParts;
                    if (table.C() != null && table.b() != null) {
                        notThreeParts = table.H() == null;
                    } else {
                        notThreeParts = true;
                    }
                    missing = notThreeParts;
                    if (!missing) {
                        tableName = new string[3];
                        tableName[0] = table.C();
                        tableName[1] = table.b();
                        tableName[2] = table.H();
                    } else {
                        bool notTwoParts;
                        if (table.b() != null) {
                            notTwoParts = table.H() == null;
                        } else {
                            notTwoParts = true;
                        }
                        missing = notTwoParts;
                        if (!missing) {
                            tableName = new string[2];
                            tableName[0] = table.b();
                            tableName[1] = table.H();
                        } else {
                            missing = table.H() == null;
                            if (!missing) {
                                tableName = new string[1];
                                tableName[0] = table.H();
                            }
                        }
                    }
                }
            } catch (System.Exception ex) {
                throw new CodedReason(15, dHQ.R(ex));
            }
            buffer = new LQd();
            id = session.Mn();
            columnCount = resultSet.Pw().Length;
            try {
                p(session, resultSet.Pj(), resultSet.Pw(), buffer);
                missing = tableName == null;
                if (!missing) {
                    LHC.m(buffer, id, tableName);
                }
                flags = new byte[columnCount];
                for (int index = 0; index < columnCount; index++) {
                    byte flag;
                    // A column gets flag 8 where the inherited dal entry is true and 0 otherwise.
                    if (!dal[index]) {
                        flag = 0;
                    } else {
                        flag = 8;
                    }
                    flags[index] = flag;
                }
                LHC.C(buffer, flags);
                WriteDone(buffer, id, 193, 0L);
                LSX.O(session, 4, buffer, true);
            } catch (System.Exception ex) {
                throw new CodedReason(4, dHQ.R(ex));
            }
        }

        /// <summary>
        /// Sends only the LHC.b and LHC.l entries that also end WriteDone, in a single final send.
        /// </summary>
        public void O(LSE session) {
            long id = session.Mn();
            LQd buffer = new LQd();
            LHC.b(buffer, 0);
            LHC.l(buffer, id, (short) 0, (short) 224, 0L);
            LSX.O(session, 4, buffer, true);
        }

        public Qy W() {
            Qy query = currentQuery;
            return query;
        }

        public void d(bool value) {
            omitMetadata = value;
        }

        /// <summary>
        /// Writes, in order, an LHC.H entry carrying the command and count, an LHC.b entry, an
        /// LHC.B value of type LSN.m(4) holding 1, and the same LHC.l entry that O writes. Callers
        /// send the buffer afterwards.
        /// </summary>
        private void WriteDone(LQd buffer, long id, short command, long count) {
            LHC.H(buffer, id, (short) 17, command, count);
            LHC.b(buffer, 0);
            short status = 0;
            string name = null;
            LSN type = LSN.m((short) 4);
            int returnValue = 1;
            LHC.B(buffer, id, status, name, 1, 0, 0, type, (object) returnValue);
            LHC.l(buffer, id, (short) 0, (short) 224, 0L);
        }

        /// <summary>
        /// Maps the statement's class to a command code: Qb gives 193, QJ 197, HC 195 and Hb 196.
        /// Anything else, null included, gives 193.
        /// </summary>
        private static short GetCommandCode(Gv statement) {
            short code;
            bool other = !(statement is Qb);
            if (!other) {
                code = 193;
            } else {
                other = !(statement is QJ);
                if (!other) {
                    code = 197;
                } else {
                    other = !(statement is HC);
                    if (!other) {
                        code = 195;
                    } else {
                        other = !(statement is Hb);
                        if (!other) {
                            code = 196;
                        } else {
                            code = 193;
                        }
                    }
                }
            }
            return code;
        }
    }
}
