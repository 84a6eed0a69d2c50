/*
 * Parses a SHOW statement into a numeric kind held in showType, together with the names and the
 * filter condition that kind accepts. The constructor requires "SHOW" and skips any listed
 * modifier words. It then matches one or two keywords to pick a showType from 0 to 36. For some
 * kinds it calls helpers that read a table through FROM or IN, a database through FROM, a GRANTS
 * FOR user, or a LIKE or WHERE condition. All of these work on the same QS token source, so their
 * call order must match the order of clauses in the statement. If no form matches, showType stays
 * -1 and a syntax error is thrown.
 */
using System;

namespace syleto
{
    internal sealed class LGb : Gv
    {
        private string scopeModifier;
        private string databaseName;
        private string functionName;
        private string procedureName;
        private string viewName;
        private string engineName;
        private string grantsUser;
        private HL condition;
        /// <summary>
        /// -1 means no SHOW form was recognised. The constructor throws if it is still -1 when
        /// parsing ends.
        /// </summary>
        private int showType = -1;
        /// <summary>
        /// Filled once by the static constructor in the order FULL, GLOBAL, SESSION, STORAGE, BDB.
        /// The constructor's loop depends on this order.
        /// </summary>
        private static string[] Modifiers;

        static LGb()
        {
            string[] strArray = new string[5];
            int index = 0;
            strArray[index] = "FULL";
            int num = index + 1;
            strArray[num] = "GLOBAL";
            int num2 = num + 1;
            strArray[num2] = "SESSION";
            int num3 = num2 + 1;
            strArray[num3] = "STORAGE";
            int num4 = num3 + 1;
            strArray[num4] = "BDB";
            Modifiers = strArray;
        }

