using System;
using System.Diagnostics;
using System.IO;
using System.Net.Security;
using Xunit;
using syleto;
using Tests.Broker;
using Client = Tests.MySqlProtocol.SessionTests.Client;

namespace Tests.Ssl
{
    // The broker under mono-service with SSL for its MySQL service: the certificate in the general
    // settings (a PFX that openssl makes here), EnableSSL on the service.
    public class SslTests
    {
        const int ClientSsl = 2048;

        internal static void Openssl(string dir, string arguments)
        {
            var info = new ProcessStartInfo("openssl", arguments) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, errors);
            }
        }

        // waits until the service listens
        static void Started(string dir)
        {
            string started = ResourceMessages.Format("The service '{0}' started successfully.", "demo");
            Assert.Contains(started, BrokerStartTests.Log(dir, started));
        }

        [Fact]
        public void AClientThatRequiresSslLogsInOverTlsAndGetsItsRows()
        {
            string dir = BrokerStartTests.TempDir();
            // Mono reads only the legacy PKCS#12 encryption.
            Openssl(dir, "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 2 -subj /CN=localhost");
            Openssl(dir, "pkcs12 -export -legacy -in cert.pem -inkey key.pem -out broker.pfx -passout pass:");
            const string driver = "DriverType=ADO.NET;DriverName=Mono.Data.Sqlite";
            var drivers = new Lvi();
            drivers.a(driver, new LoggerFactory());
            LvL source = drivers.T(driver, "Data Source=" + Path.Combine(dir, "db1.sqlite"), "MYSQL");
            source.II(new Qy("CREATE TABLE items (id INTEGER PRIMARY KEY, name TEXT)", null, Sb.X), null);
            source.II(Qy.J("INSERT INTO items (id, name) VALUES (1, 'one')"), null);
            drivers.l();
            string certificate = BrokerStartTests.Str("SSLCertificateSubject", "*") + BrokerStartTests.Str("SSLCertificateStore", Path.Combine(dir, "broker.pfx"))
                + BrokerStartTests.Str("SSLCertificatePassword", "") + BrokerStartTests.Str("SSLCertificateStoreType", "PFXFile");
            int port = BrokerStartTests.Settings(dir, certificate, "", 1);
            using (Process broker = BrokerStartTests.Start(dir, "demo"))
            {
                try
                {
                    Started(dir);
                    using (var client = new Client(port))
                    {
                        client.ReadGreeting();
                        Assert.True((client.Capabilities & ClientSsl) != 0, "the greeting offers no SSL");
                        // SSL request: the flags with CLIENT_SSL, the maximum packet size, the character set, 23 zero bytes
                        var request = new byte[32];
                        BitConverter.GetBytes(1 | 512 | 32768 | 524288 | ClientSsl).CopyTo(request, 0);
                        BitConverter.GetBytes(16777216).CopyTo(request, 4);
                        request[8] = 33;
                        // as real clients do, the request goes out in one write with the ClientHello
                        client.stream = new BufferedStream(client.stream);
                        client.Write(request);
                        var ssl = new SslStream(client.stream, false, (sender, cert, chain, errors) => true);
                        ssl.AuthenticateAsClient("localhost");
                        client.stream = ssl;
                        Assert.Equal(0x00, client.Answer("test", "", "db1")[0]);
                        Assert.Equal(new[] { "1", "one" }, client.Query("SELECT id, name FROM items")[0]);
                    }
                }
                finally
                {
                    BrokerStartTests.Terminate(broker);
                }
            }
        }

        [Fact]
        public void AServiceWithSslButNoCertificateOffersNoSslSoAClientThatRequiresItStops()
        {
            string dir = BrokerStartTests.TempDir();
            int port = BrokerStartTests.Settings(dir, "", "", 1);
            using (Process broker = BrokerStartTests.Start(dir, "demo"))
            {
                try
                {
                    Started(dir);
                    using (var client = new Client(port))
                    {
                        client.ReadGreeting();
                        Assert.Equal(0, client.Capabilities & ClientSsl);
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
