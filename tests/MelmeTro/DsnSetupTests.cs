using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.MelmeTro
{
    // Runs 002's Main as it is started (under Xvfb), against the ODBC setup stand-in of stubs/odbc.
    public class DsnSetupTests
    {
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));

        static string Run(string odbcSysIni, string userDsns = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "melmetro-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string userIni = Path.Combine(dir, "odbc.ini");
            if (userDsns != null) File.WriteAllText(userIni, userDsns);
            var info = new ProcessStartInfo("xvfb-run", "-a mono " + Path.Combine(AppContext.BaseDirectory, "MelmeTro.exe"))
            {
                UseShellExecute = false,
            };
            info.EnvironmentVariables["ODBCSYSINI"] = odbcSysIni ?? dir;
            info.EnvironmentVariables["ODBCINI"] = userIni;
            using (var process = Process.Start(info))
            {
                // A message box would keep the program open: it must end by itself.
                Assert.True(process.WaitForExit(60000), "MelmeTro did not end");
                Assert.Equal(0, process.ExitCode);
            }
            return File.Exists(userIni) ? File.ReadAllText(userIni) : null;
        }

        [Fact]
        public void MainWritesTheDsnWithItsDriverPathAndPlatform()
        {
            string ini = Run(Path.Combine(Root, "stubs/odbc/out"));
            Assert.Contains("[CData APIServer Source]", ini);
            Assert.Contains("Driver=" + Path.Combine(Root, "stubs/odbc/out/CData.ODBC.APIServer.dll"), ini);
            Assert.Contains("PLAT=AUTO", ini);
        }

        // a configure request keeps the keys that it is not given
        [Fact]
        public void AnExistingDsnKeepsItsUrlAndGainsThePlatform()
        {
            string ini = Run(Path.Combine(Root, "stubs/odbc/out"), "[CData APIServer Source]\nDriver=old\nUrl=http://127.0.0.1:8081/api.rsc/\n");
            Assert.Contains("Url=http://127.0.0.1:8081/api.rsc/", ini);
            Assert.Contains("PLAT=AUTO", ini);
            Assert.Contains("Driver=" + Path.Combine(Root, "stubs/odbc/out/CData.ODBC.APIServer.dll"), ini);
        }

        [Fact]
        public void AnUnregisteredDriverWritesNothingAndShowsNoBox()
        {
            Assert.Null(Run(null));
        }
    }
}
