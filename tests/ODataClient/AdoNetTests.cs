using System;
using System.ComponentModel;
using System.Data;
using System.Data.CData.APIServer;
using System.Data.Common;
using System.Linq;
using Assembly = System.Reflection.Assembly;
using BindingFlags = System.Reflection.BindingFlags;
using ODataClient;
using Tests.ODataStub;
using ZenraRa;
using Xunit;

namespace Tests.ODataClient
{
    // The provider as ADO.NET uses it, against the OData stand-in: builder, connection, schema, the
    // licence on commands, the statements behind it, and the factory the broker loads.
    public class AdoNetTests : IClassFixture<ODataStubServer>
    {
        readonly ODataStubServer server;

        public AdoNetTests(ODataStubServer server)
        {
            this.server = server;
        }

        APIServerConnection Open(string url)
        {
            var connection = new APIServerConnection("Url=" + url);
            connection.Open();
            return connection;
        }

        [Fact]
        public void TheBuilderParsesAndWritesBackTheConnectionString()
        {
            var builder = new APIServerConnectionStringBuilder("Url=http://127.0.0.1:1/api.rsc/;user = ann ;Password=\"a;b\"\"c\";Readonly=true");
            Assert.Equal("http://127.0.0.1:1/api.rsc/", builder.Url);
            Assert.Equal("ann", builder.User);
            Assert.Equal("a;b\"c", builder.Password);
            Assert.True(builder.Readonly);
            Assert.Equal("password=\"a;b\"\"c\";readonly=True;url=http://127.0.0.1:1/api.rsc/;user=ann", builder.ConnectionString);
            // a new string replaces the old one whole
            builder.ConnectionString = "Url=http://127.0.0.1:2/api.rsc/";
            Assert.Equal("url=http://127.0.0.1:2/api.rsc/", builder.ConnectionString);
        }

        [Fact]
        public void OpenAndTestConnectionSucceed()
        {
            using (var connection = Open(server.BaseUrl))
            {
                Assert.Equal(ConnectionState.Open, connection.State);
                connection.TestConnection();
            }
        }

        [Fact]
        public void TestConnectionFailsWithTheProviderExceptionOnABadUrl()
        {
            using (var connection = Open(server.BaseUrl.Replace("api.rsc", "nothing")))
                Assert.Contains("404", Assert.Throws<APIServerException>(() => connection.TestConnection()).Message);
        }

        [Fact]
        public void GetSchemaListsTheTablesAndTheirColumns()
        {
            using (var connection = Open(server.BaseUrl))
            {
                Assert.Equal(new[] { "Customers", "Orders" }, connection.GetSchema("Tables").Rows.Cast<DataRow>().Select(r => (string)r["TABLE_NAME"]));
                var columns = connection.GetSchema("Columns", new string[] { null, null, "Orders" }).Rows.Cast<DataRow>();
                Assert.Equal(new[] { "Id:integer:True", "CustomerId:integer:False", "Item:string:False", "OrderedAt:datetime:False", "Quantity:double:False", "LinkedCustomer:string:False" },
                    columns.Select(r => r["COLUMN_NAME"] + ":" + r["DATA_TYPE"] + ":" + r["IsKey"]));
            }
        }

        [Fact]
        public void ColumnsCanBeListedOnOneThreadWhileAnotherLives()
        {
            // The metadata reader locks its shared caches; a lock kept by the first thread, which
            // stays alive, would leave the second waiting for ever.
            using (var connection = Open(server.BaseUrl))
            using (var listed = new System.Threading.ManualResetEvent(false))
            using (var end = new System.Threading.ManualResetEvent(false))
            {
                var first = new System.Threading.Thread(() => { connection.GetSchema("Columns"); listed.Set(); end.WaitOne(); });
                first.Start();
                try
                {
                    Assert.True(listed.WaitOne(30000));
                    var second = new System.Threading.Thread(() => connection.GetSchema("Columns"));
                    second.IsBackground = true;
                    second.Start();
                    Assert.True(second.Join(30000));
                }
                finally
                {
                    end.Set();
                }
            }
        }

        [Fact]
        public void ExecuteReaderThrowsTheLicenceException()
        {
            using (var connection = Open(server.BaseUrl))
            {
                var command = new APIServerCommand("SELECT Id FROM Customers", connection);
                Assert.Throws<LicenseException>(() => command.ExecuteReader());
            }
        }

        [Fact]
        public void BehindTheLicenceASelectStatementReturnsTheRows()
        {
            using (var connection = Open(server.BaseUrl))
            {
                // The stand-in pages by two rows, so the third comes from the next page.
                var statement = connection.CreateStatement((int)CommandType.Text, "SELECT Id, Name FROM Customers WHERE Id >= @first");
                var parameters = new ParameterList();
                parameters.Add(new ParameterInfo("first", (int)DbType.Int32, 0, 1));
                var reader = new APIServerDataReader(statement.Execute(parameters), statement.GetMetadata().GetName());
                reader.Initialize();
                var rows = new System.Collections.Generic.List<string>();
                while (reader.Read())
                    rows.Add(reader.GetInt32(0) + ":" + reader.GetString(1));
                Assert.Equal(new[] { "1:Alfa Trading", "2:Berg Tools", "3:Corvo Foods" }, rows);
            }
        }

        [Fact]
        public void BehindTheLicenceAnInsertStatementGivesTheRowsAffected()
        {
            using (var connection = Open(server.BaseUrl))
            {
                var statement = connection.CreateStatement((int)CommandType.Text, "INSERT INTO Orders (CustomerId, Item, Quantity, OrderedAt) VALUES (@customer, 'Saw', 1.5, '2018-05-01T00:00:00Z')");
                var parameters = new ParameterList();
                parameters.Add(new ParameterInfo("customer", (int)DbType.Int32, 0, 2));
                Assert.Equal(1, statement.Execute(parameters).GetRecordsAffected());
            }
        }

        [Fact]
        public void FactoryLoadedAsTheBrokerLoadsItCreatesConnectionCommandAndBuilder()
        {
            // The broker (ProviderFactoryHelper) loads the assembly from its file and builds the type name.
            var assembly = Assembly.LoadFrom(typeof(APIServerConnection).Assembly.Location);
            var factory = (DbProviderFactory)Activator.CreateInstance(assembly.GetType("System.Data.CData.APIServer.APIServerProviderFactory"));
            DbConnection connection = factory.CreateConnection();
            Assert.Equal("MYSQL", connection.GetType().GetMethod("Config", BindingFlags.Instance | BindingFlags.Public).Invoke(connection, new object[] { "SqlBrokerDaemonProtocol=MYSQL" }));
            connection.ConnectionString = "Url=" + server.BaseUrl;
            Assert.IsType<APIServerCommand>(factory.CreateCommand());
            Assert.IsType<APIServerConnectionStringBuilder>(factory.CreateConnectionStringBuilder());
            connection.Open();
            Assert.Equal(2, connection.GetSchema("Tables").Rows.Count);
        }
    }
}
