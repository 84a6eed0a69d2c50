using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Xunit;
using syleto;
using Tests.Broker;
using Client = Tests.MySqlProtocol.SessionTests.Client;

namespace Tests.Logs
{
    public class LogTests
    {
        [Fact]
        public void AServiceWithItsOwnLogWritesItThereAtItsLevel()
        {
            string dir = BrokerStartTests.TempDir();
            string service = BrokerStartTests.Int("EnableLogs", 1) + BrokerStartTests.Str("LogFile", Path.Combine(dir, "demo.log"))
                + BrokerStartTests.Str("LogMode", "Info") + BrokerStartTests.Str("LogRotation", "None");
            int port = BrokerStartTests.Settings(dir, "", service);
            using (Process broker = BrokerStartTests.Start(dir, "demo"))
            {
                try
                {
                    string started = ResourceMessages.Format("The service '{0}' started successfully.", "demo");
                    Assert.Contains(started, BrokerStartTests.Log(dir, started));
                    using (var client = new Client(port))
                    {
                        Assert.Equal(0x00, client.Login("test", "", null)[0]);
                    }
                    string log = BrokerStartTests.Log(dir, "Disconnected: 127.0.0.1", 1, "demo.log");
                    Assert.Contains("Connected: 127.0.0.1", log);
                    // The packets are dumped in hex at Debug only: the login's "test\0" is absent.
                    Assert.DoesNotContain("74 65 73 74 00", log);
                    Assert.DoesNotContain("Connected:", File.ReadAllText(Path.Combine(dir, "broker.log")));
                }
                finally
                {
                    BrokerStartTests.Terminate(broker);
                }
            }
        }

        // None, Daily, Weekly (from Sunday), Monthly: a log file last written in the current period
        // goes on; one written before it is moved aside as name.yyyyMMdd.ext, its period's start.
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void ALogFileOfAnEarlierPeriodIsMovedAsideUnderThatPeriodsStart(int rotation)
        {
            DateTime now = DateTime.Now;
            DateTime start = rotation == 1 ? now.Date : rotation == 2 ? now.Date.AddDays(-(int)now.DayOfWeek) : rotation == 3 ? new DateTime(now.Year, now.Month, 1) : now.Date.AddYears(-1);
            DateTime previous = rotation == 1 ? start.AddDays(-1) : rotation == 2 ? start.AddDays(-7) : start.AddMonths(-1);
            string dir = BrokerStartTests.TempDir();
            string file = Path.Combine(dir, "broker.log");
            File.WriteAllText(file, "before" + Environment.NewLine);
            File.SetLastWriteTime(file, start);
            new LvA(file, 99, rotation).qM(2, null, "first");
            Assert.Single(Directory.GetFiles(dir));
            File.SetLastWriteTime(file, start.AddSeconds(-1));
            new LvA(file, 99, rotation).qM(2, null, "second");
            string log = File.ReadAllText(file);
            Assert.Contains("second", log);
            if (rotation == 0)
            {
                Assert.Contains("first", log);
                Assert.Single(Directory.GetFiles(dir));
                return;
            }
            Assert.DoesNotContain("first", log);
            string aside = Path.Combine(dir, "broker." + previous.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log");
            Assert.Contains("first", File.ReadAllText(aside));
            Assert.Equal(2, Directory.GetFiles(dir).Length);
        }
    }
}