        public LGb(QS c, Xu e)
            : base(e)
        {
            c.E("SHOW");
            string str = c.y().Y;
            int index = 0;
            // Each modifier is checked once, in array order, and a match moves on to the next
            // token. "SHOW GLOBAL VARIABLES" records GLOBAL and continues with VARIABLES. "SHOW
            // SESSION FULL ..." would match SESSION but not FULL, because FULL's turn has already
            // passed. If several modifiers match, the last one is kept in scopeModifier.
            while (index < Modifiers.Length)
            {
                if (dmr.u(str, Modifiers[index]))
                {
                    str = c.y().Y;
                    scopeModifier = Modifiers[index];
                }
                index = index + 1;
            }
            // For two-word forms such as BINARY LOGS, a second word that does not match leaves
            // showType at -1. For example, "SHOW BINARY FOO" therefore ends in the syntax error
            // below.
            if (dmr.u(str, "BINARY"))
            {
                str = c.y().Y;
                if (dmr.u(str, "LOGS"))
                {
                    showType = 0;
                }
            }
            else if (dmr.u(str, "BINLOG"))
            {
                str = c.y().Y;
                if (dmr.u(str, "EVENTS"))
                {
                    showType = 1;
                }
            }
            else if (dmr.u(str, "CHARACTER"))
            {
                str = c.y().Y;
                if (dmr.u(str, "SET"))
                {
                    showType = 2;
                    ParseCondition(c, false);
                }
            }
            else if (dmr.u(str, "COLLATION"))
            {
                showType = 3;
                ParseCondition(c, false);
            }
            else if (dmr.u(str, "COLUMNS") || dmr.u(str, "FIELDS"))
            {
                // The table is required here (ParseTable with true). A following FROM can then
                // override the database, and a LIKE or WHERE filter may follow.
                showType = 4;
                ParseTable(c, true);
                ParseCondition(c, false);
            }
            else if (dmr.u(str, "CREATE"))
            {
                str = c.y().Y;
                if (dmr.u(str, "DATABASE") || dmr.u(str, "SCHEMA"))
                {
                    showType = 5;
                    databaseName = c.y().Y;
                }
                else if (dmr.u(str, "FUNCTION"))
                {
                    showType = 6;
                    functionName = c.y().Y;
                }
                else if (dmr.u(str, "PROCEDURE"))
                {
                    showType = 7;
                    procedureName = c.y().Y;
                }
                else if (dmr.u(str, "TABLE"))
                {
                    showType = 8;
                    // The table token goes to ParseTableName, which may split a database out of
                    // it.
                    ParseTableName(c.y().Y);
                }
                else
                    if (dmr.u(str, "VIEW"))
                {
                    showType = 9;
                    viewName = c.y().Y;
                }
            }
            else if (dmr.u(str, "DATABASES") || dmr.u(str, "SCHEMAS"))
            {
                showType = 10;
                ParseCondition(c, false);
            }
            else if (dmr.u(str, "ENGINE"))
            {
                // SQ.E is given this object and the token source before the engine name is taken.
                // showType is only set when that name is not null.
                SQ.E(this, c);
                engineName = c.y().Y;
                if (this.engineName != null)
                {
                    showType = 11;
                }
            }
            else if (dmr.u(str, "ENGINES"))
            {
                showType = 12;
            }
            else if (dmr.u(str, "ERRORS"))
            {
                showType = 13;
            }
            else if (dmr.u(str, "FUNCTION"))
            {
                str = c.y().Y;
                if (dmr.u(str, "CODE"))
                {
                    showType = 14;
                    functionName = c.y().Y;
                }
                else
                    if (dmr.u(str, "STATUS"))
                {
                    showType = 15;
                    ParseCondition(c, false);
                }
            }
            else if (dmr.u(str, "GRANTS"))
            {
                showType = 16;
                // Stores the backtick-quoted user, or null when no FOR clause follows.
                grantsUser = ParseNameAfterKeyword(c, "FOR");
            }
            else if (dmr.u(str, "INDEX") || dmr.u(str, "KEYS") || dmr.u(str, "INDEXES"))
            {
                // The order here is required: table first, then the optional database, then the
                // filter.
                showType = 17;
                ParseTable(c, true);
                ParseDatabase(c, false);
                ParseCondition(c, false);
            }
            else if (dmr.u(str, "INNODB"))
            {
                str = c.y().Y;
                if (dmr.u(str, "STATUS"))
                {
                    showType = 18;
                }
            }
            else if (dmr.u(str, "LOGS"))
            {
                showType = 19;
            }
            else if (dmr.u(str, "MASTER"))
            {
                str = c.y().Y;
                if (dmr.u(str, "STATUS"))
                {
                    showType = 20;
                }
            }
            else if (dmr.u(str, "MUTEX"))
            {
                str = c.y().Y;
                if (dmr.u(str, "STATUS"))
                {
                    showType = 21;
                }
            }
            else if (dmr.u(str, "OPEN"))
            {
                str = c.y().Y;
                if (dmr.u(str, "TABLES"))
                {
                    showType = 22;
                    ParseDatabase(c, false);
                    ParseCondition(c, false);
                }
            }
            else if (dmr.u(str, "PRIVILEGES"))
            {
                showType = 23;
            }
            else if (dmr.u(str, "PROCEDURE"))
            {
                str = c.y().Y;
                if (dmr.u(str, "CODE"))
                {
                    showType = 24;
                    procedureName = c.y().Y;
                }
                else
                    if (dmr.u(str, "STATUS"))
                {
                    showType = 25;
                    ParseCondition(c, false);
                }
            }
            else if (dmr.u(str, "PROCESSLIST"))
            {
                showType = 26;
            }
            else if (dmr.u(str, "PROFILE"))
            {
                showType = 27;
            }
            else if (dmr.u(str, "PROFILES"))
            {
                showType = 28;
            }
            else if (dmr.u(str, "SLAVE"))
            {
                str = c.y().Y;
                if (dmr.u(str, "HOSTS"))
                {
                    showType = 29;
                }
                else
                    if (dmr.u(str, "STATUS"))
                {
                    showType = 30;
                }
            }
            else if (dmr.u(str, "STATUS"))
            {
                showType = 31;
                ParseCondition(c, false);
            }
            else if (dmr.u(str, "TABLE"))
            {
                str = c.y().Y;
                if (dmr.u(str, "STATUS"))
                {
                    showType = 32;
                    ParseDatabase(c, false);
                    ParseCondition(c, false);
                }
            }
            else if (dmr.u(str, "TABLES"))
            {
                showType = 33;
                ParseDatabase(c, false);
                ParseCondition(c, false);
            }
            else if (dmr.u(str, "TRIGGERS"))
            {
                showType = 34;
                // Unlike COLUMNS and INDEX, the table is optional for TRIGGERS.
                ParseTable(c, false);
                ParseCondition(c, false);
            }
            else if (dmr.u(str, "VARIABLES"))
            {
                showType = 35;
                ParseCondition(c, false);
            }
            else
                if (dmr.u(str, "WARNINGS"))
            {
                showType = 36;
                ParseCondition(c, false);
            }
            if (showType == -1)
            {
                throw ResourceMessages.CreateError("sqlSyntaxException", "Syntax error.");
            }
        }

        private LGb()
            : base(null)
        {
        }

        public int d()
        {
            int c = showType;
            return c;
        }

        public string Q()
        {
            string c = scopeModifier;
            return c;
        }

        public string J()
        {
            string c = databaseName;
            return c;
        }

        /// <summary>
        /// Holds null unless a LIKE or WHERE clause was parsed.
        /// </summary>
        public override HL Ik()
        {
            HL c = condition;
            return c;
        }

        public override object IP()
        {
            LGb c = new LGb();
            c.IL(this);
            LGb objA = c;
            return objA;
        }

        protected override void IL(Gv c)
        {
            base.IL(c);
            LGb h = (LGb)c;
            showType = h.showType;
            scopeModifier = h.scopeModifier;
            databaseName = h.databaseName;
            functionName = h.functionName;
            procedureName = h.procedureName;
            viewName = h.viewName;
            engineName = h.engineName;
            grantsUser = h.grantsUser;
            // The condition is cloned through its own IP, so the copy does not share the condition
            // object. The string fields can be shared because strings are immutable.
            condition = h.condition == null ? null : (HL)h.condition.IP();
        }

