/*
 * Writes a result set to a session as a stream of packets, and also runs a statement against a
 * database. V drives a write. It clears the session's continuation, then calls p to write column
 * metadata, which also records each column's type, length and related bytes in the protected
 * arrays. It then streams rows through W, and a adds a closing record through wL unless the
 * session reports pending work. W encodes values with the arrays that p filled, so p must run
 * first. When suspending is allowed, W stops after the packet on which the session asks to halt.
 * It then stores or updates a continuation that holds this writer, the source and the row count.
 */
using SQLBroker;
using System;
using System.IO;

namespace syleto
{
    abstract class LSX
    {
        protected byte[] dai; //column type
        protected short[] daj; //maximum column length
        /// <summary>
        /// Per-column copy of LSC.i, filled by p in the same order as the other arrays.
        /// </summary>
        protected byte[] dak;
        /// <summary>
        /// Per-column copy of LSC.c, filled by p.
        /// </summary>
        protected byte[] U;
        /// <summary>
        /// Per-column copy of LSC.L, filled by p.
        /// </summary>
        protected bool[] dal;
        protected string[] dam; //column name
        public abstract void rj(LSE session, Qy statement, object[] values);
        public virtual void i()
        {
        }
        /// <summary>
        /// Runs V, then appends the closing record carrying V's row count only when the session's
        /// Me reports false afterwards.
        /// </summary>
        protected virtual void a(LSE session, LSA source, short command, bool allowSuspend)
        {
            LQd buffer = new LQd();
            try
            {
                int rowCount = V(session, source, buffer, allowSuspend);
                bool pending = session.Me();
                if (!pending)
                {
                    wL(session, buffer, command, rowCount);
                }
            }
            catch (Exception error)
            {
                // Every failure is rethrown as CodedReason with code 16, so callers see a single exception
                // type.
                throw new CodedReason(16, dHQ.R(error));
            }
        }
        /// <summary>
        /// Sends whatever the buffer holds as a non-final packet first, then the record with the
        /// value 16, the command and the row count as the final packet.
        /// </summary>
        public virtual void wL(LSE session, LQd buffer, short command, int rowCount)
        {
            long tdsVersion = session.Mn();
            O(session, 4, buffer, false);
            LHC.b(buffer, tdsVersion, (short)16, command, (long)rowCount);
            O(session, 4, buffer, true);
        }
        /// <summary>
        /// The order is required: p must fill the column arrays before W encodes rows with them.
        /// The row count W returns is passed through unchanged.
        /// </summary>
        public virtual int V(LSE session, LSA source, LQd buffer, bool allowSuspend)
        {
            int rowCount = 0;
            try
            {
                session.Mj(null);
                p(session, source.Pj(), source.Pw(), buffer);
                rowCount = W(session, source, buffer, allowSuspend);
                bool pending = session.Me();
                if (!pending)
                {
                    // Hands the last buffered bytes to the session with status 0, but only while
                    // the session reports nothing pending.
                    R(session, 4, buffer, 0);
                }
            }
            catch (Exception error)
            {
                throw new CodedReason(16, dHQ.R(error));
            }
            int result = rowCount;
            return result;
        }
        /// <summary>
        /// Returns the number of rows written. Without suspend, R hands each row to the session
        /// right after it is encoded. With suspend, d hands it over and reports whether to stop.
        /// </summary>
        public virtual int W(LSE session, LSA source, LQd buffer, bool allowSuspend)
        {
            long tdsVersion = session.Mn();
            LQN collation = session.MB();
            int rowCount = 0;
            int columnCount = source.Pw().Length;
            bool suspended = false;
            // If the session already holds a continuation, it is updated with the count on
            // suspend, or finished with d and cleared once the source runs out.
            LCW continuation = session.Mh();
            try
            {
                while (source.MZ())
                {
                    buffer.sq(209);// 'ROW' token
                    for (int column = 0; column < columnCount; column++)
                    {
                        object value = source.Mw(column);
                        try
                        {
                            // Encodes the value with the type, length and two further bytes that p
                            // captured for this same column index.
                            LHC.q(buffer, tdsVersion, dai[column], collation, daj[column], dak[column], U[column], value);
                        }
                        catch (Exception columnError)
                        {
                            // Rewraps the error with the column name, type code and value text so
                            // the failing column can be identified; a null value shows as "null".
                            const int errorCode = 16;
                            const string format = "Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}";
                            object[] args = new object[]{dam[column], 
                                dai[column],
                                value == null ? "null" : value.ToString(),
                                dHQ.R(columnError)
                            };
                            throw new CodedReason(errorCode, LocalizedMessages.Format(format, args));
                        }
                    }
                    rowCount++;
                    if (allowSuspend)
                    {
                        suspended = d(session, 4, buffer, 0);
                        if (suspended)
                        {
                            if (continuation != null)
                            {
                                continuation.Q(rowCount);
                            }
                            else
                            {
                                session.Mj(new LCW(this, source, rowCount));
                            }
                            // The row that triggered the stop has already been counted. For
                            // example, if d returns true after the third row, the continuation
                            // receives 3.
                            break;
                        }
                    }
                    else
                    {
                        R(session, 4, buffer, 0);
                    }
                }
            }
            catch (Exception error)
            {
                throw new CodedReason(16, dHQ.R(error));
            }
            if (!suspended && continuation != null)
            {
                continuation.d(session);
                session.Mj(null);
            }
            int result = rowCount;
            return result;
        }
        /// <summary>
        /// Writes the metadata token, the column count, and then one descriptor per column, handing
        /// a non-final packet to the session after each descriptor. All six arrays are reallocated
        /// to the new column count, so metadata from any earlier call is replaced.
        /// </summary>
        protected void p(LSE session, QG table, LSC[] columns, LQd buffer)
        {
            long tdsVersion = session.Mn();
            LQN collation = session.MB();
            int count = columns.Length;
            dai = new byte[count];
            daj = new short[count];
            dak = new byte[count];
            U = new byte[count];
            dal = new bool[count];
            dam = new string[count];
            int index = 0;
            try
            {
                buffer.sq(129);//COLMETADATA
                buffer.sr(count);
                // The name parts are computed once; a null table passes null to every descriptor.
                string[] tableNameParts = table == null ? null : LHZ.m(table);
                for (int position = 0; position < count; position++)
                {
                    LSC column = columns[position];
                    // Flag bits: 1 from k, 4 when d is false, and 16 from L. For example, k true,
                    // d false and L false gives 5.
                    short flags = 0;
                    bool set = column.k;
                    if (set)
                    {
                        flags |= 1;
                    }
                    set = !column.d;
                    if (set)
                    {
                        flags |= 4;
                    }
                    set = column.L;
                    if (set)
                    {
                        flags |= 16;
                    }
                    LHC.a(buffer, tdsVersion, tableNameParts, column.U, 0, column.dbg, (short)column.dbh, (byte)column.i, (byte)column.c, flags, collation);
                    dai[index] = column.dbg;
                    daj[index] = (short)column.dbh;
                    dak[index] = (byte)column.i;
                    U[index] = (byte)column.c;
                    dal[index] = column.L;
                    dam[index] = column.U;
                    index++;
                    O(session, 4, buffer, false);
                }
            }
            catch (IOException ioError)
            {
                // IOException and CodedReason are rethrown as they are; other exception types are
                // not caught here.
                throw ioError;
            }
            catch (CodedReason protocolError)
            {
                throw protocolError;
            }
        }
        /// <summary>
        /// Hands the buffer's bytes to the session, resets the buffer, and returns qZ's answer,
        /// which W treats as a request to suspend.
        /// </summary>
        public static bool d(LSE session, short packetType, LQd buffer, int status)
        {
            bool stop = session.qZ(packetType, buffer.y(), status);
            buffer.O();
            bool result = stop;
            return result;
        }
        /// <summary>
        /// Like d, but without asking whether to stop.
        /// </summary>
        public static void R(LSE session, short packetType, LQd buffer, int status)
        {
            session.qe(packetType, buffer.y(), status);
            buffer.O();
        }
        /// <summary>
        /// last selects status 3, otherwise 0. Every caller in this document passes true only for
        /// the packet that ends its response.
        /// </summary>
        public static void O(LSE session, short packetType, LQd buffer, bool last)
        {
            session.qe(packetType, buffer.y(), (int)(last ? 3 : 0));
            buffer.O();
        }
        /// <summary>
        /// Same as M with no query parameters.
        /// </summary>
        public LSp b(LSE session, Qy statement, int options, LvL database, int[] rowCounts)
        {
            LSp result = M(session, statement, options, database, rowCounts, null);
            return result;
        }
        /// <summary>
        /// If the statement has a query, names are resolved with LCT before execution. The first
        /// schema is used by default, or the table's own schema when the database has more than
        /// one. Failures become CodedReason 15.
        /// </summary>
        public LSp M(LSE session, Qy statement, int options, LvL database, int[] rowCounts, CQ parameters)
        {
            try
            {
                Gv query = statement.E();
                bool check = query != null;
                if (check)
                {
                    CC[] schemas = database.sM(null);
                    // schemas[0] is read before the length check, so the database must report at
                    // least one schema.
                    string schemaName = schemas[0].C();
                    check = schemas.Length > 1;
                    if (check)
                    {
                        QG table = query.It();
                        // Only a non-null table whose b() fails ib.TO overrides the first schema.
                        check = table != null && !ib.TO(table.b());
                        if (check)
                        {
                            schemaName = table.b();
                        }
                    }
                    LCT resolver = new LCT(schemaName);
                    resolver.W(statement);
                }
                Nv reader = database.qs(statement, parameters, options);
                // rowCounts is an optional out slot: only its first element is written, and a null
                // or empty array is ignored.
                check = rowCounts != null && rowCounts.Length > 0;
                if (check)
                {
                    rowCounts[0] = reader.rk();
                }
                LSp result = new LSp(statement.E(), reader, session.Mn());
                return result;
            }
            catch (Exception error)
            {
                throw new CodedReason(15, dHQ.R(error));
            }
        }
    }
}
