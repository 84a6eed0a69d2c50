using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading;
using EvdeFen.SQLBroker;
using Xunit;
using syleto;

namespace Tests.ServiceManager
{
    // The broker's services on the service manager stand-in (stubs/servicemanager): the tests set
    // its folder and the settings tree (MONO_REGISTRY_PATH) in the process's environment, which the
    // broker processes inherit, so they run one at a time.
    [CollectionDefinition("service manager", DisableParallelization = true)]
    public class ServiceManagerCollection
    {
    }

    [Collection("service manager")]
    public class ServiceManagerTests : IDisposable
    {
        // a folder for the settings tree (registry/) and the stand-in's files (services/), set in
        // the environment until the test ends (Restore)
        public static string Use()
        {
            string dir = Path.Combine(Path.GetTempPath(), "servicemanager-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(dir, "registry"));
            Environment.SetEnvironmentVariable("SQLBROKER_SERVICE_MANAGER_DIR", Path.Combine(dir, "services"));
            return dir;
        }

        public static void Restore()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
            Environment.SetEnvironmentVariable("SQLBROKER_SERVICE_MANAGER_DIR", null);
        }

        public void Dispose()
        {
            Restore();
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // SQLBroker.exe with the arguments; its output
        public static string Run(string arguments)
        {
            var info = new ProcessStartInfo("mono", Path.Combine(AppContext.BaseDirectory, "SQLBroker.exe") + " " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return output;
            }
        }

        // the first byte of the MySQL greeting's payload on the port (the protocol version, 10), or -1
        // when nothing answers after the given tries, 100 ms apart
        public static int Greeting(int port, int tries = 300)
        {
            for (int i = 0; i < tries; i++)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        byte[] header = new byte[5];
                        client.GetStream().ReadTimeout = 10000;
                        return client.GetStream().Read(header, 0, 5) == 5 ? header[4] : -1;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            return -1;
        }

        static void Values(string dir, string values)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "values.xml"), "<values>" + values + "</values>");
        }

        static string Str(string name, string value) { return "<value name=\"" + name + "\" type=\"string\">" + value + "</value>"; }
        static string Int(string name, int value) { return "<value name=\"" + name + "\" type=\"int\">" + value + "</value>"; }

        [Fact]
        public void RegisteredServiceStartsStopsTakesAStartTypeAndIsUnregistered()
        {
            string dir = Use();
            int port = FreePort();
            string config = Path.Combine(dir, "registry/LocalMachine/software/evdefen/evdefen sql broker/config");
            Values(config, Int("RunAsService", 1));
            Values(config + "/services/demo", Str("Name", "demo") + Str("ServiceType", "MYSQL") + Str("LocalHost", "127.0.0.1") + Int("LocalPort", port) + Int("StartupType", 0) + Int("EnableSSL", 0) + Int("ExposeOnGateway", 0));
            Values(config + "/users/test", Str("Name", "test") + Str("Password", "") + Int("IsAdministrator", 1));
            string winService = ServiceOperations.GetWindowsServiceName("demo");
            IServiceController controller = new WindowsServiceController();
            try
            {
                Run("--register-service --service-starttype Manual");
                Assert.Equal(new[] { winService }, ServiceOperations.GetBrokerWinServices());
                Assert.Equal(1, ServiceOperations.GetWindowsServiceStartType("demo"));

                Assert.True(controller.Start(new List<string> { "demo" }));
                Assert.Equal(ServiceControllerStatus.Running, ServiceOperations.GetServiceStatus(winService));
                Assert.Equal(10, Greeting(port));
                Assert.True(controller.Stop(new List<string> { "demo" }));
                Assert.Equal(ServiceControllerStatus.Stopped, ServiceOperations.GetServiceStatus(winService));
                Assert.Equal(-1, Greeting(port, 1));

                Run("--service-starttype Automatic");
                Assert.Equal(0, ServiceOperations.GetWindowsServiceStartType("demo"));

                Assert.True(controller.Start(new List<string> { "demo" }));
                Run("--unregister-service demo");
                Assert.Empty(ServiceOperations.GetBrokerWinServices());
                Assert.False(ServiceOperations.IsInstalled(winService));
                Assert.Equal(-1, Greeting(port, 1));
            }
            finally
            {
                if (ServiceOperations.IsInstalled(winService))
                {
                    ServiceOperations.StopAndDeleteWindowService(winService);
                }
            }
        }

        [Fact]
        public void StartingAServiceThatIsNotInstalledFails()
        {
            Use();
            Assert.Throws<InvalidOperationException>(() => ServiceOperations.StartService(ServiceOperations.GetWindowsServiceName("nosuch")));
        }
    }
}
