using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;
using syleto;
using Tests.Broker;
using Client = Tests.MySqlProtocol.SessionTests.Client;

namespace Tests.MySqlProtocol
{
    // COM_STMT_PREPARE / COM_STMT_EXECUTE against the broker under mono-service, as clients that
    // prepare on the server (PHP's mysqlnd) send them.
    public class PreparedStatementTests
    {
        // prepares the statement, reads its parameter and column definitions and executes it with the strings
        static byte[] PrepareAndExecute(Client client, string sql, params string[] values)
        {
            byte[] ok = client.Command(22, sql);
            Assert.True(ok[0] == 0, SessionTests.ErrorText(ok));
            int columns = ok[5] | ok[6] << 8;
            Assert.Equal(values.Length, ok[7] | ok[8] << 8);
            for (int i = 0; i < values.Length + 1 + (columns > 0 ? columns + 1 : 0); i++) client.Read();
            // id, flags, iteration count, NULL bitmap, types bound, a VAR_STRING each, the values
            var execute = new MemoryStream();
            execute.WriteByte(23);
            execute.Write(ok, 1, 4);
            execute.Write(new byte[] { 0, 1, 0, 0, 0, 0, 1 }, 0, 7);
            foreach (string value in values) execute.Write(new byte[] { 253, 0 }, 0, 2);
            foreach (string value in values)
            {
                execute.WriteByte((byte)value.Length);
                execute.Write(Encoding.UTF8.GetBytes(value), 0, value.Length);
            }
            return client.Execute(execute.ToArray());
        }

        [Fact]
        public void AnInsertWithTwoParametersAnswersOkAndASelectWithTwoFindsItsRow()
        {
            string dir = BrokerStartTests.TempDir();
            const string driver = "DriverType=ADO.NET;DriverName=Mono.Data.Sqlite";
            var drivers = new Lvi();
            drivers.a(driver, new LoggerFactory());
            drivers.T(driver, "Data Source=" + Path.Combine(dir, "db1.sqlite"), "MYSQL")
                .II(new Qy("CREATE TABLE pets (id INTEGER PRIMARY KEY, name TEXT, legs INT)", null, Sb.X), null);
            drivers.l();
            int port = BrokerStartTests.Settings(dir);
            using (Process broker = BrokerStartTests.Start(dir, "demo"))
            {
                try
                {
                    string started = ResourceMessages.Format("The service '{0}' started successfully.", "demo");
                    Assert.Contains(started, BrokerStartTests.Log(dir, started));
                    using (var client = new Client(port))
                    {
                        Assert.Equal(0x00, client.Login("test", "", "db1")[0]);
                        // OK: rows affected 1
                        byte[] inserted = PrepareAndExecute(client, "INSERT INTO pets (name, legs) VALUES (?, ?)", "rex", "4");
                        Assert.True(inserted[0] == 0 && inserted[1] == 1, SessionTests.ErrorText(inserted));
                        byte[] header = PrepareAndExecute(client, "SELECT name FROM pets WHERE legs = ? AND name = ?", "4", "rex");
                        Assert.True(header[0] == 1, SessionTests.ErrorText(header));
                        client.Read();
                        Assert.Equal(0xFE, client.Read()[0]);
                        Assert.Equal(new byte[] { 0, 0, 3, (byte)'r', (byte)'e', (byte)'x' }, client.Read());
                        Assert.Equal(0xFE, client.Read()[0]);
                    }
                }
                finally
                {
                    BrokerStartTests.Terminate(broker);
                }
            }
        }
    }
}
