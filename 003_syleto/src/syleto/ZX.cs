/*
 * Runs a replicate command for one parsed statement. O(string) copies rows from the source table
 * into a target table, and O() only reports the stored last-modified value. O(string) takes a
 * per-table lock from Zm, reads the stored last-modified value and skips when it is within
 * tolerance. It then prepares the target through Zb and a GH statement, may delete rows, and loops
 * ExecuteReplicate or Replicate_Large_Table window by window, logging each pass with
 * LogCacheReplication. The Build* helpers render AJ/GH/Qb trees into SQL text, which OpenReader or
 * h.X runs. H, h and axc are set once in the constructor and shared by every method; W must be
 * called before O(string) for its flag to count.
 */
using System;
using syleto;
using ruq170q;

namespace syleto
{
    internal class ZX
    {
        protected internal NZ H;
        protected internal Zi h;
        protected internal Qy axc;
        /// <summary>
        /// Set only through W. When false, O(string) forces the tolerance to zero and requires
        /// cacheprovider whenever cachelocation is set.
        /// </summary>
        private bool clearCache = false;
        internal ZX(NZ Conn, Qy Statement)
        {
            H = Conn;
            axc = Statement;
            // h comes from H and gets H written back into awf before any other method touches it.
            h = H.kR().d();
			h.awf = H;
        }
        public void W(bool ClearCache)
        {
            clearCache = ClearCache;
        }
        /// <summary>
        /// Reports the stored last-modified value for the statement's target without replicating
        /// anything. The datetime column comes from GetDateTimeColumn, and its "*" result makes
        /// GetCachedLastModifiedTime return null early.
        /// </summary>
        public LZ O()
        {
            QA qryobj = axc.iL();
            QG source_table_info = GetSourceTable(qryobj);
            QG target_table_info = GetTargetTable(h, qryobj);
            string datetime_columns = GetDateTimeColumn(H, source_table_info.H());
            LZ lastModifiedTime = GetCachedLastModifiedTime(target_table_info, ((Gv)qryobj).O(), datetime_columns);

            return lastModifiedTime;
        }
        /// <summary>
        /// Builds a command through yZ.M from H and sSql. x(conn_id) is applied only when
        /// ib.TO(conn_id) is false and the command is an Ed, and IgnoreCapacity is passed to the
        /// command's connection. The method returns the reader from rM; callers that keep it close
        /// it with rP.
        /// </summary>
        private Nv OpenReader(string conn_id, CQ lsParameters, string sSql, bool IgnoreCapacity)
        {
            fv connobj = (new yZ()).M(H, 1, sSql);
			Nv sqlreader;
            if (ib.TO(conn_id) || !(connobj is Ed))
			{
            }
            else
            {
                ((Ed)connobj).x(conn_id);
            }
            (connobj.H().kR()).f(IgnoreCapacity);
            if (connobj is vk)
            {
                ((vk)connobj).a(1);
            }
            sqlreader = connobj.rM(lsParameters);
            return sqlreader;
        }
        /// <summary>
        /// The result becomes the ClearCache flag in O(string). That flag decides whether the
        /// stored last-modified value is kept as the lower bound and whether Delete may run.
        /// </summary>
        private bool Clear_Cache_Tables(QG TargetTableInfo)
        {
            bool @bool = h.Q(TargetTableInfo);
            return @bool;
        }
        /// <summary>
        /// Runs BuildCountQuery against the target inside an h.K()/h.Q() pair and returns column 0
        /// cast to int. Any error is logged at level 0 and leaves 0, which makes Delete return
        /// without deleting. The timing line is logged at level 1 even after an error.
        /// </summary>
        private int GetRecordCount(QG TargetTableInfo, string datetime_columns)
        {
            int ReturnVal = 0;
            Nv sqlreader = null;
            dmO sbLog = new dmO();
            long StartTime = dvZ.a();
            try
            {
                h.K();
                string sSql = BuildCountQuery(TargetTableInfo, datetime_columns);
                sbLog.Uj("Executed cache query: " + sSql);
                sqlreader = h.X(new CT(Qy.J(sSql), 1), null, 0);
                while (sqlreader.rM())
                    ReturnVal = (int)sqlreader.wG(0, 11);
			}
            catch (System.Exception ex)
            {
                sbLog.Uj("Error: " + ib.jW(ex));
                H.ws(sbLog.ToString(), 0);
            }
            finally
            {
				// Both cleanup steps swallow their own errors so the count still reaches the
				// caller.
				try
				{
                    h.Q();
				}
                catch (System.Exception ex)
				{
				}
                if (sqlreader != null)
				{
                    try
                    {
                        sqlreader.rP();
                    }
                    catch (System.Exception ex)
					{
					}
                }
			}
            long EndTime = dvZ.a();
            sbLog.Uj(" Success: ");
            sbLog.Uj("(").Uj(EndTime - StartTime).Uj(" ms)");
            H.ws(sbLog.ToString(), 1);
            return ReturnVal;
		}
        /// <summary>
        /// First asks ZQ.u for a recorded value for this target and source name. Only when that
        /// gives null does it run BuildMaxQuery on the target through h. Errors are logged at level
        /// 5 and leave null. A non-null result is moved by x(-h.O().r) before it is returned, the
        /// same r that O(string) adds to its tolerance.
        /// </summary>
        private LZ GetCachedLastModifiedTime(QG TargetTableInfo, string qrySourceTable, string datetime_columns)
        {
            if (dmr.u(datetime_columns, "*"))
                return null;

            Nv sqlreader = null;
            dmO sbLog = new dmO();
            long StartTime = dvZ.a();
            ZQ zp = new ZQ(h);
            LZ lastModifiedTime = zp.u(TargetTableInfo, qrySourceTable);
            zp.g();
            if (lastModifiedTime == null)
            {
                try
                {
                    h.K();
                    string sSql = BuildMaxQuery(TargetTableInfo, datetime_columns);
                    sbLog.Uj(Ad.y("Get last modified datetime from '{0}' cache table.", new object[]{TargetTableInfo.H()}));
                    sqlreader = h.X(new CT(Qy.J(sSql), 1), null, 0);
                    while (sqlreader.rM())
                        lastModifiedTime = (LZ)sqlreader.rY(0);

				}
                catch (System.Exception ex)
                {
                    // Separates the error from the text already in the log buffer.
                    if (sbLog.a() > 0)
						sbLog.Uj(" ");
					sbLog.Uj(Ad.y("Error: {0}", new object[]{ib.jW(ex)}));
                    H.ws(sbLog.ToString(), 5);
                }
                finally
                {
                    if (sqlreader != null)
					{
                        try
                        {
                            sqlreader.rP();
                        }
                        catch (System.Exception ex)
						{
						}
                    }
                    try
                    {
                        h.Q();
                    }
                    catch (System.Exception ex)
					{
					}
                }
			}
            // The success line is written at level 1 even after a logged error, so the log then
            // holds both.
            long EndTime = dvZ.a();
            sbLog.Uj(" ").Uj(Ad.y("Success: ({0} ms).", new object[] { EndTime - StartTime }));
            H.ws(sbLog.ToString(), 1);
            if (lastModifiedTime != null)
                lastModifiedTime.x(-h.O().r);

            return lastModifiedTime;
		}
        /// <summary>
        /// The datetime column goes in as the Min argument. ColumnName, which is the
        /// ReplicateStartDate setting, takes the first Hm slot where BuildMaxQuery puts "MAX". The
        /// method returns null on "*", when rv() isn't 1, when no row comes back, or on any error,
        /// which is swallowed.
        /// </summary>
        private LZ GetLastModifiedTime(string conn_id, QG sourceTable, string datetime_columns, string ColumnName)
        {
            if (dmr.u(datetime_columns, "*"))
                return null;

            string sSql = BuildMinQuery(sourceTable, ColumnName, datetime_columns);
            Nv sqlreader = null;
            try
            {
                sqlreader = OpenReader(conn_id, null, sSql, false);
                if (sqlreader.rv() == 1)
				{
                    while (sqlreader.rM())
                        return LZ.W("" + sqlreader.rY(0));
                }
            }
            catch (System.Exception ex)
            {
            }
            finally
			{
                if (sqlreader != null)
				{
                    try
                    {
                        sqlreader.rP();
                    }
                    catch (System.Exception ex)
					{
					}
                }
			}
            return null;
		}
        /// <summary>
        /// Returns 0 without querying when lastModifiedTime is null or GetRecordCount on the target
        /// is not positive. Otherwise it compares a copy of the time with a reference from LZ.J()
        /// moved by u(-28), and uses the reference when adj.H(reference) is negative. It then runs
        /// BuildDeleteQuery and returns rk().
        /// </summary>
        private int Delete(string conn_id, QG sourceTable, QG deleteTable, string datetime_columns, LZ lastModifiedTime)
        {
            if (lastModifiedTime == null)
            {
                return 0;
            }
            else if (GetRecordCount(deleteTable, datetime_columns) <= 0)
            {
                return 0;
            }
            else
            {
                LZ adjLastModifiedTime = new LZ(lastModifiedTime.XJ());
                LZ refLastModifiedTime = LZ.J();
                refLastModifiedTime.u(-28);
                if (adjLastModifiedTime.H(refLastModifiedTime) < 0)
                {
                    adjLastModifiedTime = refLastModifiedTime;
                }
                string sSql = BuildDeleteQuery(deleteTable, sourceTable, datetime_columns, adjLastModifiedTime);
                Nv sqlreader = null;
                int ret = 0;
                try
                {
                    sqlreader = OpenReader(conn_id, null, sSql, false);
                    ret = sqlreader.rk();
                }
                catch (System.Exception ex)
                {
                    // Rethrows unless ib.J on the ReplicateIgnoreDeletedErrors property (default
                    // false) is true or h.O().j is set. In those cases it logs a warning at level
                    // 1 and returns 0.
                    bool flg = ib.J(H.rr("ReplicateIgnoreDeletedErrors"), false) || h.O().j;
                    if (!flg)
                        throw ex;
                    else
                        H.ws(Ad.y("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", new object[] { }), 1);
                }
                finally
                {
                    if (sqlreader != null)
					{
                        try
                        {
                            sqlreader.rP();
                        }
                        catch (System.Exception ex)
						{
						}
                    }
                }
				return ret;
            }
		}
        /// <summary>
        /// Used by O(string) when h.R().Ra() is an OH. It runs BuildCopyQuery first, then splits
        /// the non-key, non-pseudo columns into groups. Each group gets every key column appended,
        /// so each generated statement carries at most maxSz columns, and one ExecuteReplicate runs
        /// per group. Only the last group's count is returned. O(string) passes its IgnoreCapacity
        /// flag in the ShouldReplicate slot.
        /// </summary>
        private int Replicate_Large_Table(string conn_id, QG source_table, QG target_table, string datetime_columns, LZ lastModifiedTime, LZ end_date, bool ShouldReplicate, bool IgnoreCapacity)
        {
            string SqlSource = BuildCopyQuery(target_table, source_table);
            OpenReader(conn_id, null, SqlSource, IgnoreCapacity);

            // Example: 300 non-key columns and 2 key columns give groups of 126 - 2 = 124. The
            // flush test fires at i = 124, 248 and 300, so three statements are built, each
            // holding its group plus the 2 keys.
            int maxSz = 126;
            int ReturnVal = 0;
            int skip_cnt = 0;

            dNk<string, ES> hash = new dNk<string, ES>();

            ES tbl_obj = fk.l(H, source_table.C(), source_table.b(), source_table.H());
            hash.d(source_table.H().ToLower(), tbl_obj);

            GC<GO> pkColmns = new GC<GO>();
            GC<GO> colmns = new GC<GO>();

            int i = 0;
            while (i < tbl_obj.V())
            {
                CA colmn = tbl_obj.a(i);
                // Pseudo means ISPSEUDOCOLUMN fails ib.TO and lower-cases to "true". Key columns
                // are tested first, so a key column is kept even if flagged pseudo.
                bool excluded = !ib.TO(colmn.i("ISPSEUDOCOLUMN")) && colmn.i("ISPSEUDOCOLUMN").ToLower().Equals("true");
                if (colmn.Ld())
                {
                    pkColmns.Add(new HH(colmn.E()));
                    skip_cnt++;
                }
                else if (!excluded)
                    colmns.Add(new HH(colmn.E()));
                i++;
            }
            // A table with no key column and more than maxSz columns is refused before any
            // statement is built.
            if ((pkColmns.d() == 0) && (tbl_obj.V() > maxSz))
                throw new System.Exception("This table cannot be replicated");

            diu<QE> replicateStatements = new diu<QE>();
            GC<GO> lstcolmns = new GC<GO>();
            bool IsCIvend = h.R().Ry();
            i = 1;
            while (i <= colmns.d())
            {
                lstcolmns.Add(colmns.i((i - 1)));
                if (((i % (maxSz - skip_cnt)) == 0) || (i == colmns.d()))
                {
                    // The key columns go into every group through d before the statement is built;
                    // Clear then starts the next group.
                    lstcolmns.d(pkColmns);
                    QE stmt = BuildCacheInsertStatement(hash, source_table, lstcolmns, h.R().RC(), h.O(), IsCIvend);
                    replicateStatements.Add(stmt);
                    lstcolmns.Clear();
                }
                i++;
            }
            // The enumerator is disposed in finally even when a group throws; each group
            // overwrites ReturnVal.
            dmv<QE> statements = replicateStatements.x();
            try
            {
                while (statements.MoveNext())
                {
                    ReturnVal = ExecuteReplicate(conn_id, target_table, datetime_columns, lastModifiedTime, end_date, ShouldReplicate, true, statements.Current);
                }
            }
            finally
            {
                if (statements != null)
                    ((IDisposable)statements).Dispose();
            }

            return ReturnVal;
		}
        private int ExecuteReplicate(string conn_id, QG source_table, string datetime_columns, LZ lastModifiedTime, LZ end_date, bool ShouldReplicate, bool IgnoreCapacity, QE stmt)
        {
            GH nv = new GH(null);
            Qb sel;
            CQ lsParameters = null;
            Hy pred1 = null;
            Hy pred2 = null;

            if (h.O().s)
                nv.f(true);
            
            nv.Ir(source_table);
            sel = (Qb)stmt.IP();

            if ((lastModifiedTime != null) || (end_date != null))
            {
                // Parameter values go through O() only when H.a reports convertdatetimetogmt as
                // true (default false).
                bool ConvertToGMT = H.a("convertdatetimetogmt", false);
                lsParameters = new CQ();
                if (lastModifiedTime != null)
                {
                    if (ShouldReplicate)
                        pred1 = new Hy(new HH(datetime_columns), Gd.H, new Sf("@p1"));
                    else
                        pred1 = new Hy(new HH(datetime_columns), Gd.J, new Sf("@p1"));
                    lsParameters.Add(new CH("@p1", 6, ConvertToGMT ? lastModifiedTime.O() : lastModifiedTime));
                }
                if ((lastModifiedTime != null) && (end_date != null))
                {
                    if (end_date != null)
                    {
                        string paramterName = "@p2";
                        if (lastModifiedTime == null)
                            paramterName = "@p1";

                        pred2 = new Hy(new HH(datetime_columns), Gd.Q, new Sf(paramterName));
                        lsParameters.Add(new CH(paramterName, 6, ConvertToGMT ? end_date.O() : end_date));
                    }
                }
            }
            if ((pred1 != null) && (pred2 != null))
            {
                sel.Ij(new Hi(pred1, Hp.And, pred2));
            }
            else
            {
                if (pred1 != null)
                    sel.Ij(pred1);
                else if (pred2 != null)
                    sel.Ij(pred2);
            }
            nv.S(sel);
            AJ qG = AJ.J();
            qG.p(nv);

            // The reader is closed in finally, even when rk() throws.
            Nv readerobj = OpenReader(conn_id, lsParameters, qG.a(), IgnoreCapacity);
            try
            {
                int ret = readerobj.rk();
                return ret;
            }
            finally
            {
               readerobj.rP();
            }
		}
        /// <summary>
        /// Builds a GH over stmt aimed at TargetTable with Q(true), renders it with AJ and runs it
        /// without reading results. p(true) is set when qryobj is not pure-select (i() false) and
        /// the implicit-conversion test holds; otherwise l(true) is set. C(true) is added when
        /// h.O().h is set or no datetime column was found (null or "*").
        /// </summary>
        private void TruncateTable(string conn_id, QA qryobj, QG TargetTable, QE stmt, string datetime_columns)
        {
            GH qryobj2 = new GH(null);

            bool IsPureSelectQry = qryobj != null && qryobj.i();
            // && binds tighter than ||, so h.O().avk alone makes this true even when qryobj is
            // null.
            bool IgnoreImplicitConversions = qryobj != null && qryobj.y() || h.O().avk;
            if (!IsPureSelectQry && IgnoreImplicitConversions)
                qryobj2.p(true);
            else
                qryobj2.l(true);

            qryobj2.Q(true);
            if (h.O().G)
                qryobj2.R(true);
            
            if (h.O().h || datetime_columns == null || datetime_columns.Equals("*"))
                qryobj2.C(true);
            qryobj2.Ir(TargetTable);
            qryobj2.S(stmt);
            AJ qG = AJ.J();
            qG.p(qryobj2);
			OpenReader(conn_id, null, qG.a(), false);
		}
        /// <summary>
        /// Returns an mH with the rows inserted over all windows, or 0 when skipped by tolerance or
        /// when the lock throws ZG. Any other error restores through Zb.d(), logs an E entry with
        /// -1 and is rethrown. The lock and the vH flag are released in finally on every path.
        /// </summary>
        public fQ O(string conn_id)
        {
            LZ start_time = LZ.J();
            LZ LastTime = null;
            // Tolerance is h.O().r plus H.p("CacheTolerance", 600). It counts only when clearCache
            // is set and kR().z() has neither G nor h; otherwise it is 0, and the skip test then
            // needs R to return a negative value.
            int cacheTolerance = h.O().r + H.p("CacheTolerance", 600);
            if (!clearCache || H.kR().z().G || H.kR().z().h)
                cacheTolerance = 0;

            string cache_provider = H.rr("cacheprovider");
            string cache_location = H.rr("cachelocation");
            if (!clearCache && (cache_provider == null || cache_provider.Equals("")) && cache_location != null && !cache_location.Equals(""))
                throw AL.i("Replicate", "The CacheProvider property is required for REPLICATE commands.", new Object[] { });

            // Window width fed to AddOffset. A value of 0 or less makes AddOffset return null, so
            // the loop runs a single unbounded pass.
            int stmt_chunk_size = h.O().C();
			// Used later as the ColumnName argument of GetLastModifiedTime. This is separate from
			// h.O().F, which is parsed directly into LastModifiedTime.
			string ReplicateStartDate = LJp.V.m(Cm.ReplicateStartDate, null);

            QA qryobj = axc.iL();

            QG source_table = GetSourceTable(qryobj);
            QG target_table = GetTargetTable(h, qryobj);
            string qrySourceTable = ((Gv)qryobj).O();
            string datetime_columns = GetDateTimeColumn(H, source_table.H());
            GC<GO> cols = qryobj.a();
            dNk<string, ES> hash = new dNk<string, ES>();

            ES tbl_obj = fk.l(H, source_table.C(), source_table.b(), source_table.H());
            hash.d(source_table.H().ToLower(), tbl_obj);
            // Throws LC when the target column list names no key. The insert statement built next
            // is reused for every window.
            GC<GO> target_cols_lst = GetTargetColumns(tbl_obj, qryobj.z(), cols);
            bool IsCIvend = h.R().Ry();
            QE CacheInsStmt = BuildCacheInsertStatement(hash, source_table, target_cols_lst, h.R().RC(), h.O(), IsCIvend);

            // The key is Zu.b's dotted name of the target and option 0 selects Zu, so commands on
            // the same target name wait for each other within this process.
            ZW sesClrLckKey = Zm.i(Zu.b(H, target_table.C(), target_table.b(), target_table.l()), 0);

            // Zb works on its own OT built from h.R(). d() runs before the work and again on
            // failure, R() runs after the target is cleared, and m() runs on success.
            Zb bckPrcs = new Zb(h.R(), target_table);
            try
            {
                //acquire cache lock
                int agTm = ib.S(H.rr("ReplicateWaitTime"), 1200000);
                // IU throws ZG when the lock isn't claimed within agTm ms, which Monitor.Wait
                // takes as milliseconds; the ZG catch turns that into 0 rows.
                sesClrLckKey.IU(agTm);

                //get last modified time
                LZ LastModifiedTime = GetCachedLastModifiedTime(target_table, qrySourceTable, datetime_columns);
                //skip replication if LastModified time is within cache tolerance time.
                if ((LastModifiedTime != null) && (LZ.J().R(LastModifiedTime, 3) < cacheTolerance))
                {
                    H.ws("LastModifiedTime, '" + LastModifiedTime.ToString() + "' is within Cache Tolerance. Skipping Replicate command.", 2);
                    return new mH(null, 0);
                }
                H.ws(Ad.y("Executed query: [{0}].", new object[] { axc.p() }), 2);

                LZ UTCStart = null;
                // This local is h.Q's result, distinct from the clearCache field.
                bool ClearCache = Clear_Cache_Tables(target_table);
                // True only when ClearCache is true and the source table's name appears, ignoring
                // case, in LJp.V.u(Cm.J).
                bool HasCompatibilityLevel = GetCompatibilityLevel(ClearCache, source_table);
                int recordsDeleted = 0;
                bool IgnoreCapacity = false;

                bckPrcs.d();
                // Clears the target through ZQ, runs Zb.R() and resets ClearCache to false. That
                // makes the block below discard the stored time and leaves only the start-date
                // fallbacks.
                if ((H.kR().z().G || H.kR().z().h) && ClearCache)
                {
                    ClearCacheTable(h, target_table);
                    bckPrcs.R();
                    ClearCache = false;
                }

                TruncateTable(conn_id, qryobj, target_table, CacheInsStmt, datetime_columns);
                
                // With a datetime column, the lower bound is chosen in order. First the stored
                // time, kept only while ClearCache is true; then h.O().F parsed by LZ.W; then
                // GetLastModifiedTime over the ReplicateStartDate setting. The last of these also
                // sets IgnoreCapacity for the first pass. The two fallbacks apply only without a
                // compatibility level.
                if (!dmr.u(datetime_columns, "*"))
                {
                    if (!ClearCache)
                        LastModifiedTime = null;

                    if (!HasCompatibilityLevel && (LastModifiedTime == null))
                    {
                        string ReplicateStartDateStr = h.O().F;
                        if (!ib.TO(ReplicateStartDateStr))
                        {
                            try
                            {
                                LastModifiedTime = LZ.W(ReplicateStartDateStr);
                            }
                            catch (System.Exception ex)
                            {
                                throw AL.i("ReplicationException", "Failed to parse ReplicateStartDate.", new Object[] { });
                            }
                        }
                    }
                    if ((!HasCompatibilityLevel) && (LastModifiedTime == null) && (!ib.TO(ReplicateStartDate)))
                    {
                        LastModifiedTime = GetLastModifiedTime(conn_id, source_table, datetime_columns, ReplicateStartDate);
                        IgnoreCapacity = true;
                    }
                    
                    // UTCStart is the first window's upper bound; null means one pass with no
                    // upper bound.
                    UTCStart = AddOffset(LastModifiedTime, stmt_chunk_size);

                    // Delete runs only when the soft-delete overload of GetCompatibilityLevel is
                    // true and ClearCache is still true, using the lower bound already chosen.
                    if (GetCompatibilityLevel(H, (Gv)qryobj, source_table) && ClearCache)
                    {
                        recordsDeleted = Delete(conn_id, source_table, target_table, datetime_columns, LastModifiedTime);
                    }
                }
                int recordsInserted = 0;
                int chunk_size = 0;
                if (!ib.TO(conn_id))
                {
                    // Paired with vH.J(conn_id, false) in finally.
                    vH.J(conn_id, true);
                }
                // Each pass copies rows between LastModifiedTime and UTCStart, adds them to
                // chunk_size and logs an S entry. The loop stops on a negative count or when
                // UTCStart is null. Otherwise LastModifiedTime takes UTCStart's value and
                // AddOffset moves it forward by stmt_chunk_size. The two branches below pass the
                // same time value, so the window always advances until AddOffset returns null.
                while (true)
                {
                    // LastTime keeps a copy of the current lower bound for the error path.
                    if (LastModifiedTime != null)
                        LastTime = new LZ(LastModifiedTime.XJ());
                    if (h.R().Ra() is OH)
                    {
                        recordsInserted = Replicate_Large_Table(conn_id, source_table, target_table, datetime_columns, LastModifiedTime, UTCStart, IgnoreCapacity, true);
                    }
                    else
                    {
                        recordsInserted = ExecuteReplicate(conn_id, target_table, datetime_columns, LastModifiedTime, UTCStart, IgnoreCapacity, true, CacheInsStmt);
                    }
                    // IgnoreCapacity is true for at most the first pass, and only after
                    // GetLastModifiedTime supplied the start.
                    if (IgnoreCapacity)
                        IgnoreCapacity = false;
                    if (recordsInserted <= -1)
                        break;
                    chunk_size += recordsInserted;
                    // The logged time is UTCStart, or start_time when there is no upper bound.
                    LogCacheReplication(h, "", target_table, UTCStart == null ? start_time : UTCStart, start_time, chunk_size);
                    if (UTCStart == null)
                        break;

                    LastModifiedTime = new LZ(UTCStart.XJ());
                    if (recordsInserted == 0)
                        UTCStart = AddOffset(UTCStart, stmt_chunk_size);
                    else
                        UTCStart = AddOffset(LastModifiedTime, stmt_chunk_size);
                }
                LZ tend = LZ.J();
                dmO sbLog = new dmO();
                sbLog.Uj(Ad.y("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).",
                    new object[4] { axc.p(), recordsDeleted, chunk_size, ib.B(tend.XJ(), start_time.XJ(), "millisecond") }));
                H.ws(sbLog.ToString(), 1);

                bckPrcs.m();
                
                return new mH(null, chunk_size);
            }
            catch (ZG)
            {
                // Lock busy: returns 0 rows without logging or calling Zb.
                return new mH(null, 0);
            }
            catch (System.Exception ex)
            {   if (H.kR().I.q != null && !H.kR().I.q.I  && !H.kR().I.q.aur) {
                    LZ EndDate = AddOffset(LastTime, stmt_chunk_size);
                    LastTime = EndDate != null? EndDate : LastTime;
                } else {
                    LastTime = null;
                }
                bckPrcs.d();
                LogCacheReplication(h, ib.jW(ex), target_table, LastTime, start_time, -1);
                if (H.kR().I.q != null)
                {
                    H.kR().I.q.R();
                    H.kR().I.q = null;
                }
                throw;
            }
            finally
            {
                sesClrLckKey.YU();
                if (conn_id != null)
                    vH.J(conn_id, false);
            }
		}
        /// <summary>
        /// Called only when kR().z() has G or h and ClearCache is true; Zb.R() follows it.
        /// </summary>
        private void ClearCacheTable(Zi utils, QG table)
        {
            ZQ zp = new ZQ(utils);
            zp.H(table);
            zp.g();
        }
        /// <summary>
        /// Writes one record through ZQ.k. When ib.TO(strErr) is true the action is "S" with
        /// "Records affected: n" (for example 250 rows give "Records affected: 250"); otherwise the
        /// action is "E" with the error text.
        /// </summary>
        private void LogCacheReplication(Zi utils, string strErr, QG qrFromTable, LZ LastModifiedTime, LZ StartTime, int taffectedRecords)
        {
            ZQ zp = new ZQ(utils);
            string action = "";
            string desc = "";
            if (ib.TO(strErr))
            {
                action = "S";
                desc = "Records affected: " + taffectedRecords;
            }
            else
            {
                action = "E";
                desc = strErr;
            }
            zp.k(qrFromTable, LastModifiedTime, StartTime, action, desc);
            zp.g();
		}

