using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using syleto;

namespace Tests.Broker
{
    // Starts SQLBroker.exe under mono-service (Main, then OnStart) with a settings tree of its own
    // (the Mono registry under MONO_REGISTRY_PATH) for one MySQL service on a free loopback port.
    public class BrokerStartTests
    {
        internal static void Values(string dir, string values)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "values.xml"), "<values>" + values + "</values>");
        }

        internal static string Str(string name, string value) { return "<value name=\"" + name + "\" type=\"string\">" + value + "</value>"; }
        internal static string Int(string name, int value) { return "<value name=\"" + name + "\" type=\"int\">" + value + "</value>"; }

        // the settings tree that the README starts the broker with, with the log file in dir (and more values of the root and of the service)
        internal static int Settings(string dir, string general = "", string service = "", int ssl = 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string config = Path.Combine(dir, "registry/LocalMachine/software/evdefen/evdefen sql broker/config");
            Values(config, Int("RunAsService", 0) + Int("EnableLogs", 1) + Str("LogFile", Path.Combine(dir, "broker.log")) + Str("LogMode", "Info") + Str("LogRotation", "None") + general);
            Values(config + "/services/demo", Str("Name", "demo") + Str("ServiceType", "MYSQL") + Str("LocalHost", "127.0.0.1") + Int("LocalPort", port) + Int("StartupType", 0) + Int("EnableSSL", ssl) + Int("ExposeOnGateway", 0) + service);
            Values(config + "/services/demo/databases/db1", Str("Name", "db1") + Str("Driver", "DriverType=ADO.NET;DriverName=Mono.Data.Sqlite") + Str("ConnectionString", "Data Source=" + Path.Combine(dir, "db1.sqlite")));
            Values(config + "/services/demo/privileges", Str("test", "Full"));
            Values(config + "/users/test", Str("Name", "test") + Str("Password", "") + Int("IsAdministrator", 0));
            return port;
        }

        internal static Process Start(string dir, string serviceName)
        {
            var info = new ProcessStartInfo("mono-service", "--no-daemon -l:" + Path.Combine(dir, "broker.lock") + " -d:" + dir + " " + Path.Combine(AppContext.BaseDirectory, "SQLBroker.exe") + " --start-service " + serviceName)
            {
                UseShellExecute = false,
            };
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
            // the system DSNs of unixODBC: dir/odbc.ini
            info.EnvironmentVariables["ODBCSYSINI"] = dir;
            return Process.Start(info);
        }

        static bool Connects(int port)
        {
            using (var client = new TcpClient())
            {
                try
                {
                    client.Connect(IPAddress.Loopback, port);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        // the log (broker.log or the given file) once it holds the text the given number of times (or after 30 s)
        internal static string Log(string dir, string text, int times = 1, string name = "broker.log")
        {
            string file = Path.Combine(dir, name);
            string log = "";
            for (int i = 0; i < 300; i++)
            {
                log = File.Exists(file) ? File.ReadAllText(file) : "";
                if (log.Split(new[] { text }, StringSplitOptions.None).Length > times) break;
                Thread.Sleep(100);
            }
            return log;
        }

        internal static void Terminate(Process process)
        {
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            Assert.True(process.WaitForExit(30000), "the broker did not end on SIGTERM");
        }

        internal static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "broker-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void TheServiceListensOnItsLoopbackPortAndSigtermClosesIt()
        {
            string dir = TempDir();
            int port = Settings(dir);
            using (Process broker = Start(dir, "demo"))
            {
                try
                {
                    string started = ResourceMessages.Format("The service '{0}' started successfully.", "demo");
                    Assert.Contains(started, Log(dir, started));
                    Assert.True(Connects(port), "no listener on 127.0.0.1:" + port);
                    Assert.True(File.Exists(Path.Combine(dir, "broker.lock")));
                }
                finally
                {
                    Terminate(broker);
                }
            }
            Assert.Contains(ResourceMessages.Format("The service '{0}' is stopped.", "demo"), File.ReadAllText(Path.Combine(dir, "broker.log")));
            Assert.False(Connects(port), "the port is still open after SIGTERM");
            Assert.False(File.Exists(Path.Combine(dir, "broker.lock")));
        }

        [Fact]
        public void AServiceTheSettingsDoNotHoldFailsAndStopsItself()
        {
            string dir = TempDir();
            int port = Settings(dir);
            using (Process broker = Start(dir, "nosuch"))
            {
                try
                {
                    // The worker logs the name as missing when it starts it, and again when
                    // OnStop, called by the service's own Stop, stops it.
                    string missing = ResourceMessages.Format("The {0} service doesn't exist.", "nosuch");
                    string log = Log(dir, missing, 2);
                    Assert.Equal(3, log.Split(new[] { missing }, StringSplitOptions.None).Length);
                    Assert.False(Connects(port));
                }
                finally
                {
                    Terminate(broker);
                }
            }
        }
    }
}
