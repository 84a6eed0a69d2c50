using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using syleto;
using Tests.MySqlProtocol;
using Xunit;

namespace Tests.SshGateway
{
    // Debian's sshd on a free loopback port with a configuration and host key of its own, and a
    // user the fixture creates with a password and an authorized key (removed again at the end).
    public sealed class SshServer : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "sshd-" + Guid.NewGuid().ToString("N"));
        public readonly string User = "sshgw" + Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly string Password = "Gw-" + Guid.NewGuid().ToString("N");
        public readonly int Port = FreePort();
        public readonly string Fingerprint;
        readonly Process sshd;

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static string Run(string file, string arguments, string input = null)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true };
            using (Process process = Process.Start(info))
            {
                if (input != null) process.StandardInput.Write(input);
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, file + " " + arguments + ": " + output);
                return output;
            }
        }

        public SshServer()
        {
            Directory.CreateDirectory(Dir);
            Directory.CreateDirectory("/run/sshd");
            Run("ssh-keygen", "-q -t ed25519 -N \"\" -f " + Dir + "/host_key");
            Run("ssh-keygen", "-q -t ed25519 -N \"\" -f " + Dir + "/user_key");
            File.Copy(Dir + "/user_key.pub", Dir + "/authorized_keys");
            // "256 MD5:aa:bb:... comment (ED25519)"
            Fingerprint = Run("ssh-keygen", "-l -E md5 -f " + Dir + "/host_key.pub").Split(' ')[1].Substring(4);
            Run("useradd", "-M -s /bin/sh " + User);
            Run("chpasswd", "", User + ":" + Password + "\n");
            File.WriteAllText(Dir + "/sshd_config", "ListenAddress 127.0.0.1\nHostKey " + Dir + "/host_key\nPidFile " + Dir + "/sshd.pid\n"
                + "UsePAM no\nPasswordAuthentication yes\nPubkeyAuthentication yes\nAuthorizedKeysFile " + Dir + "/authorized_keys\nStrictModes no\n"
                + "AllowUsers " + User + "\nAllowTcpForwarding yes\nGatewayPorts yes\n");
            sshd = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", "-D -e -f " + Dir + "/sshd_config -p " + Port) { UseShellExecute = false, RedirectStandardError = true });
            sshd.ErrorDataReceived += delegate { };
            sshd.BeginErrorReadLine();
            for (int i = 0; i < 100 && !Accepts(Port); i++) System.Threading.Thread.Sleep(100);
        }

        // ends the sessions (sshd's children), as a lost connection does
        public void DropSessions()
        {
            Process.Start("pkill", "-P " + sshd.Id).WaitForExit();
        }

        public static bool Accepts(int port)
        {
            using (TcpClient client = new TcpClient())
            {
                try { client.Connect(IPAddress.Loopback, port); return true; }
                catch (SocketException) { return false; }
            }
        }

        public void Dispose()
        {
            sshd.Kill();
            sshd.WaitForExit();
            Run("userdel", User);
            Directory.Delete(Dir, true);
        }
    }

    // The broker's way: a MySQL service with ExposeOnGateway started through InProcessServiceController (RemotingServer),
    // whose StartGateway connects SshGateway to the server and forwards the server's port.
    public class SshGatewayTests : IClassFixture<SshServer>
    {
        const string Driver = "DriverType=ADO.NET;DriverName=Mono.Data.Sqlite";
        readonly SshServer server;

        public SshGatewayTests(SshServer server)
        {
            this.server = server;
        }

        sealed class Log : TraceListener
        {
            public readonly StringBuilder Text = new StringBuilder();
            public override void Write(string message) { lock (Text) Text.Append(message); }
            public override void WriteLine(string message) { lock (Text) Text.AppendLine(message); }
        }

        // starts the service "demo" exposed on the gateway's remotePort; the broker's log goes to log
        InProcessServiceController Start(string fingerprint, int remotePort, Log log, bool reconnect = false)
        {
            ServerEntry service = new ServerEntry { Name = "demo", Protocol = "MYSQL", Host = "127.0.0.1", Port = SshServer.FreePort(), ListenPort = remotePort, SecondFlag = true,
                Mappings = new diu<MappingEntry>(), Rules = new diu<RuleEntry>(), Proxy = new ProxySettings() };
            service.Mappings.Add(new MappingEntry { Name = "db1", Source = Driver, Target = "Data Source=" + server.Dir + "/db1.sqlite" });
            service.Rules.Add(new RuleEntry { Pattern = "test", Limit = 31 });
            BrokerConfiguration config = new BrokerConfiguration { Servers = new diu<ServerEntry>(), Users = new diu<UserEntry>(),
                Ssh = new SshSettings { Host = "127.0.0.1", Port = server.Port, AuthMode = 2, Timeout = 15, User = server.User, Password = server.Password, CertificateSubject = fingerprint, Enabled = reconnect, KeepAlive = 1, MaxRetries = 3 },
                General = new GeneralSettings { MaxConnections = 20, Timeout = 20, Proxy = new ProxySettings() } };
            config.Servers.Add(service);
            config.Users.Add(new UserEntry { Name = "test", Password = "secret" });
            InProcessServiceController host = new InProcessServiceController();
            host.Initialize(config, log);
            Assert.True(host.Start(new List<string> { "demo" }));
            return host;
        }

        // sshd listens on the forwarded port a moment before the broker's forward answers: such a
        // connection is closed at once, so the login is tried again for a while.
        static byte[] Login(int remotePort)
        {
            byte[] reply = null;
            for (int i = 0; i < 20 && reply == null; i++)
            {
                using (SessionTests.Client client = new SessionTests.Client(remotePort))
                {
                    try { reply = client.Login("test", "secret", null); }
                    catch (NullReferenceException) { System.Threading.Thread.Sleep(200); }
                }
            }
            return reply;
        }

        [Fact]
        public void TheGatewayForwardsTheServersPortToTheMySqlService()
        {
            int remotePort = SshServer.FreePort();
            Log log = new Log();
            InProcessServiceController host = Start(server.Fingerprint, remotePort, log);
            try
            {
                Assert.True(SshServer.Accepts(remotePort), log.Text.ToString());
                byte[] reply = Login(remotePort);
                Assert.True(reply != null && reply[0] == 0, log.Text.ToString());
            }
            finally
            {
                host.Stop(new List<string> { "demo" });
            }
            Assert.False(SshServer.Accepts(remotePort), "the forward outlived the service");
        }

        [Fact]
        public void TheGatewayReconnectsAsTheSettingsSay()
        {
            int remotePort = SshServer.FreePort();
            Log log = new Log();
            InProcessServiceController host = Start(server.Fingerprint, remotePort, log, true);
            try
            {
                server.DropSessions();
                for (int i = 0; i < 50 && SshServer.Accepts(remotePort); i++) System.Threading.Thread.Sleep(100);
                for (int i = 0; i < 100 && !SshServer.Accepts(remotePort); i++) System.Threading.Thread.Sleep(100);
                byte[] reply = Login(remotePort);
                Assert.True(reply != null && reply[0] == 0, log.Text.ToString());
            }
            finally
            {
                host.Stop(new List<string> { "demo" });
            }
        }

        [Fact]
        public void AWrongFingerprintIsRefused()
        {
            int remotePort = SshServer.FreePort();
            Log log = new Log();
            InProcessServiceController host = Start("00:11:22:33:44:55:66:77:88:99:aa:bb:cc:dd:ee:ff", remotePort, log);
            host.Stop(new List<string> { "demo" });
            Assert.Contains(ResourceMessages.Format("Error starting the gateway. {0}.", "\n").Split('\n')[0], log.Text.ToString());
            Assert.False(SshServer.Accepts(remotePort));
        }

        // the admin window's test (iQd.a) logs in with the key and reports the host key's fingerprint
        [Fact]
        public void TheAdminTestReportsTheFingerprint()
        {
            byte[] key = Encoding.UTF8.GetBytes(server.Dir + "/user_key");
            Assert.Equal(server.Fingerprint, iQd.a("127.0.0.1", server.Port, server.User, 3, "", 0, key, "", "", server.Fingerprint));
            Assert.ThrowsAny<Exception>(() => iQd.a("127.0.0.1", server.Port, server.User, 2, "wrong", 0, null, null, null, server.Fingerprint));
        }
    }
}
