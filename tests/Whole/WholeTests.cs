using System;
using System.Diagnostics;
using System.IO;
using Tests.Broker;
using Tests.MySqlProtocol;
using Tests.ODataStub;
using Xunit;
using syleto;

namespace Tests.Whole
{
    // The three parts as one: the OData stand-in; a system DSN "APIServer" with its Url, whose Driver is
    // the driver stand-in of stubs/odbc (beside it the provider of 001, under the name the broker
    // derives); SQLBroker.exe under mono-service with the MySQL service "demo", whose database "api"
    // is that DSN and "nodsn" a DSN that does not exist.
    public sealed class WholeBroker : IDisposable
    {
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        public readonly ODataStubServer OData = new ODataStubServer();
        public readonly int Port;
        readonly Process broker;

        public WholeBroker()
        {
            string dir = BrokerStartTests.TempDir();
            File.WriteAllText(Path.Combine(dir, "odbc.ini"), "[APIServer]\nDriver=" + Path.Combine(Root, "stubs/odbc/out/CData.ODBC.APIServer.dll") + "\nUrl=" + OData.BaseUrl + "\n");
            Port = BrokerStartTests.Settings(dir);
            string databases = Path.Combine(dir, "registry/LocalMachine/software/evdefen/evdefen sql broker/config/services/demo/databases/");
            foreach (string name in new[] { "api", "nodsn" })
                BrokerStartTests.Values(databases + name, BrokerStartTests.Str("Name", name) + BrokerStartTests.Str("Driver", "DriverType=ODBC;Platform=64") + BrokerStartTests.Str("ConnectionString", name == "api" ? "DSN=APIServer" : "DSN=NoSuchDsn"));
            broker = BrokerStartTests.Start(dir, "demo");
            string started = ResourceMessages.Format("The service '{0}' started successfully.", "demo");
            Assert.Contains(started, BrokerStartTests.Log(dir, started));
        }

        public void Dispose()
        {
            BrokerStartTests.Terminate(broker);
            OData.Dispose();
        }
    }

    public class WholeTests : IClassFixture<WholeBroker>
    {
        readonly WholeBroker whole;

        public WholeTests(WholeBroker whole)
        {
            this.whole = whole;
        }

        [Fact]
        public void TheDsnServesTheEntitySetsAndTheProvidersLicenceError()
        {
            using (var client = new SessionTests.Client(whole.Port))
            {
                Assert.Equal(0x00, client.Login("test", "", "api")[0]);
                Assert.Equal(new[] { "Customers", "Orders" }, Array.ConvertAll(client.Query("SHOW TABLES"), row => row[0]));
                Assert.Equal(new[] { "Id", "Balance", "Name", "Since", "LinkedOrders" }, Array.ConvertAll(client.Query("DESCRIBE Customers"), row => row[0]));
                Assert.Contains("has expired", SessionTests.ErrorText(client.Command(3, "SELECT * FROM Customers")));
            }
        }

        [Fact]
        public void ADsnThatDoesNotExistIsReported()
        {
            using (var client = new SessionTests.Client(whole.Port))
            {
                Assert.Equal(0x00, client.Login("test", "", "nodsn")[0]);
                Assert.Contains(ResourceMessages.Format("The DSN '{0}' does not exist.", "NoSuchDsn"), SessionTests.ErrorText(client.Command(3, "SHOW TABLES")));
            }
        }
    }
}
