using System;
using Tests.MySqlProtocol;
using Xunit;

namespace Tests.InformationSchema
{
    // INFORMATION_SCHEMA through a MySQL client against the broker SessionTests starts: user test
    // has rights on "sales" (SQLite, table items) and none on "hr".
    public class InformationSchemaTests : IDisposable
    {
        readonly SessionTests broker = new SessionTests();

        public void Dispose()
        {
            broker.Dispose();
        }

        SessionTests.Client Login()
        {
            var client = new SessionTests.Client(broker.port);
            Assert.Equal(0x00, client.Login("test", "secret", null)[0]);
            return client;
        }

        [Fact]
        public void TablesOfADatabaseAreListed()
        {
            using (var client = Login())
            {
                var rows = client.Query("SELECT TABLE_NAME, TABLE_TYPE FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'sales'");
                Assert.Equal(new[] { new[] { "items", "BASE TABLE" } }, rows);
            }
        }

        [Fact]
        public void ColumnsOfATableComeInOrderWithTheirTypes()
        {
            using (var client = Login())
            {
                var rows = client.Query("SELECT COLUMN_NAME, ORDINAL_POSITION, DATA_TYPE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = 'sales' AND TABLE_NAME = 'items' ORDER BY ORDINAL_POSITION DESC");
                Assert.Equal(new[] { new[] { "name", "2", "varchar" }, new[] { "id", "1", "int" } }, rows);
            }
        }

        [Fact]
        public void KeyColumnUsageListsEveryColumnOfACompositeKey()
        {
            var drivers = new syleto.Lvi();
            drivers.a(SessionTests.Driver, new syleto.LoggerFactory());
            drivers.T(SessionTests.Driver, "Data Source=" + broker.file, "MYSQL").II(new syleto.Qy("CREATE TABLE pairs (a INTEGER, b TEXT, c TEXT, PRIMARY KEY (a, b))", null, syleto.Sb.X), null);
            drivers.l();
            using (var client = Login())
            {
                var rows = client.Query("SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE WHERE TABLE_SCHEMA = 'sales' AND TABLE_NAME = 'pairs'");
                Assert.Equal(new[] { new[] { "a" }, new[] { "b" } }, rows);
            }
        }

        [Fact]
        public void ADatabaseWithoutRightsHasNoTables()
        {
            using (var client = Login())
            {
                Assert.Empty(client.Query("SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'hr'"));
            }
        }

        [Fact]
        public void AnUnknownInformationSchemaTableIsAnError()
        {
            using (var client = Login())
            {
                byte[] reply = client.Command(3, "SELECT * FROM INFORMATION_SCHEMA.ENGINES");
                Assert.Contains("is not supported", SessionTests.ErrorText(reply));
            }
        }

        [Fact]
        public void TablesAreRestrictedByTableName()
        {
            using (var client = Login())
            {
                Assert.Empty(client.Query("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'sales' AND TABLE_NAME = 'other'"));
            }
        }

        [Fact]
        public void AConditionOnAnotherColumnFiltersTheRows()
        {
            using (var client = Login())
            {
                var rows = client.Query("SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = 'sales' AND ORDINAL_POSITION > 1");
                Assert.Equal(new[] { new[] { "name" } }, rows);
            }
        }
    }
}
