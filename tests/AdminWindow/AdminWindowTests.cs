using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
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
        internal iQN Form;
        readonly Process xvfb;

        public AdminWindow()
        {
            int display = Enumerable.Range(80, 100).First(n => !File.Exists("/tmp/.X11-unix/X" + n) && !File.Exists("/tmp/.X" + n + "-lock"));
            xvfb = Process.Start(new ProcessStartInfo("Xvfb", ":" + display + " -screen 0 1024x768x24 -nolisten tcp") { UseShellExecute = false });
            for (int i = 0; i < 100 && !File.Exists("/tmp/.X11-unix/X" + display); i++) Thread.Sleep(100);
            Environment.SetEnvironmentVariable("DISPLAY", ":" + display);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));

            const string driver = "DriverType=ADO.NET;DriverName=Mono.Data.Sqlite";
            string file = Path.Combine(Dir, "db1.sqlite");
            string config = Path.Combine(Dir, "registry/LocalMachine/software/evdefen/evdefen sql broker/config");
            Values(config, Int("RunAsService", 0) + Int("EnableLogs", 1) + Str("LogFile", Path.Combine(Dir, "broker.log")) + Str("LogMode", "Info") + Str("LogRotation", "None"));
            Values(config + "/services/demo", Str("Name", "demo") + Str("ServiceType", "MYSQL") + Str("LocalHost", "127.0.0.1") + Int("LocalPort", Port) + Int("StartupType", 1) + Int("EnableSSL", 0) + Int("ExposeOnGateway", 0));
            Values(config + "/services/demo/databases/db1", Str("Name", "db1") + Str("Driver", driver) + Str("ConnectionString", "Data Source=" + file));
            Values(config + "/services/demo/privileges", Str("test", "Full"));
            Values(config + "/services/old", Str("Name", "old") + Str("ServiceType", "MYSQL") + Str("LocalHost", "127.0.0.1") + Int("LocalPort", FreePort()) + Int("StartupType", 1) + Int("EnableSSL", 0) + Int("ExposeOnGateway", 0));
            Values(config + "/users/test", Str("Name", "test") + Str("Password", "") + Int("IsAdministrator", 0));
            var drivers = new Lvi();
            drivers.a(driver, new LoggerFactory());
            drivers.T(driver, "Data Source=" + file, "MYSQL").II(new Qy("CREATE TABLE items (id INTEGER PRIMARY KEY, name TEXT)", null, Sb.X), null);
            drivers.l();

            var ready = new ManualResetEvent(false);
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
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

        public void Dispose()
        {
            try
            {
                Handler("OnStopClick");
                OnUi(() => { Form.Dispose(); return 0; });
            }
            finally
            {
                xvfb.Kill();
            }
        }
    }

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

        [Fact(Skip = "Save ends in ServiceOperations.GetBrokerWinServices, which throws under Mono until the svc stand-in lands")]
        public void AUserAddedReadOnlyAndSavedIsReadByTheBrokersNextStart()
        {
            window.Handler("OnAddUserClick", dialog =>
            {
                ((TextBox)Find(dialog, "d")).Text = "reader";
                ((TextBox)Find(dialog, "R")).Text = "pw";
                ListViewItem demo = ((ListView)Find(dialog, "p")).Items.Cast<ListViewItem>().First(item => item.Text == "demo");
                // what a click in the Readonly column does (iQX.PermissionListView.OnPermissionClick)
                ((RuleEntry)demo.Tag).I = iHO.ReadOnly;
                ((Button)Find(dialog, "H")).PerformClick();
            });
            Assert.Contains("reader", window.Rows("Ad"));
            window.Handler("OnSaveClick");

            string users = Path.Combine(window.Dir, "registry/LocalMachine/software/evdefen/evdefen sql broker/config/users/reader/values.xml");
            Assert.True(Wait(() => File.Exists(users)), "the user was not written");
            var info = new ProcessStartInfo("mono-service", "--no-daemon -l:" + Path.Combine(window.Dir, "broker.lock") + " -d:" + window.Dir + " " + Path.Combine(AppContext.BaseDirectory, "SQLBroker.exe") + " --start-service demo") { UseShellExecute = false };
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(window.Dir, "registry");
            using (Process broker = Process.Start(info))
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
                    Process.Start("kill", "-TERM " + broker.Id).WaitForExit();
                    broker.WaitForExit(30000);
                }
            }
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

        [Fact(Skip = "Save ends in ServiceOperations.GetBrokerWinServices, which throws under Mono until the svc stand-in lands")]
        public void ADeletedServiceIsGoneFromTheSettingsOnceSaved()
        {
            string old = Path.Combine(window.Dir, "registry/LocalMachine/software/evdefen/evdefen sql broker/config/services/old");
            window.Select("AJ", "old");
            window.Handler("OnDeleteServiceClick", dialog => dialog.Controls.OfType<Button>().First(button => button.Text.Replace("&", "") == "Yes").PerformClick());
            Assert.DoesNotContain("old", window.Rows("AJ"));
            window.Handler("OnSaveClick");
            Assert.True(Wait(() => !Directory.Exists(old)), "the service is still in the registry");
            Assert.Contains("demo", iQd.i().C().a.Select(service => service.X).ToArray());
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
    }
}
