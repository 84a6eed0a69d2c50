using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Diagnostics;
using syleto;
using Xunit;

namespace Tests.Tds
{
    // A TDS service over a SQLite database, started as SQLBrokerService starts it (InProcessServiceController over
    // RemotingServer: Factory.CreateEngine makes the TdsServer), and the SQL Server client of the
    // runtime (System.Data.SqlClient) talking to it.
    public sealed class TdsService : IDisposable
    {
        private const string Driver = "DriverType=ADO.NET;DriverName=Mono.Data.Sqlite";
        public readonly int Port;
        private readonly string file = Path.Combine(Path.GetTempPath(), "tds-" + Guid.NewGuid().ToString("N") + ".sqlite");
        private readonly InProcessServiceController host = new InProcessServiceController();

        public TdsService() : this(null)
        {
        }

        // with a certificate, the service offers TLS (EnableSSL)
        internal TdsService(LNS certificate)
        {
            Lvi setup = new Lvi();
            setup.a(Driver, new LoggerFactory());
            LvL source = setup.T(Driver, "Data Source=" + file, "TDS");
            source.II(new Qy("CREATE TABLE items (id INTEGER PRIMARY KEY, name VARCHAR(40), price DOUBLE)", null, Sb.X), null);
            source.II(Qy.J("INSERT INTO items (id, name, price) VALUES (1, 'pen', 1.5), (2, 'ink', 7.25)"), null);
            setup.l();

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            ServerEntry service = new ServerEntry { Name = "tds1", Protocol = "TDS", Host = "127.0.0.1", Port = Port, ListenPort = Port,
                Mappings = new diu<MappingEntry>(), Rules = new diu<RuleEntry>(), Proxy = new ProxySettings(), FirstFlag = certificate != null };
            service.Mappings.Add(new MappingEntry { Name = "shop", Source = Driver, Target = "Data Source=" + file });
            service.Rules.Add(new RuleEntry { Pattern = "alice", Filter = "tds1", Limit = 31 });
            BrokerConfiguration config = new BrokerConfiguration { Servers = new diu<ServerEntry>(), Users = new diu<UserEntry>(), Ssh = new SshSettings(),
                General = new GeneralSettings { MaxConnections = 20, Timeout = 20, Proxy = new ProxySettings(), Certificate = certificate } };
            config.Servers.Add(service);
            config.Users.Add(new UserEntry { Name = "alice", Password = "s3cret" });
            config.Users.Add(new UserEntry { Name = "bob", Password = "b0b" });
            host.Initialize(config, new DefaultTraceListener());
            Assert.True(host.Start(new List<string> { "tds1" }));
        }

        public SqlConnection Open(string password, string user = "alice", string options = "")
        {
            SqlConnection connection = new SqlConnection("Server=127.0.0.1," + Port + ";Database=shop;User Id=" + user + ";Password=" + password + ";Pooling=false;Connect Timeout=10" + options);
            connection.Open();
            return connection;
        }

        public void Dispose()
        {
            host.Stop(new List<string> { "tds1" });
            File.Delete(file);
        }
    }

    public class TdsServiceTests : IClassFixture<TdsService>
    {
        private readonly TdsService service;

        public TdsServiceTests(TdsService service)
        {
            this.service = service;
        }

        [Fact]
        public void LoginChecksThePassword()
        {
            using (SqlConnection connection = service.Open("s3cret"))
            {
                Assert.Equal(ConnectionState.Open, connection.State);
            }
            SqlException refused = Assert.Throws<SqlException>(() => service.Open("wrong").Dispose());
            Assert.Contains("Login failed for user 'alice'", refused.Message);
        }

        // bob is an account of the broker but has no privilege on the service: no database opens.
        [Fact]
        public void UserWithoutPrivilegeCannotOpenTheDatabase()
        {
            SqlException refused = Assert.Throws<SqlException>(() => service.Open("b0b", "bob").Dispose());
            Assert.Contains("Cannot open database \"shop\"", refused.Message);
        }

        [Fact]
        public void SelectReturnsTypedRows()
        {
            using (SqlConnection connection = service.Open("s3cret"))
            using (SqlCommand command = new SqlCommand("SELECT id, name, price FROM items WHERE id <= 2 ORDER BY id", connection))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                Assert.Equal(typeof(long), reader.GetFieldType(0));
                Assert.Equal(typeof(string), reader.GetFieldType(1));
                Assert.Equal(typeof(double), reader.GetFieldType(2));
                Assert.True(reader.Read());
                Assert.Equal(1L, reader.GetInt64(0));
                Assert.Equal("pen", reader.GetString(1));
                Assert.Equal(1.5, reader.GetDouble(2));
                Assert.True(reader.Read());
                Assert.Equal("ink", reader.GetString(1));
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void InsertReportsRowsAffected()
        {
            using (SqlConnection connection = service.Open("s3cret"))
            using (SqlCommand command = new SqlCommand("INSERT INTO items (id, name, price) VALUES (10, 'pad', 3.0)", connection))
            {
                Assert.Equal(1, command.ExecuteNonQuery());
            }
        }

        [Fact]
        public void ParameterisedQueryRunsThroughSpExecuteSql()
        {
            using (SqlConnection connection = service.Open("s3cret"))
            using (SqlCommand command = new SqlCommand("SELECT name FROM items WHERE id = @id", connection))
            {
                command.Parameters.AddWithValue("@id", 2);
                Assert.Equal("ink", command.ExecuteScalar());
            }
        }

        [Fact]
        public void ServerPropertyIsAnswered()
        {
            using (SqlConnection connection = service.Open("s3cret"))
            using (SqlCommand command = new SqlCommand("SELECT SERVERPROPERTY('EDITION')", connection))
            {
                Assert.StartsWith("Developer Edition", (string)command.ExecuteScalar());
            }
        }
    }
}
