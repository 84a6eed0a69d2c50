using System;
using syleto;
using Xunit;

namespace Tests.DataSources
{
    // The statement kinds and table references the MySQL session dispatches on (MySqlSession.ExecuteQuery).
    public class StatementTests
    {
        private static Gv Parse(string sql)
        {
            Qy[] queries = Qy.V(sql, SqlStatementFactory.GetInstance());
            Assert.Single(queries);
            return queries[0].E();
        }

        [Theory]
        [InlineData("SELECT id, name FROM db1.items WHERE id = 1", typeof(Qb), "db1", "items")]
        [InlineData("insert into `items` (id) values (?)", typeof(HC), null, "items")]
        [InlineData("UPDATE db1.items SET name = 'a;b' WHERE id = 2", typeof(QJ), "db1", "items")]
        [InlineData("DELETE FROM items WHERE id = 3", typeof(Hb), null, "items")]
        [InlineData("CALL db1.refresh(1, 'x')", typeof(GQ), "db1", "refresh")]
        [InlineData("DESCRIBE items", typeof(DescribeStatement), null, "items")]
        [InlineData("SHOW FULL TABLES FROM db1 LIKE 'it%'", typeof(LGb), null, null)]
        [InlineData("SELECT @@version_comment LIMIT 1", typeof(LGW), null, null)]
        [InlineData("SET NAMES utf8mb4", typeof(SetStatement), null, null)]
        [InlineData("use db1", typeof(UseStatement), null, null)]
        [InlineData("COMMIT", typeof(TransactionStatement), null, null)]
        [InlineData("GRANT ALL ON *.* TO someone", typeof(LGE), null, null)]
        public void StatementKindAndTable(string sql, Type kind, string database, string table)
        {
            Gv statement = Parse(sql);
            Assert.IsType(kind, statement);
            Assert.Equal(database, statement.It() == null ? null : statement.It().b());
            if (table != null)
            {
                Assert.Equal(table, statement.O());
            }
        }

        [Fact]
        public void ShowTablesKeepsItsDatabaseAndFilter()
        {
            LGb show = (LGb)Parse("SHOW FULL TABLES FROM db1 LIKE 'it%'");
            Assert.Equal(33, show.d());
            Assert.Equal("db1", show.J());
            Assert.Equal("FULL", show.Q());
            dmL names = new dmL();
            LGv.W(new[] { "items", "other", "ITEMS2" }, show.Ik(), names);
            Assert.Equal(new object[] { "items", "ITEMS2" }, names.ToArray());
        }

        [Fact]
        public void TextIsSplitAtSemicolonsOutsideStringsAndKeptAsWritten()
        {
            Qy[] queries = Qy.V("SELECT 'a;b' AS x;  update t set v = 1 ;", SqlStatementFactory.GetInstance());
            Assert.Equal(new[] { "SELECT 'a;b' AS x", "update t set v = 1" }, Array.ConvertAll(queries, q => q.p()));
            Assert.Equal("x", queries[0].E().Iv().i(0).V());
        }

        [Fact]
        public void SpecialFunctionsAndProceduresAreRecognised()
        {
            Assert.Equal("DATABASE", SqlFunctionDetector.FindSpecialFunction(Parse("select DATABASE()")));
            Assert.Null(SqlFunctionDetector.FindSpecialFunction(Parse("select name from t")));
            Qy procedure = Qy.J("db1.refresh");
            Assert.Equal(Sb.G, procedure.J());
            Assert.Null(procedure.E());
            GQ call = (GQ)Parse("CALL refresh(1, 'x', ?)");
            Assert.Equal(new object[] { "1", "x", null }, call.J().ConvertAll(a => a.Q()).ToArray());
            Assert.ThrowsAny<Exception>(() => Parse("CREATE TABLE t (id int)"));
        }

        [Fact]
        public void MarkersAreFilledAsLiteralsForWrites()
        {
            Qy query = Qy.J("UPDATE t SET name = ? WHERE id = ? AND note = '?'");
            CQ parameters = new CQ();
            parameters.Add(new CH("1", "it's"));
            parameters.Add(new CH("2", 7));
            fk.d(query, parameters, new string[0]);
            AJ writer = AJ.J();
            Gb settings = writer.i();
            settings.W(true);
            writer.eU(settings);
            Assert.Equal("UPDATE t SET name = 'it''s' WHERE id = 7 AND note = '?'", writer.eM(query.E()));
            Assert.Equal("UPDATE t SET name = 'it''s' WHERE id = 7 AND note = '?'", fk.S(query.p(), parameters));
        }
    }
}