        /// <summary>
        /// If SQ.K returns three parts from the name, the second becomes databaseName and the third
        /// becomes ara. Any other count stores the whole text in ara. ParseTable passes null here
        /// when neither FROM nor IN was found.
        /// </summary>
        private void ParseTableName(string c)
        {
            string[] s3 = SQ.K(new QS(c));
            if (s3.Length == 3)
            {
                databaseName = s3[1];
                ara = s3[2];
            }
            else
            {
                ara = c;
            }
        }

        /// <summary>
        /// The keyword is read with V() and then taken by a separate y() call, so V() acts as a
        /// look-ahead here. With e false, a missing clause simply leaves condition null. Every call
        /// in this class passes false.
        /// </summary>
        private void ParseCondition(QS c, bool e)
        {
            if (!c.i())
            {
                string str;
                QQ qq = c.V();
                if ((qq == null) || (qq.Y == null))
                {
                    str = "";
                }
                else
                {
                    str = qq.Y;
                }
                // For LIKE, the pattern token becomes an NSTRING constant compared with Gd.EQU
                // against an HH built with an empty name.
                if (dmr.u(str, "LIKE"))
                {
                    string varA;
                    c.y();
                    varA = (string)c.y().Y;
                    Sf k = new Sf(SE.NSTRING, varA);
                    condition = new Hy(new HH(""), Gd.EQU, k);
                    return;
                }
                if (dmr.u(str, "WHERE"))
                {
                    // For WHERE, the rest of the condition is parsed by SQ.b, which receives this
                    // statement.
                    condition = SQ.b(c, this);
                    return;
                }
            }
            if (e)
            {
                throw ResourceMessages.CreateError("parseConditionException", "LIKE or WHERE clause is missing.");
            }
        }

        /// <summary>
        /// Returns null without taking any token when the next token is not e. Otherwise it quotes
        /// the name, so "FOR a . b" gives "`a`.`b`" and "FOR a" gives "`a`".
        /// </summary>
        private string ParseNameAfterKeyword(QS c, string e)
        {
            if (c.i())
            {
                return null;
            }
            dmO s1;
            string str;
            QQ qq = c.V();
            if ((qq == null) || (qq.Y == null))
            {
                str = "";
            }
            else
            {
                str = qq.Y;
            }
            if (dmr.u(str, e))
            {
                c.y();
                s1 = new dmO();
                QQ qq1 = c.y();
                s1.Uj("`").Uj(qq1.Y).Uj("`");
                qq1 = c.V();
                // The dot is appended, then taken with y(), and the name after it is wrapped in
                // backticks as well.
                if (qq1.Equals("."))
                {
                    s1.Uj(qq1.Y);
                    c.y();
                    s1.Uj("`").Uj(c.y().Y).Uj("`");
                }
                return s1.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Tries the keywords in the given order and returns the first name found. It returns null
        /// if none of them follows.
        /// </summary>
        private string FindNameAfterAnyKeyword(QS c, string[] e)
        {
            int index = 0;
            while (index < e.Length)
            {
                string str = ParseNameAfterKeyword(c, e[index]);
                if (str != null)
                {
                    return str;
                }
                index = index + 1;
            }
            return null;
        }

        /// <summary>
        /// The quoted name found after FROM or IN is split by ParseTableName. If the table is
        /// required (e true) and neither keyword is present, the error is thrown only after
        /// ParseTableName has run with null.
        /// </summary>
        private void ParseTable(QS c, bool e)
        {
            string str2 = FindNameAfterAnyKeyword(c, new string[] { "FROM", "IN" });
            ParseTableName(str2);
            if (e && (str2 == null))
            {
                throw ResourceMessages.CreateError("parseTable", "FROM clause is missing.");
            }
            // A second FROM, as in "COLUMNS FROM t FROM db", replaces any database that
            // ParseTableName took from the table name.
            QQ qq = c.V();
            if (qq.Equals("FROM"))
            {
                c.y();
                databaseName = c.y().Y;
            }
        }

        /// <summary>
        /// After FROM, two tokens are taken with y() and the database name is read with g(). With e
        /// true, a missing FROM, or a name for which ib.TO holds, raises the "FROM clause is
        /// missing." error. Every call here passes false.
        /// </summary>
        private void ParseDatabase(QS c, bool e)
        {
            QQ token;
            QQ qq = c.V();
            if (qq.Equals("FROM"))
            {
                c.y();
                c.y();
                token = c.g();
                databaseName = token.Y;
                if (e && ib.TO(databaseName))
                {
                    throw ResourceMessages.CreateError("parseDatabase", "FROM clause is missing.");
                }
            }
            else
            {
                if (e)
                {
                    throw ResourceMessages.CreateError("parseDatabase", "FROM clause is missing.");
                }
            }
        }

        /// <summary>
        /// The override is empty, so calling Ae on this type does nothing.
        /// </summary>
        public override void Ae(fT c)
        {
        }
    }
}
