/*
 * Keeps a "_BACKUP" copy of one table on a separate OT so ZX can restore it. R() runs SQLMgr.b
 * from the table to the backup, d() runs it the other way when OO.i reports the backup, and m()
 * calls OO.N on the backup. Each call opens the OT when g() is true, closes it when g() is false,
 * and does nothing when Ra() is an OH.
 */
using System;
using syleto;
using ruq170q;

namespace syleto
{
    internal class Zb
    {
        private OT SQLMgr;
        private QG TableInfo;
        private QG BackupTableInfo;
        /// <summary>
        /// Schema falls back to TableInfo.b() when RC() is null, while the new OT still receives
        /// the original RC(). The backup name is shortened by ZX.S.
        /// </summary>
        internal Zb(OT SQLMgr, QG TableInfo)
        {
            string schema = SQLMgr.RC();
            if (schema == null)
                schema = TableInfo.b();
            this.SQLMgr = new OT(SQLMgr.R(), SQLMgr.a(), OE.RJ, SQLMgr.Re(), SQLMgr.RC());

            string table = TableInfo.H();
            string new_table = ZX.S(this.SQLMgr, this.SQLMgr.Re().T, table, "_BACKUP");
            this.TableInfo = new QG(TableInfo.C(), schema, table);
            BackupTableInfo = new QG(null, null, new_table, new_table);
        }

        public void R()
        {
            if (!(this.SQLMgr.Ra() is OH))
            {
                OpenConnection();
                // m() closes the connection, so it is reopened before the copy statement runs.
                if (OO.i(this.SQLMgr, BackupTableInfo))
                {
                    m();
                    OpenConnection();
                }
                this.SQLMgr.R(OperationType(false), false);
                this.SQLMgr.p();
                CloseConnection();
            }
        }
        public void d()
        {
            if (!(this.SQLMgr.Ra() is OH))
            {
                OpenConnection();
                if (OO.i(this.SQLMgr, BackupTableInfo))
                {
                    // OO.N on the table runs only when both OO.i checks pass, just before the
                    // backup-to-table statement.
                    if (OO.i(this.SQLMgr, this.TableInfo))
                    {
                        OO.N(this.SQLMgr, this.TableInfo);
                    }
                    this.SQLMgr.R(OperationType(true), false);
                    this.SQLMgr.p();
                }
                CloseConnection();
            }
        }
        public void m()
        {
            if (!(this.SQLMgr.Ra() is OH))
            {
                OpenConnection();
                if (OO.i(this.SQLMgr, BackupTableInfo))
                {
                    OO.N(this.SQLMgr, BackupTableInfo);
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// sync false passes (table, backup) to b and true passes (backup, table); errors propagate
        /// unchanged.
        /// </summary>
        private string OperationType(bool sync)
        {
            string SqlReplHlpr;
            try
            {
                if (!sync)
                    SqlReplHlpr = this.SQLMgr.b(this.TableInfo, BackupTableInfo);
                else
                    SqlReplHlpr = this.SQLMgr.b(BackupTableInfo, this.TableInfo);
            }
            catch (System.Exception)
            {
                throw;
            }
            return SqlReplHlpr;
        }

        private void OpenConnection()
        {
            if (this.SQLMgr.g())
            {
                this.SQLMgr.u();
            }
        }
        private void CloseConnection()
        {
            if (!this.SQLMgr.g())
            {
                this.SQLMgr.f();
            }
        }
    }
}
