using System;
using System.IO;
using EvdeFen.SQLBroker;
using Xunit;
using syleto;
using static Tests.ServiceManager.ServiceManagerTests;

namespace Tests.ImportSetting
{
    // --import-setting: the old remoting service of a product, installed on the service manager
    // stand-in, names the folder of its legacy .ini; the import writes it into the broker's settings
    // and puts a broker service in place of the old one.
    [Collection("service manager")]
    public class ImportSettingTests : IDisposable
    {
        public void Dispose()
        {
            Restore();
        }

        // the old MySQL remoting service of product Demo, its program in dir/remoting
        static string OldService(string dir)
        {
            string remoting = Path.Combine(dir, "remoting");
            Directory.CreateDirectory(remoting);
            Directory.CreateDirectory(Path.Combine(dir, "services"));
            File.WriteAllText(Path.Combine(dir, "services", "services"), "EvdeFen Demo MySQL Remoting\tEvdeFen Demo MySQL Remoting\tAuto\t\"" + Path.Combine(remoting, "remoting.exe") + "\" -f legacy.ini\n");
            return remoting;
        }

        [Fact]
        public void TheIniServiceDatabaseAndUserAreImportedAndServed()
        {
            string dir = Use();
            int port = FreePort();
            File.WriteAllText(Path.Combine(OldService(dir), "legacy.ini"), "[mysqld]\nport=" + port + "\nlogfile=" + Path.Combine(dir, "remoting.log") + "\n[users]\ntest=secret\n[databases]\ndb1=DSN=demo\n");

            Run("--import-setting --product-name Demo --file-name legacy.ini");

            BrokerConfiguration settings = iQd.i().Read();
            ServerEntry server = Assert.Single(settings.Servers);
            Assert.Equal("EvdeFen Demo MySQL Remoting", server.Name);
            Assert.Equal("MYSQL", server.Protocol);
            Assert.Equal(port, server.Port);
            MappingEntry database = Assert.Single(server.Mappings);
            Assert.Equal("demo", database.Name);
            Assert.Equal("DSN=demo", database.Target);
            UserEntry user = Assert.Single(settings.Users);
            Assert.Equal("test", user.Name);
            Assert.Equal("secret", user.Password);

            string winService = ServiceOperations.GetWindowsServiceName("EvdeFen Demo MySQL Remoting");
            Assert.False(ServiceOperations.IsInstalled("EvdeFen Demo MySQL Remoting"));
            try
            {
                ServiceOperations.StartService(winService);
                Assert.Equal(10, Greeting(port));
            }
            finally
            {
                ServiceOperations.StopAndDeleteWindowService(winService);
            }
        }

        [Fact]
        public void AMissingIniFileIsReported()
        {
            string dir = Use();
            string ini = Path.Combine(OldService(dir), "legacy.ini");
            Assert.Contains(ResourceMessages.Format("The file '{0}' does not exist.", ini), Run("--import-setting --product-name Demo --file-name legacy.ini"));
            Assert.True(ServiceOperations.IsInstalled("EvdeFen Demo MySQL Remoting"));
        }
    }
}
