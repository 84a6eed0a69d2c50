using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using syleto;
using Tests.Broker;
using Tests.Ssl;
using Xunit;

namespace Tests.Tds
{
    // A TDS service with a certificate: the client's login goes over TLS inside the TDS
    // PRELOGIN exchange (LCd), the rest of the connection is plain.
    public class TdsTlsTests
    {
        static LNS Certificate()
        {
            string dir = BrokerStartTests.TempDir();
            // Mono reads only the legacy PKCS#12 encryption.
            SslTests.Openssl(dir, "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 2 -subj /CN=localhost");
            SslTests.Openssl(dir, "pkcs12 -export -legacy -in cert.pem -inkey key.pem -out broker.pfx -passout pass:");
            return new LNS(2, Path.Combine(dir, "broker.pfx"), "", "*");
        }

        // relays one connection from a port of its own to the service, keeping what the client sends
        static int Relay(int port, MemoryStream sent)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (TcpClient server = new TcpClient("127.0.0.1", port))
                {
                    listener.Stop();
                    new Thread(() => Copy(server.GetStream(), client.GetStream(), null)) { IsBackground = true }.Start();
                    Copy(client.GetStream(), server.GetStream(), sent);
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        static void Copy(Stream from, Stream to, MemoryStream copy)
        {
            byte[] buffer = new byte[8192];
            int count;
            try
            {
                while ((count = from.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (copy != null)
                    {
                        lock (copy) copy.Write(buffer, 0, count);
                    }
                    to.Write(buffer, 0, count);
                }
            }
            catch (IOException)
            {
            }
        }

        [Fact]
        public void TheLoginIsEncryptedAndTheSessionRuns()
        {
            using (TdsService service = new TdsService(Certificate()))
            {
                MemoryStream sent = new MemoryStream();
                int port = Relay(service.Port, sent);
                using (SqlConnection connection = new SqlConnection("Server=127.0.0.1," + port + ";Database=shop;User Id=alice;Password=s3cret;Pooling=false;Connect Timeout=10"))
                {
                    connection.Open();
                    using (SqlCommand command = new SqlCommand("SELECT name FROM items WHERE id = 2", connection))
                    {
                        Assert.Equal("ink", command.ExecuteScalar());
                    }
                }
                lock (sent)
                {
                    // the bytes in hex, so that a text is found only where it starts at a byte
                    string bytes = BitConverter.ToString(sent.ToArray());
                    Assert.Contains(BitConverter.ToString(Encoding.Unicode.GetBytes("SELECT name")), bytes);
                    Assert.DoesNotContain(BitConverter.ToString(Encoding.Unicode.GetBytes("alice")), bytes);
                }
            }
        }
    }
}
