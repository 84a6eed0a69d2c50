/*
 * Implements a server-side cursor over a single-table query for a client session, answering each
 * request with packets written through the LSX helpers. The constructor only reads the statement
 * text and the options. u opens the cursor. It runs the query, creates the row cache with
 * key-based locators, and sends metadata plus output values that include the cursor id. i fetches
 * rows by number through FetchRows, which pulls from the reader into the cache only as far as
 * needed. N inserts a row or updates one found through its cached locator, and C closes the reader
 * and clears the cache. u must run before the other request methods, because they use the reader,
 * cache and data session it creates.
 */
using SQLBroker;
using System;

namespace syleto
{
    class TdsServerCursor : LSX
    {
        private LSE session;
        /// <summary>
        /// Assigned by NextCursorId, so ids repeat once the shared counter wraps.
        /// </summary>
        private int cursorId;
        private string statementText;
        private int scrollOptions;
        private int concurrencyOptions;
        private int rowCountOption;
        /// <summary>
        /// Read once from the session in the constructor and reused by most records this cursor
        /// writes.
        /// </summary>
        private long tdsVersion = 0L;
        /// <summary>
        /// Open query reader set by u; rows are pulled from it into rowCache only when a request
        /// needs them.
        /// </summary>
        private Nv reader;
        private CursorRowCache rowCache;
        /// <summary>
        /// Obtained from the database in u; it runs inserts and updates and is ended in C.
        /// </summary>
        private Xb dataSession;
        /// <summary>
        /// Index 1 holds the statement text. Indexes 2 to 4 hold the optional scroll, concurrency
        /// and row-count options, each 0 when absent or null. Index 0 is not read, and more than
        /// five parameters are rejected.
        /// </summary>
        public TdsServerCursor(LSE owner, LQr[] parameters)
        {
            session = owner;
            bool valid = parameters.Length <= 5;
            if (!valid)
            {
                throw new CodedReason(16, "Parameters are invalid.");
            }
            try
            {
                tdsVersion = session.Mn();
                cursorId = NextCursorId();
                // With fewer than two parameters this indexing fails, and the error is rewrapped
                // as CodedReason 16.
                statementText = (string)parameters[1].Y;
                valid = parameters.Length <= 2; //default is 0
                if (!valid)
                {
                    scrollOptions = parameters[2].Y == null ? 0 : (int)parameters[2].Y;
                }
                valid = parameters.Length <= 3; //default is 0
                if (!valid)
                {
                    concurrencyOptions = parameters[3].Y == null ? 0 : (int)parameters[3].Y;
                }
                valid = parameters.Length <= 4; //default is 0
                if (!valid)
                {
                    rowCountOption = parameters[4].Y == null ? 0 : (int)parameters[4].Y;
                }
            }
            catch (Exception error)
            {
                throw new CodedReason(16, ib.jW(error));
            }
        }
        /// <summary>
        /// The database is looked up by the table's C() name, and a missing database becomes
        /// CodedReason 0 like every other failure here.
        /// </summary>
        public void u()
        {
            LSN intType;
            LQd buffer;
            LSp source;
            try
            {
                Qy statement = Qy.i(statementText, TdsServer.L);
                QG table = statement.E().It();
                LvL database = session.sZ(table.C());
                bool check = database == null;
                if (check)
                {
                    throw new CodedReason(0, ib.dr("The database '{0}' doesn't exist.", new object[]{table.C()}));
                }
                CA[] columns = database.qG(null, table.b(), table.H());
                reader = database.qs(statement, null, 0);
                // Key columns come from the table's column list, while their positions are looked
                // up in the reader's result columns. A key that the query does not select
                // therefore adds no term to the locator conditions.
                rowCache = new CursorRowCache(new RowLocatorFactory(RowLocatorFactory.GetKeyColumns(columns), reader.rt()));
                dataSession = database.MM();
                buffer = new LQd();
                source = new LSp(statement.E(), reader, tdsVersion);
                // Sends the metadata (with the extra ROWSTAT column), the table name and the
                // column info in this order, each as a non-final packet, before the output values.
                WriteColumnMetadata(session, source, buffer);
                WriteTableName(session, table, buffer);
                WriteColumnInfo(session, source, buffer);
                LHC.H(buffer, tdsVersion, (short)17, (short)193, 0L);
                LHC.b(buffer, 0);
                intType = LSN.m((short)4);
                // The output values use ordinals 0, 2, 3 and 4: the cursor id, an optional value
                // from the scroll bits, then the constants 4 and 2147483647.
                LHC.B(buffer, tdsVersion, 0, null, 1, 0, 0, intType, cursorId);
                // Bit 131072 takes precedence over 65536; when neither is set, no ordinal 2 value
                // is written.
                check = (scrollOptions & 131072) > 0;
                if (check)
                {
                    LHC.B(buffer, tdsVersion, 2, null, 1, 0, 0, intType, 2);
                }
                else
                {
                    check = (scrollOptions & 65536) > 0;
                    if (check)
                    {
                        LHC.B(buffer, tdsVersion, 2, null, 1, 0, 0, intType, 1);
                    }
                }
                LHC.B(buffer, tdsVersion, 3, null, 1, 0, 0, intType, 4);
                LHC.B(buffer, tdsVersion, 4, null, 1, 0, 0, intType, 2147483647);
                LHC.l(buffer, tdsVersion, (short)0, (short)224, 0L);
                LSX.O(session, 4, buffer, true);
            }
            catch (Exception error)
            {
                throw new CodedReason(0, ib.jW(error));
            }
        }
        /// <summary>
        /// Ends the data session with As and then AD, sends the closing records, closes the reader
        /// and clears the cache. The finally block repeats the close and the clear so both happen
        /// even if an earlier step throws; a failure of that second close is swallowed.
        /// </summary>
        public void C()
        {
            LQd buffer;
            try
            {
                dataSession.As();
                dataSession.AD();
                buffer = new LQd();
                LHC.b(buffer, 0);
                LHC.l(buffer, tdsVersion, (short)0, (short)224, 0L);
                LSX.O(session, 4, buffer, true);
                reader.rP();
                rowCache.Clear();
            }
            catch (Exception error)
            {
                throw new CodedReason(0, ib.jW(error));
            }
            finally
            {
                bool open = reader != null;
                if (open)
                {
                    try
                    {
                        reader.rP();
                    }
                    catch (Exception)
                    {
                    }
                }
                open = rowCache != null;
                if (open)
                {
                    rowCache.Clear();
                }
            }
        }
        /// <summary>
        /// Accepts only option 1 (optionTextPointerOnly) in parameter 1, otherwise it throws
        /// CodedReason 16; it then sends row 1 through FetchRows.
        /// </summary>
        public void d(LQr[] parameters)
        {
            int option = (int)parameters[1].Y;
            bool invalid = optionTextPointerOnly != option;
            if (invalid)
            {
                throw new CodedReason(16, "Parameters are invalid.");
            }
            LQd buffer = new LQd();
            LHC.b(buffer, 0);
            LHC.l(buffer, tdsVersion, (short)129, (short)224, 0L);
            try
            {
                FetchRows(1, 1);
            }
            catch (Exception error)
            {
                throw new CodedReason(0, ib.jW(error));
            }
        }
        /// <summary>
        /// Parameters 1 to 3 are the fetch type, the 1-based row number and the row count, each
        /// read as 0 when null.
        /// </summary>
        public void i(LQr[] parameters)
        {
            int fetchType = parameters[1].Y == null ? 0 : (int)parameters[1].Y;
            int rowNumber = parameters[2].Y == null ? 0 : (int)parameters[2].Y;
            int rowCount = parameters[3].Y == null ? 0 : (int)parameters[3].Y;
            LSN intType;
            LQd buffer;
            // True exactly when bit 16 of the fetch type is set, because the masked value is
            // either 0 or 16.
            bool check = (fetchType & 16) > 1;
            if (check)
            {
                FetchRows(rowNumber, rowCount);
                // After sending, moves the position to the first requested row if that row is
                // cached. For example, row number 3 with 5 cached rows sets position 2.
                check = rowNumber - 1 < rowCache.Count();
                if (check)
                {
                    rowCache.SetPosition(rowNumber - 1);
                }
            }
            else
            {
                // Any other fetch type must have bit 256 set. That case echoes the row number and
                // count as output values and sends no rows.
                check = (fetchType & 256) > 0;
                if (!check)
                {
                    throw new CodedReason(0, "Not support TDS Exception");
                }
                intType = LSN.m((short)4);
                buffer = new LQd();
                LHC.H(buffer, tdsVersion, (short)17, (short)193, 0L);
                LHC.b(buffer, 0);
                LHC.B(buffer, tdsVersion, 0, null, 1, 0, 0, intType, rowNumber);
                LHC.B(buffer, tdsVersion, 1, null, 1, 0, 0, intType, rowCount);
                LHC.l(buffer, tdsVersion, (short)0, (short)224, 0L);
                LSX.O(session, 4, buffer, true);
            }
        }
        /// <summary>
        /// Parameter 1 is the operation, 2 the row number and 3 the table name; values start at
        /// index 4. Only insert (4) and update combined with set-position (1 | 32 = 33) are
        /// accepted.
        /// </summary>
        public void N(LQr[] parameters)
        {
            LQd buffer = new LQd();
            int operation = (int)parameters[1].Y;
            int rowNumber = (int)parameters[2].Y;
            QG table = LHZ.V((string)parameters[3].Y);
            LvL database = session.sZ(table.C());
            bool check = database == null;
            if (check)
            {
                throw new CodedReason(0, ib.dr("The database '{0}' doesn't exist.", new object[]
				{
					table.C()
				}));
            }
            check = operation != operationInsert && operation != (operationUpdate | operationSetPosition);
            if (check)
            {
                throw new CodedReason(0, "Unsupported cursor command.");
            }
            check = parameters.Length < 5;
            if (check)
            {
                throw new CodedReason(0, "Invalid parameters of cursor operation.");
            }
            GC<GO> assignments = new GC<GO>();
            CQ queryParameters = new CQ();// parameters
            int index = 4; //它从第五个开始是 ParameterList
            int parameterNumber = 0;
            while (index < parameters.Length)
            {
                string columnName = parameters[index].q;
                columnName = dmr.p(columnName, 1);
                object value = parameters[index].Y;
                // Values are bound as p_0, p_1 and so on in parameter order, and each assignment
                // pairs its column with the matching placeholder.
                string parameterName = "p_" + parameterNumber;
                CH parameter = new CH(parameterName, value);
                queryParameters.Add(parameter);
                Sf placeholder = new Sf("@" + parameterName); // ParameterName
                HH assignment = new HH(columnName, placeholder);// ColumnName
                assignments.Add(assignment);
                index++;
                parameterNumber++;
            }
            if (operation == operationInsert)
            {
                HC insert = new HC(null);
                insert.AZ(assignments);
                insert.Ir(table);
                int[] affected = new int[]{ 1 };
                dataSession.we(new Qy(insert), queryParameters);
                LHC.H(buffer, tdsVersion, (short)17, (short)195, (long)affected[0]);
            }
            else
            {
                if (operation == (operationUpdate | operationSetPosition))
                {
                    RowLocator locator = null;
                    // For row number 1, the locator at the cache's current position is used and
                    // MoveNext then advances the position. If the position is still -1, GetLocator
                    // returns null and the not-found reply is sent.
                    if (rowNumber == 1)
                    {
                        locator = rowCache.GetLocator(rowCache.Position());
                        rowCache.MoveNext();
                    }
                    else
                    {
                        // Otherwise the row number is 1-based. Rows are read until the cache holds
                        // that many or the reader ends. For example, row 7 with 5 cached rows
                        // reads up to 2 more and then takes index 6.
                        if (rowNumber >= rowCache.Count())
                        {
                            while (rowCache.Count() < rowNumber && reader.rM())
                            {
                                rowCache.Add(reader);
                            }
                        }
                        locator = rowCache.GetLocator(rowNumber - 1);
                    }
                    // A row that cannot be located gets a reply, and no update is executed.
                    bool notFound = locator == null;
                    if (notFound)
                    {
                        LHC.H(buffer, tdsVersion, (short)17, (short)197, 0L);
                        LHC.b(buffer, 0);
                        LHC.l(buffer, tdsVersion, (short)0, (short)224, 0L);
                        LSX.O(session, 4, buffer, true);
                        return;
                    }
                    QJ update = new QJ(null);
                    update.AZ(assignments);
                    update.Ir(table);
                    // Ij is called only when the condition is an HL; otherwise the update carries
                    // no condition from the locator.
                    bool hasCondition = locator.GetCondition() is HL;
                    if (hasCondition)
                    {
                        update.Ij((HL)locator.GetCondition());
                        // The key values are appended after the assignment values, so placeholders
                        // of both kinds are bound in one parameter list.
                        CQ conditionParameters = RowLocatorFactory.GetParameters(locator.GetCondition());
                        index = 0;
                        while (index < conditionParameters.d())
                        {
                            queryParameters.Add(conditionParameters.i(index));
                            index++;
                        }
                    }
                    dataSession.we(new Qy(update), queryParameters);
                    int[] affected = new int[]{ 1 };
                    LHC.H(buffer, tdsVersion, (short)17, (short)197, (long)affected[0]);
                }
            }
            LHC.b(buffer, 0);
            LHC.l(buffer, tdsVersion, (short)0, (short)224, 0L);
            LSX.O(session, 4, buffer, true);
        }
        public override void rj(LSE owner, Qy statement, object[] values)
        {
        }
        public int d()
        {
            int id = cursorId;
            return id;
        }
        /// <summary>
        /// Sends up to count rows starting at the 1-based startRow. Rows beyond the cache are read
        /// from the reader first. The response ends with a record carrying the number of rows
        /// actually sent.
        /// </summary>
        private void FetchRows(int startRow, int count)
        {
            int remaining = count;
            LQd buffer = new LQd();
            buffer.sq(129);
            buffer.sr(65535);
            int sent = 0;
            while (remaining > 0)
            {
                int rowIndex = startRow - 1 + sent;
                if (rowIndex >= rowCache.Count())
                {
                    // Reads enough to cover both the gap and all remaining rows at once. For
                    // example, startRow 4, count 2 and a cache of 2 rows give rowIndex 3, missing
                    // 1 and toRead 3, so the cache grows to 5 rows.
                    int missing = rowIndex - rowCache.Count();
                    int toRead = remaining + missing;
                    while (toRead > 0 && reader.rM())
                    {
                        rowCache.Add(reader);
                        toRead--;
                    }
                }
                // The reader ran out, so fewer rows than requested are sent and the final count
                // reflects that.
                if (rowIndex >= rowCache.Count())
                {
                    break;
                }
                object[] row = rowCache.GetRow(rowIndex);
                buffer.sq(209);
                WriteRow(session.MB(), row, buffer);
                // Each row is handed to the session before the next is encoded; on the first pass
                // this also carries the header written above.
                LSX.R(session, 4, buffer, 0);
                sent++;
                remaining--;
            }
            LHC.H(buffer, tdsVersion, (short)17, (short)193, (long)sent);
            LHC.b(buffer, 0);
            LHC.l(buffer, tdsVersion, (short)0, (short)224, 0L);
            LSX.O(session, 4, buffer, true);
        }
        /// <summary>
        /// Appends a ROWSTAT column described by LSN.t to the source's columns. The metadata and
        /// the arrays p fills therefore have one more entry than the data rows, and WriteRow writes
        /// that extra value itself.
        /// </summary>
        private void WriteColumnMetadata(LSE owner, LSA source, LQd buffer)
        {
            LSC[] columns = new LSC[source.Pw().Length + 1];
            Array.Copy(source.Pw(), columns, source.Pw().Length);
            LSC rowStatus = new LSC();
            rowStatus.U = "ROWSTAT";
            rowStatus.dbg = LSN.t.daf;
            rowStatus.dbh = (int)LSN.t.e;
            rowStatus.L = false;
            rowStatus.i = (int)LSN.t.U;
            rowStatus.c = (int)LSN.t.i;
            columns[columns.Length - 1] = rowStatus;
            p(owner, source.Pj(), columns, buffer);
        }
        /// <summary>
        /// Relies on dai and the other arrays having been filled by the p call in u, with indexes
        /// matching the row's columns. Columns with type code 99, 35 or 34 get buffer.sX(65535)
        /// instead of their data.
        /// </summary>
        private void WriteRow(LQN collation, object[] row, LQd buffer)
        {
            int count = row.Length;
            for (int column = 0; column < count; column++)
            {
                bool textColumn = dai[column] == 99 || dai[column] == 35 || dai[column] == 34;
                if (textColumn)
                {
                    buffer.sX(65535);
                }
                else
                {
                    object value = row[column];
                    LHC.q(buffer, tdsVersion, dai[column], collation, (int)daj[column], dak[column], U[column], value);
                }
            }
            // Writes the value 1 for the appended ROWSTAT column, using LSN.t's description.
            LHC.q(buffer, tdsVersion, LSN.t.daf, collation, (int)LSN.t.e, LSN.t.U, LSN.t.i, 1);
        }
        /// <summary>
        /// Sends the table's C, b and H name parts as one non-final packet.
        /// </summary>
        private void WriteTableName(LSE owner, QG table, LQd buffer)
        {
            string[] nameParts = new string[]
			{
				table.C(),
				table.b(),
				table.H()
			};
            LHC.m(buffer, session.Mn(), nameParts);
            LSX.O(owner, 4, buffer, false);
        }
        /// <summary>
        /// Builds the info block in a separate buffer so its length can be written ahead of it.
        /// Each column gets an entry numbered from 1, with status 8 when L is set and 0 otherwise.
        /// </summary>
        private void WriteColumnInfo(LSE owner, LSA source, LQd buffer)
        {
            try
            {
                LSC[] columns = source.Pw();
                int count = columns.Length;
                buffer.sq(165);//ColInfo,165
                LQd info = new LQd();
                for (int column = 0; column < count; column++)
                {
                    LSC current = columns[column];
                    byte status;
                    bool flagged = current.L;
                    if (flagged)
                    {
                        status = 8;
                    }
                    else
                    {
                        status = 0;
                    }
                    LHC.R(info, (byte)(column + 1), 1, status);
                }
                // The final entry, numbered count + 1, matches the extra ROWSTAT column in the
                // metadata.
                LHC.R(info, (byte)(count + 1), 0, 20);
                byte[] data = info.y();
                buffer.sr(data.Length);
                buffer.ss(data);
                LSX.O(owner, 4, buffer, false);
            }
            catch (Exception error)
            {
                throw new CodedReason(0, ib.jW(error));
            }
        }
        /// <summary>
        /// Increments a shared static counter and wraps to 0 when it reaches 16777215. Ids
        /// therefore run from 1 to 16777214, then 0, 1 and onward.
        /// </summary>
        private static int NextCursorId()
        {
            TdsServerCursor.lastCursorId++;
            bool wrap = TdsServerCursor.lastCursorId == 16777215;
            if (wrap)
            {
                TdsServerCursor.lastCursorId = 0;
            }
            int id = TdsServerCursor.lastCursorId;
            return id;
        }
        private static int lastCursorId = 0;
        /// <summary>
        /// Operation bit values; N accepts operationInsert and the combination operationUpdate |
        /// operationSetPosition.
        /// </summary>
        private static int operationUpdate = 1;
        private static int operationDelete = 2;
        private static int operationInsert = 4;
        private static int operationRefresh = 8;
        private static int operationLock = 16;
        private static int operationSetPosition = 32;
        private static int operationAbsolute = 64;
        private static int optionTextPointerOnly = 1;
        private static int optionCursorName = 2;
        private static int optionTextData = 3;
        private static int optionScrollOptions = 4;
        private static int optionConcurrencyOptions = 5;
        private static int optionRowCount = 6;
        private static int scrollKeyset = 1;
        private static int scrollDynamic = 2;
        private static int scrollForwardOnly = 4;
        private static int scrollStatic = 8;
        private static int concurrencyReadOnly = 1;
        private static int concurrencyScrollLocks = 2;
        private static int concurrencyOptimistic = 4;
    }
}
