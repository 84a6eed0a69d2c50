using System;
using System.IO;
using syleto;
using Xunit;

namespace Tests.DataSources
{
    // The data-source layer as an engine hands it out: Lvi with LoggerFactory registered for the
    // driver settings, over a Mono.Data.Sqlite file.
    public class DataSourceTests : IDisposable
    {
        private const string Driver = "DriverType=ADO.NET;DriverName=Mono.Data.Sqlite";
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-" + Guid.NewGuid().ToString("N") + ".sqlite");
        private readonly Lvi drivers = new Lvi();
        private readonly LvL source;

        public DataSourceTests()
        {
            drivers.a(Driver, new LoggerFactory());
            source = drivers.T(Driver, "Data Source=" + file, "MYSQL");
            source.II(new Qy("CREATE TABLE items (id INTEGER PRIMARY KEY, name TEXT)", null, Sb.X), null);
            source.II(Qy.J("INSERT INTO items (id, name) VALUES (1, 'one'), (2, 'two'), (3, 'three')"), null);
        }

        public void Dispose()
        {
            drivers.l();
            File.Delete(file);
        }

        [Fact]
        public void SelectReturnsTheRowsAndColumnTypes()
        {
            Qy query = Qy.J("SELECT id, name FROM items WHERE id >= 2 ORDER BY id");
            Nv rows = source.qs(source.Ic(query, null), null, 0);
            CA[] columns = rows.rt();
            Assert.Equal(new[] { "id", "name" }, Array.ConvertAll(columns, c => c.d()));
            Assert.Equal(new[] { 12, 16 }, Array.ConvertAll(columns, c => c.O()));
            Assert.True(rows.rM());
            Assert.Equal(2L, rows.rY(0));
            Assert.Equal("two", rows.wG(1, 16));
            Assert.True(rows.rM());
            Assert.Equal("3", rows.wG(0, 16));
            Assert.False(rows.rM());
            rows.rP();
        }

        [Fact]
        public void PreparedSelectTakesItsParameters()
        {
            CQ parameters = new CQ();
            parameters.Add(new CH("1", "three"));
            Nv rows = source.qs(Qy.J("SELECT id FROM items WHERE name = ?"), parameters, 0);
            Assert.True(rows.rM());
            Assert.Equal(3L, rows.rY(0));
            rows.rP();
        }

        [Fact]
        public void WritesCountTheirRows()
        {
            Assert.Equal(1, source.II(Qy.J("INSERT INTO items (id, name) VALUES (4, 'four')"), null));
            Assert.Equal(2, source.II(Qy.J("UPDATE items SET name = 'x' WHERE id > 2"), null));
            CQ parameters = new CQ();
            parameters.Add(new CH("1", "it's"));
            parameters.Add(new CH("2", 1));
            Assert.Equal(1, source.II(Qy.J("UPDATE items SET name = ? WHERE id = ?"), parameters));
            Assert.Equal(3, source.II(Qy.J("DELETE FROM items WHERE name <> 'two'"), null));
            Nv rows = source.qs(Qy.J("SELECT name FROM items"), null, 0);
            Assert.True(rows.rM());
            Assert.Equal("two", rows.rY(0));
            Assert.False(rows.rM());
            rows.rP();
        }

        [Fact]
        public void TablesAndColumnsAreListed()
        {
            Cp[] tables = source.Ir(null, null);
            Assert.Contains(tables, t => t.d() == "items");
            CA[] columns = source.qG(null, null, "items");
            Assert.Equal(new[] { "id", "name" }, Array.ConvertAll(columns, c => c.E()));
        }

        [Fact]
        public void SelectThroughASystemDsn()
        {
            string driver = Array.Find(Directory.GetDirectories("/usr/lib"), d => File.Exists(d + "/odbc/libsqlite3odbc.so")) + "/odbc/libsqlite3odbc.so";
            string dir = Directory.CreateDirectory(file + ".odbc").FullName;
            File.WriteAllText(Path.Combine(dir, "odbcinst.ini"), "[SQLite3]\nDriver=" + driver + "\n");
            File.WriteAllText(Path.Combine(dir, "odbc.ini"), "[BrokerTest]\nDriver=SQLite3\nDatabase=" + file + "\n");
            string previous = Environment.GetEnvironmentVariable("ODBCSYSINI");
            Environment.SetEnvironmentVariable("ODBCSYSINI", dir);
            try
            {
                drivers.a("DriverType=ODBC;Platform=64", new LoggerFactory());
                LvL dsn = drivers.T("DriverType=ODBC;Platform=64", "DSN=BrokerTest", "MYSQL");
                CQ parameters = new CQ();
                parameters.Add(new CH("1", 2));
                Nv rows = dsn.qs(Qy.J("SELECT name FROM items WHERE id = ?"), parameters, 0);
                Assert.Equal("name", rows.rt()[0].d());
                Assert.True(rows.rM());
                Assert.Equal("two", rows.wG(0, 16));
                Assert.False(rows.rM());
                rows.rP();
                Assert.Equal(new[] { "id", "name" }, Array.ConvertAll(dsn.qG(null, null, "items"), c => c.E()));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ODBCSYSINI", previous);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AnUnknownDataSourceGivesTheDriversError()
        {
            Assert.Throws<LC>(() => drivers.T("DriverType=ADO.NET;DriverName=Nothing", "Data Source=x", "MYSQL"));
            drivers.a("DriverType=ODBC;Platform=64", new LoggerFactory());
            LC error = Assert.Throws<LC>(() => drivers.T("DriverType=ODBC;Platform=64", "DSN=NoSuchDsn", "MYSQL"));
            Assert.Contains("NoSuchDsn", error.Message);
        }
    }
}
