using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.ODataStub
{
    // Runs the OData stand-in for the API Server (stubs/odata, built with the tests) on a free loopback
    // port for the tests of a class (IClassFixture<ODataStubServer>); Dispose ends it. Each start has
    // the stand-in's own data afresh.
    public class ODataStubServer : IDisposable
    {
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        // The service root, with its closing "/": http://127.0.0.1:PORT/api.rsc/
        public string BaseUrl { get; }

        public ODataStubServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string origin = "http://127.0.0.1:" + port;
            BaseUrl = origin + "/api.rsc/";
            string dll = Path.Combine(Root, "stubs/odata/bin/Debug/net10.0/ODataStub.dll");
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls " + origin)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            process = Process.Start(info);
            process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            DateTime deadline = DateTime.UtcNow.AddSeconds(60);
            while (!Answers())
            {
                if (process.HasExited || DateTime.UtcNow > deadline)
                {
                    Dispose();
                    lock (output)
                        throw new InvalidOperationException("The OData stand-in did not answer at " + BaseUrl + ":\n" + output);
                }
                Thread.Sleep(200);
            }
        }

        bool Answers()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(BaseUrl);
                request.Proxy = null;
                request.Timeout = 5000;
                using (var response = (HttpWebResponse)request.GetResponse())
                    return response.StatusCode == HttpStatusCode.OK;
            }
            catch (WebException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
            process.Dispose();
        }
    }
}