        /// <summary>
        /// Joins name and alias, shortening the name only when sqlmgr.Ry() is true, MaxColmns is
        /// positive and the joined length is at least MaxColmns. Example: MaxColmns 30, a
        /// 28-character name and "_BACKUP" (7) give 35 ≥ 30, so the name becomes dmr.Q(name, 0, 23)
        /// followed by the alias.
        /// </summary>
        public static string S(OT sqlmgr, int MaxColmns, string columnName, string Alias)
        {
            string colm = columnName + Alias;
            if (sqlmgr.Ry())
            {
                if (MaxColmns > 0)
                {
                    if (colm.Length >= MaxColmns)
                    {
                        colm = dmr.Q(columnName, 0, MaxColmns - Alias.Length) + Alias;
                    }
                }
            }
            return colm;
        }
        /// <summary>
        /// Returns a copy of startTime moved by a(offsetInSecs). It returns null when the offset is
        /// 0 or less, startTime is null, or newTime.H(LZ.J()) is not negative, and that null ends
        /// O(string)'s loop.
        /// </summary>
        private LZ AddOffset(LZ startTime, int offsetInSecs)
        {
            if ((offsetInSecs > 0)&&(startTime != null))
            {
                LZ newTime = new LZ(startTime.XJ());
                newTime.a(offsetInSecs);
                if (newTime.H(LZ.J()) < 0)
                    return newTime;
            }
            return null;
		}
        /// <summary>
        /// Returns the first listed name for which hash.Q is true, or "*" when none matches or the
        /// list is null; callers read "*" as no datetime column.
        /// </summary>
        private static string FindDateTimeColumn(ES hash, string[] datetime_columns)
        {
            string returnVal = "*";
            if (datetime_columns != null)
            {
                foreach (string datetime_column in datetime_columns)
                {
                    if (hash.Q(datetime_column))
                        returnVal = datetime_column;
                    if (!returnVal.Equals("*"))
                        break;
                }
            }
            return returnVal;
		}
        /// <summary>
        /// Candidates come from ReplicateTimeCheckColumns, parsed with ',', followed by the
        /// LJp.V.W(Cm.e) list, parsed with ';'. Both are merged through C and checked in that order
        /// against conn.C for the table.
        /// </summary>
        private static string GetDateTimeColumn(NZ conn, string qrySourceTable)
        {
            string invalid_columns = ib.p(conn.rr("ReplicateTimeCheckColumns"), "");
            string new_columns = ib.dm(";", LJp.V.W(Cm.e, new string[] { "" }));
            dmi<string> ConfigurableColumns = ParseColumns(invalid_columns, qrySourceTable, ',');
            dmi<string> datetimecolumns = ParseColumns(new_columns, qrySourceTable, ';');
            ConfigurableColumns.C(datetimecolumns);
            string datetime_columns = FindDateTimeColumn(conn.C(null, null, qrySourceTable), (string[])ConfigurableColumns.ToArray(typeof(string)));
            return datetime_columns;
		}
        /// <summary>
        /// Each Er entry with c null is a bare name kept for every table. An entry with c set is
        /// kept only when ib.dk matches its U to tblName, and a comma list in c is split. Example:
        /// U "Orders", c "Updated,Created" adds both names only for a tblName matching "Orders".
        /// </summary>
        private static dmi<string> ParseColumns(string cols, string tblName, char sep)
        {
            dmi<string> ret = new dmi<string>();
            Er parser = new Er(cols);
            parser.u(true);
            parser.C(sep);
            EC entry = parser.i();
            while (entry != null)
            {
                if (entry.c == null)
                {
                    ret.Add(entry.U);
                }
                else
                {
                    if (ib.dk(tblName, entry.U))
                    {
                        if (entry.c.Contains(","))
                        {
                            string[] arrCols = ib.n(entry.c, true, ",");
                            if (arrCols != null)
                            {
                                for (int j = 0; j < arrCols.Length; j++)
                                {
                                    ret.Add(arrCols[j]);
                                }
                            }
                        }
                        else
                            ret.Add(entry.c);
                    }
                }
                entry = parser.i();
            }
            return ret;
        }
        /// <summary>
        /// O(string) passes the source table here. Returns false when the flag is false or
        /// LJp.V.u(Cm.J) gives null.
        /// </summary>
        private bool GetCompatibilityLevel(bool AllowCompatibilityLevel, QG targettable)
        {
            if (!AllowCompatibilityLevel)
                return false;

            string targettable_name = targettable.H().ToLower();
            bool TargetTableNameHasCompatibilityLevel = false;
            string[] cl_tables = (LJp.V.u(Cm.J));
            if (cl_tables != null)
            {
                foreach (string cl_table in cl_tables)
                {
                    if (cl_table.ToLower().Equals(targettable_name))
                        TargetTableNameHasCompatibilityLevel = true;
                }
            }
            return TargetTableNameHasCompatibilityLevel;
        }
        /// <summary>
        /// Can be true only when LJp.V.C(Cm.EnableSoftDelete, false) is true and neither GH.f() nor
        /// h.O().avo is. In that case it returns ib.J of the table's SupportGetDeleted value
        /// (default false), or true when fk.a gives no info or that value fails ib.TO. It returns
        /// false in every other case.
        /// </summary>
        private bool GetCompatibilityLevel(NZ conn, Gv conn_information, QG targettable)
        {
            bool Allow_compatibilityLevel = ((GH)conn_information).f() || h.O().avo;
            bool dbEnableSoftdelete = LJp.V.C(Cm.EnableSoftDelete, false);
            if (dbEnableSoftdelete && !Allow_compatibilityLevel)
            {
                Cp view_information = fk.a(conn, targettable.C(), targettable.b(), targettable.H(), false, false);
                if (view_information != null && !ib.TO(view_information.W("SupportGetDeleted")))
                    return ib.J(view_information.W("SupportGetDeleted"), false);
                else
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Linear scan comparing mapping_name with each column's V() through ib.dk.
        /// </summary>
        private static bool ContainsColumn(GC<GO> columns, string mapping_name)
        {
            for (int i = 0; i < columns.d(); i++)
            {
                if (ib.dk(mapping_name, columns.i(i).V()))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Prefers query.z().It() over query.It().
        /// </summary>
        private static QG GetSourceTable(QA query)
        {
            QG source_table_info;
            if (query.z() != null)
                source_table_info = query.z().It();
            else
                source_table_info = query.It();

            return source_table_info;
        }
        /// <summary>
        /// The name is the query's O() name shortened by S with an empty alias. With z(), catalog
        /// and schema come from query.It(); otherwise the schema is utils.R().RC() and the name is
        /// passed twice.
        /// </summary>
        private static QG GetTargetTable(Zi utils, QA query)
        {
            string targetTable = S(utils.R(), utils.O().T, ((Gv)query).O(), "");
            QG target_table_info;
            if (query.z() != null)
                target_table_info = new QG(query.It().C(), query.It().b(), targetTable);
            else
                target_table_info = new QG(null, utils.R().RC(), targetTable, targetTable, null, null, null, null);
            return target_table_info;
        }
        /// <summary>
        /// One-column Qb select over source using Hm("MAX", "Max") on datetime_column, rendered to
        /// text by AJ; GetCachedLastModifiedTime reads column 0.
        /// </summary>
        private static string BuildMaxQuery(QG source, string datetime_column)
        {
            AJ qG = AJ.J();
            qG.p(new Qb(null));
            GC<GO> lsColmns = new GC<GO>();
			GC<Gp> @params = new GC<Gp>();
			@params.Add(new HH(datetime_column));
			lsColmns.Add(new Hm("MAX", "Max", @params, null));
            qG.S(lsColmns);
            qG.y(source);
            string sSql = qG.a();
            return sSql;
		}
        private static string BuildMinQuery(QG source, string datetime_column, string value)
        {
            AJ qG = AJ.J();
            qG.p(new Qb(null));
            GC<GO> lsColmns = new GC<GO>();
            GC<Gp> @params = new GC<Gp>();
            @params.Add(new HH(value));
            lsColmns.Add(new Hm(datetime_column, "Min", @params, null));
            qG.S(lsColmns);
            qG.y(source);
            String sSql = qG.a();
            return sSql;
		}
        /// <summary>
        /// Same shape as BuildMaxQuery with Hm("COUNT", "Count"); value is the datetime column
        /// name.
        /// </summary>
        private static string BuildCountQuery(QG source, string value)
        {
            AJ qG = AJ.J();
            qG.p(new Qb(null));
            GC<GO> lsColmns = new GC<GO>();
            GC<Gp> @params = new GC<Gp>();
            @params.Add(new HH(value));
            lsColmns.Add(new Hm("COUNT", "Count", @params, null));
            qG.S(lsColmns);
            qG.y(source);
            string sSql = qG.a();
            return sSql;
		}
        /// <summary>
        /// The time goes into the filter as an SE.BF literal built from
        /// lastModifiedTime.ToString(), not as a parameter. The filtered select over sourcetable is
        /// wrapped in a GH on deletetable.
        /// </summary>
        private static string BuildDeleteQuery(QG deletetable, QG sourcetable, string datetime_columns, LZ lastModifiedTime)
        {
            HQ src = new HQ(null);
            src.Ir(sourcetable);
            Hy pred = new Hy(new HH(datetime_columns), Gd.H, new Sf(new Sy(SE.BF, lastModifiedTime.ToString())));
            src.Ij(pred);

            AJ qG = AJ.J();
            GH nv = new GH(null);
            nv.Ir(deletetable);
            nv.S(src);
            qG.p(nv);
            string sSql = qG.a();
            return sSql;
		}
        /// <summary>
        /// GH on insertTable with Q(true) over a Qb whose only select item is SA, read from
        /// selectTable.
        /// </summary>
        private static string BuildCopyQuery(QG insertTable, QG selectTable)
        {
            Qb GT = new Qb(null);
            GC<GO> selList = new GC<GO>();
            selList.Add(new SA());
            GT.Ir(selectTable);
            GT.AZ(selList);

            GH nv = new GH(null);
            nv.Ir(insertTable);
            nv.Q(true);
            nv.S(GT);
            AJ qG = AJ.J();
            qG.p(nv);
            string sSql = qG.a();
            return sSql;
		}
        /// <summary>
        /// Renders a select of target_cols_lst from SOURCE_TABLE and reparses it with Qy.J. fZ then
        /// processes it with the table cache, schema and owner, and the method returns qryObj.d().
        /// </summary>
        private static QE BuildCacheInsertStatement(dNk<string, ES> TABLE_CACHE, QG SOURCE_TABLE, GC<GO> target_cols_lst, string tbl_Schma, Oy owner, bool IsCIvend)
        {
            AJ QGObj2 = AJ.J();
            QGObj2.p(new Qb(null));
            QGObj2.S(target_cols_lst);
            QGObj2.y(SOURCE_TABLE);
            Qy qryObj = Qy.J(QGObj2.a());

            fZ cmdGnraterObj = new fZ(TABLE_CACHE, qryObj.E(), true, tbl_Schma, owner, IsCIvend);
            cmdGnraterObj.W(qryObj);

            QE cmd = qryObj.d();
            return cmd;
		}
        /// <summary>
        /// With no target list, or an SA anywhere in it, every table column not already in
        /// selStmtCols is added, with its name as both values. Otherwise the listed columns not in
        /// selStmtCols are added. Throws LC unless the all-columns case holds or a listed column's
        /// definition has Ld() true.
        /// </summary>
        private static GC<GO> GetTargetColumns(ES tgt_tbl_obj, Gv targetcolumns, GC<GO> selStmtCols)
        {
            GC<GO> lsTargetColumns = new GC<GO>();
            bool AateditableColumnList = targetcolumns == null;
            bool ColumnListContainsPrimaryKey = AateditableColumnList;
            if (targetcolumns != null)
            {
                GC<GO> colList = targetcolumns.Iv();
                int i = 0;
                while (i < colList.d())
                {
                    GO colmn = colList.i(i);
                    if (colmn is SA)
                    {
                        AateditableColumnList = true;
                        ColumnListContainsPrimaryKey = true;
                        break;
                    }
                    if (!ContainsColumn(selStmtCols, colmn.V()))
                        lsTargetColumns.Add(new HH(colmn.V(), colmn.R()));
                    if (!ColumnListContainsPrimaryKey)
                    {
                        CA colDef = tgt_tbl_obj.R(colmn.V());
                        if (colDef != null && colDef.Ld())
                            ColumnListContainsPrimaryKey = true;
                    }
                    i++;
                }
            }

            if (!ColumnListContainsPrimaryKey)
            {
                throw new LC("ReplicationException", "You must SELECT the primary key to replicate this table.");
            }

            if (AateditableColumnList)
            {
                int i = 0;
                while (i < tgt_tbl_obj.V())
                {
                    CA colDef = tgt_tbl_obj.a(i);
                    if (!ContainsColumn(selStmtCols, colDef.E()))
                        lsTargetColumns.Add(new HH(colDef.E(), colDef.E()));
                    i++;
                }
            }
            GC<GO> lstcolmns = lsTargetColumns;
            return lstcolmns;
		}
    }
}
