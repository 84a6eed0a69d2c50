using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Tests.Broker;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using syleto;
using Client = Tests.MySqlProtocol.SessionTests.Client;

namespace Tests.AdminWindow
{
    // The admin window (iQN) on an Xvfb display of its own, over a settings tree of its own (the
    // Mono registry under MONO_REGISTRY_PATH, one per process): services "demo" (MySQL, a SQLite
    // database db1 with a table) and "old", user "test". The window runs on its own thread as
    // Main runs it (Q, then Application.Run); the tests call its handlers on that thread.
    public sealed class AdminWindow : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "admin-" + Guid.NewGuid().ToString("N"));
        public readonly int Port = FreePort();
        public readonly int SecurePort = FreePort();
        internal iQN Form;
        public string Errors = "";
        readonly Process xvfb;
        readonly Thread ui;

        public AdminWindow()
        {
            xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 1024x768x24 -nolisten tcp") { UseShellExecute = false, RedirectStandardOutput = true });
            // ended with the tests, also when a failed test left a dialog open
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (!xvfb.HasExited) xvfb.Kill(); };
            string display = xvfb.StandardOutput.ReadLine();
            Environment.SetEnvironmentVariable("DISPLAY", ":" + display);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
            FreshStore();

            const string driver = "DriverType=ADO.NET;DriverName=Mono.Data.Sqlite";
            string file = Path.Combine(Dir, "db1.sqlite");
            string config = Path.Combine(Dir, "registry/LocalMachine/software/evdefen/evdefen sql broker/config");
            Values(config, Int("RunAsService", 0) + Int("EnableLogs", 1) + Str("LogFile", Path.Combine(Dir, "broker.log")) + Str("LogMode", "Info") + Str("LogRotation", "None"));
            Values(config + "/services/demo", Str("Name", "demo") + Str("ServiceType", "MYSQL") + Str("LocalHost", "127.0.0.1") + Int("LocalPort", Port) + Int("StartupType", 1) + Int("EnableSSL", 0) + Int("ExposeOnGateway", 0));
            Values(config + "/services/demo/databases/db1", Str("Name", "db1") + Str("Driver", driver) + Str("ConnectionString", "Data Source=" + file));
            Values(config + "/services/demo/privileges", Str("test", "Full"));
            Values(config + "/services/old", Str("Name", "old") + Str("ServiceType", "MYSQL") + Str("LocalHost", "127.0.0.1") + Int("LocalPort", FreePort()) + Int("StartupType", 1) + Int("EnableSSL", 0) + Int("ExposeOnGateway", 0));
            Values(config + "/services/secure", Str("Name", "secure") + Str("ServiceType", "MYSQL") + Str("LocalHost", "127.0.0.1") + Int("LocalPort", SecurePort) + Int("StartupType", 1) + Int("EnableSSL", 1) + Int("ExposeOnGateway", 0));
            Values(config + "/services/secure/databases/db1", Str("Name", "db1") + Str("Driver", driver) + Str("ConnectionString", "Data Source=" + file));
            Values(config + "/services/secure/privileges", Str("test", "Full"));
            Values(config + "/users/test", Str("Name", "test") + Str("Password", "") + Int("IsAdministrator", 0));
            var drivers = new Lvi();
            drivers.a(driver, new LoggerFactory());
            drivers.T(driver, "Data Source=" + file, "MYSQL").II(new Qy("CREATE TABLE items (id INTEGER PRIMARY KEY, name TEXT)", null, Sb.X), null);
            drivers.l();

            var ready = new ManualResetEvent(false);
            Exception failure = null;
            ui = new Thread(() =>
            {
                try
                {
                    Application.ThreadException += (s, e) => Errors += e.Exception + "\n";
                    Form = new iQN();
                    Form.Q();
                    Form.Load += (s, e) => ready.Set();
                    Application.Run(Form);
                }
                catch (Exception e)
                {
                    failure = e;
                    ready.Set();
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(ready.WaitOne(180000), "the window did not open");
            Assert.Null(failure);
        }

        static void Values(string dir, string values)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "values.xml"), "<values>" + values + "</values>");
        }

        static string Str(string name, string value) { return "<value name=\"" + name + "\" type=\"string\">" + value + "</value>"; }
        static string Int(string name, int value) { return "<value name=\"" + name + "\" type=\"int\">" + value + "</value>"; }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public T OnUi<T>(Func<T> action)
        {
            return (T)Form.Invoke(action);
        }

        public ListView List(string name)
        {
            return OnUi(() => (ListView)Form.Controls.Find(name, true)[0]);
        }

        public string[] Rows(string list)
        {
            return OnUi(() => List(list).Items.Cast<ListViewItem>().Select(item => item.SubItems[list == "AJ" ? 1 : 0].Text).ToArray());
        }

        // as a user does: open the list's tab, then click the row
        public void Select(string list, string text)
        {
            OnUi(() => ((TabControl)Form.Controls.Find("m", true)[0]).SelectedTab = (TabPage)List(list).Parent.Parent);
            OnUi(() => List(list).Items.Cast<ListViewItem>().First(item => item.SubItems[list == "AJ" ? 1 : 0].Text == text).Selected = true);
        }

        // the broker's service under mono-service, over this settings tree
        public Process Broker(string service)
        {
            var info = new ProcessStartInfo("mono-service", "--no-daemon -l:" + Path.Combine(Dir, service + ".lock") + " -d:" + Dir + " " + Path.Combine(AppContext.BaseDirectory, "SQLBroker.exe") + " --start-service " + service) { UseShellExecute = false };
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Dir, "registry");
            return Process.Start(info);
        }

        // Runs the window's handler on its thread; a dialog it opens is handed to onDialog there.
        public void Handler(string name, Action<Form> onDialog = null)
        {
            MethodInfo handler = typeof(iQN).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
            IAsyncResult call = Form.BeginInvoke((Action)(() => handler.Invoke(Form, new object[] { Form, EventArgs.Empty })));
            for (int i = 0; i < 300 && !call.IsCompleted; i++)
            {
                Form dialog = OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible));
                if (dialog != null)
                {
                    Assert.True(onDialog != null, "unexpected dialog: " + dialog.Text);
                    OnUi(() => { onDialog(dialog); return 0; });
                    onDialog = null;
                }
                Thread.Sleep(100);
            }
            Assert.True(call.IsCompleted, name + " did not return");
            Form.EndInvoke(call);
        }

        // Starts the window's handler on its thread and returns at once (it may open dialogs).
        public IAsyncResult Begin(string name)
        {
            MethodInfo handler = typeof(iQN).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
            return Form.BeginInvoke((Action)(() => handler.Invoke(Form, new object[] { Form, EventArgs.Empty })));
        }

        // Runs the action on the window's thread later, so a dialog it opens does not block the test.
        public void Later(Action action)
        {
            Form.BeginInvoke(action);
        }

        // the open dialog of the given type (MessageBoxForm for a message box)
        public Form Dialog(string type)
        {
            Form dialog = null;
            for (int i = 0; i < 300 && dialog == null; i++, Thread.Sleep(100))
            {
                dialog = OnUi(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == type && f.Visible));
            }
            // a form turns visible while it is being shown; its Load (which attaches its handlers) comes after
            Thread.Sleep(500);
            Assert.True(dialog != null, "no " + type + " opened: " + string.Join(", ", OnUi(() => Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + "/" + f.Visible + "/" + f.Text).ToArray())) + Errors);
            return dialog;
        }

        public void Dispose()
        {
            // every window closed and the loop ended before the display goes
            Form.Invoke((Action)(() =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Dispose();
                Application.ExitThread();
            }));
            if (ui.Join(10000)) xvfb.Kill();
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
            FreshStore();
        }

        // The settings store (iQd.i()) is one per process and keeps the registry key it opened
        // first, and Mono's registry keeps the MONO_REGISTRY_PATH it saw first; the other tests of
        // this collection read settings trees of their own in this process.
        static void FreshStore()
        {
            Type keys = typeof(object).Assembly.GetType("Microsoft.Win32.KeyHandler");
            lock (keys)
            {
                keys.GetField("machine_store", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                ((System.Collections.Hashtable)keys.GetField("key_to_handler", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
                ((System.Collections.Hashtable)keys.GetField("dir_to_handler", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            }
            typeof(iQd).GetField("configStore", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }

    // in the collection that sets MONO_REGISTRY_PATH in this process, so never beside those tests
    [Collection("service manager")]
    public class AdminWindowTests : IClassFixture<AdminWindow>
    {
        readonly AdminWindow window;

        public AdminWindowTests(AdminWindow window)
        {
            this.window = window;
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

        static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        static Control Find(Form form, string name)
        {
            return form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void TheWindowShowsTheServicesAndUsersOfItsSettings()
        {
            Assert.Contains("demo", window.Rows("AJ"));
            Assert.Contains("old", window.Rows("AJ"));
            Assert.Contains("test", window.Rows("Ad"));
        }

        [Fact]
        public void AUserAddedReadOnlyAndSavedIsReadByTheBrokersNextStart()
        {
            window.Handler("OnAddUserClick", dialog =>
            {
                ((TextBox)Find(dialog, "d")).Text = "reader";
                ((TextBox)Find(dialog, "R")).Text = "pw";
                // a new user starts as an administrator, who has every service in full
                ((CheckBox)Find(dialog, "K")).Checked = false;
                ListViewItem demo = ((ListView)Find(dialog, "p")).Items.Cast<ListViewItem>().First(item => item.Text == "demo");
                // what a click in the Readonly column does (iQX.PermissionListView.OnPermissionClick)
                ((RuleEntry)demo.Tag).Limit = iHO.ReadOnly;
                ((Button)Find(dialog, "H")).PerformClick();
            });
            Assert.Contains("reader", window.Rows("Ad"));
            window.Handler("OnSaveClick");

            string users = Path.Combine(window.Dir, "registry/LocalMachine/software/evdefen/evdefen sql broker/config/users/reader/values.xml");
            Assert.True(Wait(() => File.Exists(users)), "the user was not written");
            using (Process broker = window.Broker("demo"))
            {
                try
                {
                    Assert.True(Wait(() => Connects(window.Port)), "the broker did not listen");
                    using (var client = new Client(window.Port))
                    {
                        Assert.Equal(0, client.Login("reader", "pw", "db1")[0]);
                        Assert.Empty(client.Query("SELECT id, name FROM items"));
                        Assert.Equal(0xFF, client.Command(3, "INSERT INTO items (id, name) VALUES (1, 'one')")[0]);
                    }
                }
                finally
                {
                    BrokerStartTests.Terminate(broker);
                }
            }
        }

        [Fact]
        public void AUserRenamedInTheEditDialogKeepsNoPermissionUnderTheOldName()
        {
            window.Handler("OnAddUserClick", dialog =>
            {
                ((TextBox)Find(dialog, "d")).Text = "before";
                ((TextBox)Find(dialog, "R")).Text = "pw";
                ((Button)Find(dialog, "H")).PerformClick();
            });
            window.Select("Ad", "before");
            window.Handler("OnEditUserClick", dialog =>
            {
                ((TextBox)Find(dialog, "d")).Text = "after";
                ((Button)Find(dialog, "H")).PerformClick();
            });
            window.Handler("OnSaveClick");
            string privileges = Path.Combine(window.Dir, "registry/LocalMachine/software/evdefen/evdefen sql broker/config/services/demo/privileges/values.xml");
            Assert.True(Wait(() => File.Exists(privileges) && File.ReadAllText(privileges).Contains("\"after\"")), "the permission was not written");
            Assert.DoesNotContain("\"before\"", File.ReadAllText(privileges));
        }

        [Fact]
        public void StartingAServiceInProcessAnswersAMySqlClientAndStoppingClosesItsPort()
        {
            window.Select("AJ", "demo");
            window.Handler("OnStartServiceClick");
            Assert.True(Wait(() => Connects(window.Port)), window.OnUi(() => Find(window.Form, "Wv").Text));
            using (var client = new Client(window.Port))
            {
                client.ReadGreeting();
            }
            window.Select("AJ", "demo");
            window.Handler("OnStopServiceClick");
            Assert.True(Wait(() => !Connects(window.Port)), "the port is still open");
        }

        [Fact]
        public void ADeletedServiceIsGoneFromTheSettingsOnceSaved()
        {
            string old = Path.Combine(window.Dir, "registry/LocalMachine/software/evdefen/evdefen sql broker/config/services/old");
            window.Select("AJ", "old");
            window.Handler("OnDeleteServiceClick", dialog => dialog.Controls.OfType<Button>().First(button => button.Text.Replace("&", "") == "Yes").PerformClick());
            Assert.DoesNotContain("old", window.Rows("AJ"));
            window.Handler("OnSaveClick");
            Assert.True(Wait(() => !Directory.Exists(old)), "the service is still in the registry");
            Assert.Contains("demo", iQd.i().Read().Servers.Select(service => service.Name).ToArray());
        }

        [Fact]
        public void AnEmptyUserNameIsRefused()
        {
            bool applies = true;
            window.Handler("OnAddUserClick", dialog =>
            {
                ((TextBox)Find(dialog, "d")).Text = "";
                applies = ((Button)Find(dialog, "H")).Enabled;
                dialog.DialogResult = DialogResult.Cancel;
            });
            Assert.False(applies);
            Assert.DoesNotContain("", window.Rows("Ad"));
        }

        static Button ButtonOf(Form form, string text)
        {
            return form.Controls.Cast<Control>().Concat(form.Controls.Find("publicKeyTab", true).SelectMany(tab => tab.Controls.Cast<Control>())).OfType<Button>().First(button => button.Text.Replace("&", "") == text);
        }

        static string SshKeygen(string arguments)
        {
            var info = new ProcessStartInfo("ssh-keygen", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, output);
                return output;
            }
        }

        [Fact]
        public void ACertificateCreatedInThePickerLandsInItsPfxFileAndShowsItsPublicKey()
        {
            string pfx = Path.Combine(window.Dir, "server.pfx");
            IAsyncResult select = window.Begin("OnSelectCertificateClick");
            Form picker = window.Dialog("iQO");
            window.Later(() =>
            {
                picker.Controls.OfType<TextBox>().ElementAt(0).Text = pfx;
                picker.Controls.OfType<TextBox>().ElementAt(1).Text = "pfx-secret";
                ButtonOf(picker, "Create...").PerformClick();
            });
            Form create = window.Dialog("CreateCertificateForm");
            // no common name: refused with a message, the form stays open
            window.Later(() =>
            {
                Find(create, "organizationTextBox").Text = "Example";
                ((ComboBox)Find(create, "keySizeComboBox")).SelectedItem = "1024";
                ButtonOf(create, "Create").PerformClick();
            });
            Form refusal = window.Dialog("MessageBoxForm");
            window.Later(() => ButtonOf(refusal, "OK").PerformClick());
            Assert.True(Wait(() => window.OnUi(() => !refusal.Visible)));
            // the refused click's handler ends (DialogResult None) before the next click
            Thread.Sleep(500);
            Assert.True(window.OnUi(() => create.Visible));
            window.OnUi(() =>
            {
                Find(create, "commonNameTextBox").Text = "broker.example";
                ButtonOf(create, "Create").PerformClick();
                return 0;
            });
            // the picker takes the new certificate's subject once its PFX file is written
            Assert.True(Wait(() => window.OnUi(() => picker.Controls.OfType<TextBox>().ElementAt(2).Text).Contains("CN=broker.example")), "no certificate");
            X509Certificate2 loaded = new LNS(2, pfx, "pfx-secret", "*").Certificate();
            Assert.Contains("CN=broker.example", loaded.Subject);
            Assert.True(loaded.HasPrivateKey);

            window.Later(() => ButtonOf(picker, "Public Key...").PerformClick());
            Form publicKey = window.Dialog("PublicKeyForm");
            string[] shown = window.OnUi(() => new[] { "SSH2 Public Key", "OpenSSH Public Key", "X.509 Public Key" }.Select(format =>
            {
                ComboBox formats = (ComboBox)Find(publicKey, "formatComboBox");
                formats.SelectedIndex = formats.Items.IndexOf(format);
                return Find(publicKey, "publicKeyTextBox").Text;
            }).ToArray());
            window.OnUi(() => { publicKey.Close(); ButtonOf(picker, "OK").PerformClick(); return 0; });
            window.Form.EndInvoke(select);
            Assert.Contains("CN=broker.example", window.OnUi(() => Find(window.Form, "sz").Text));
            window.Handler("OnSaveClick");

            string openSsh = Path.Combine(window.Dir, "pubkey.pub");
            File.WriteAllText(openSsh, shown[1]);
            Assert.Contains("1024 ", SshKeygen("-l -f " + openSsh));
            string ssh2 = Path.Combine(window.Dir, "pubkey2.pub");
            File.WriteAllText(ssh2, shown[0]);
            Assert.StartsWith(shown[1], SshKeygen("-i -m RFC4716 -f " + ssh2));
            Assert.Equal(loaded.RawData, Convert.FromBase64String(shown[2].Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")));

            // the broker's next start serves the service "secure" over SSL with it (once the
            // registry has written the settings out)
            string general = Path.Combine(window.Dir, "registry/LocalMachine/software/evdefen/evdefen sql broker/config/values.xml");
            Assert.True(Wait(() => File.ReadAllText(general).Contains("SSLCertificateStore")), "the certificate was not written");
            using (Process broker = window.Broker("secure"))
            {
                try
                {
                    string started = ResourceMessages.Format("The service '{0}' started successfully.", "secure");
                    Assert.Contains(started, BrokerStartTests.Log(window.Dir, started));
                    using (var client = new Client(window.SecurePort))
                    {
                        client.ReadGreeting();
                        Assert.True((client.Capabilities & 2048) != 0, "the greeting offers no SSL");
                        // SSL request: the flags with CLIENT_SSL (2048), the maximum packet size, the character set
                        var request = new byte[32];
                        BitConverter.GetBytes(1 | 512 | 2048 | 32768 | 524288).CopyTo(request, 0);
                        BitConverter.GetBytes(16777216).CopyTo(request, 4);
                        request[8] = 33;
                        client.Write(request);
                        var ssl = new SslStream(client.stream, false, (sender, certificate, chain, errors) => true);
                        ssl.AuthenticateAsClient("broker.example");
                        Assert.Equal(loaded.RawData, ssl.RemoteCertificate.GetRawCertData());
                        client.stream = ssl;
                        Assert.Equal(0x00, client.Answer("test", "", "db1")[0]);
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
