using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests.MySqlProtocol
{
    // A MySQL listener (MySqlServer) set up as the broker's engine factory sets it up, and a client that
    // speaks the wire protocol by hand: greeting, HandshakeResponse41, commands.
    public class SessionTests : IDisposable
    {
        readonly syleto.MySqlServer engine;
        readonly Thread pump;
        volatile bool running = true;
        internal readonly int port;
        internal const string Driver = "DriverType=ADO.NET;DriverName=Mono.Data.Sqlite";
        internal readonly string file = Path.Combine(Path.GetTempPath(), "mysql-" + Guid.NewGuid().ToString("N") + ".sqlite");

        public SessionTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var drivers = new syleto.Lvi();
            drivers.a(Driver, new syleto.LoggerFactory());
            var source = drivers.T(Driver, "Data Source=" + file, "MYSQL");
            source.II(new syleto.Qy("CREATE TABLE items (id INTEGER PRIMARY KEY, name TEXT)", null, syleto.Sb.X), null);
            source.II(syleto.Qy.J("INSERT INTO items (id, name) VALUES (1, 'one'), (2, 'three')"), null);
            drivers.l();
            engine = new syleto.MySqlServer(null);
            engine.IF("ListeningPort", port);
            engine.IU(Driver, new syleto.LoggerFactory());
            engine.qP("sales", "Data Source=" + file, Driver);
            engine.qP("hr", "DSN=none", "DriverType=ODBC");
            engine.IX("test", "secret");
            engine.qt("sales", "test", 31);
            engine.IX("reader", "");
            engine.qt("sales", "reader", 24);
            engine.Mt();
            pump = new Thread(() => { while (running) engine.Mv(); }) { IsBackground = true };
            pump.Start();
        }

        public void Dispose()
        {
            running = false;
            engine.ov();
            File.Delete(file);
        }

        internal sealed class Client : IDisposable
        {
            internal readonly TcpClient tcp;
            // a NetworkStream, or the SslStream a test wraps it in
            internal Stream stream;
            byte sequence;
            public byte[] Scramble;
            public int Capabilities;

            public Client(int port)
            {
                tcp = new TcpClient("127.0.0.1", port);
                tcp.ReceiveTimeout = 10000;
                stream = tcp.GetStream();
            }

            public byte[] Read()
            {
                byte[] header = ReadFully(4);
                if (header == null) return null;
                sequence = (byte)(header[3] + 1);
                return ReadFully(header[0] | header[1] << 8 | header[2] << 16);
            }

            byte[] ReadFully(int count)
            {
                var data = new byte[count];
                for (int done = 0; done < count;)
                {
                    int n = stream.Read(data, done, count - done);
                    if (n <= 0) return null;
                    done += n;
                }
                return data;
            }

            public void Write(byte[] payload)
            {
                var packet = new byte[payload.Length + 4];
                packet[0] = (byte)payload.Length;
                packet[1] = (byte)(payload.Length >> 8);
                packet[2] = (byte)(payload.Length >> 16);
                packet[3] = sequence;
                Array.Copy(payload, 0, packet, 4, payload.Length);
                stream.Write(packet, 0, packet.Length);
            }

            public byte[] Command(int code, string text)
            {
                sequence = 0;
                var body = Encoding.UTF8.GetBytes(text ?? "");
                var payload = new byte[body.Length + 1];
                payload[0] = (byte)code;
                Array.Copy(body, 0, payload, 1, body.Length);
                Write(payload);
                return Read();
            }

            public byte[] Execute(byte[] payload)
            {
                sequence = 0;
                Write(payload);
                return Read();
            }

            // greeting v10: protocol, version, thread id, scramble 8 + 12 bytes; the lower capability flags
            public void ReadGreeting()
            {
                byte[] g = Read();
                Assert.Equal(10, g[0]);
                int p = Array.IndexOf(g, (byte)0, 1) + 1 + 4;
                var first = new byte[8];
                Array.Copy(g, p, first, 0, 8);
                Capabilities = g[p + 9] | g[p + 10] << 8;
                p += 8 + 1 + 2 + 1 + 2 + 2 + 1 + 10;
                Scramble = new byte[20];
                Array.Copy(first, Scramble, 8);
                Array.Copy(g, p, Scramble, 8, 12);
            }

            public byte[] Login(string user, string password, string database)
            {
                ReadGreeting();
                return Answer(user, password, database);
            }

            // HandshakeResponse41 to the greeting read, and the server's reply
            public byte[] Answer(string user, string password, string database)
            {
                var m = new MemoryStream();
                int caps = 1 | 512 | 32768 | 524288 | (database != null ? 8 : 0);
                m.Write(BitConverter.GetBytes(caps), 0, 4);
                m.Write(BitConverter.GetBytes(16777216), 0, 4);
                m.WriteByte(33);
                m.Write(new byte[23], 0, 23);
                WriteNul(m, user);
                byte[] auth = NativePassword(password, Scramble);
                m.WriteByte((byte)auth.Length);
                m.Write(auth, 0, auth.Length);
                if (database != null) WriteNul(m, database);
                WriteNul(m, "mysql_native_password");
                Write(m.ToArray());
                return Read();
            }

            static void WriteNul(Stream m, string s)
            {
                var b = Encoding.UTF8.GetBytes(s);
                m.Write(b, 0, b.Length);
                m.WriteByte(0);
            }

            // SHA1(password) XOR SHA1(scramble + SHA1(SHA1(password)))
            static byte[] NativePassword(string password, byte[] scramble)
            {
                if (password.Length == 0) return new byte[0];
                using (var sha = SHA1.Create())
                {
                    byte[] stage1 = sha.ComputeHash(Encoding.UTF8.GetBytes(password));
                    byte[] stage2 = sha.ComputeHash(stage1);
                    var mix = new byte[scramble.Length + stage2.Length];
                    scramble.CopyTo(mix, 0);
                    stage2.CopyTo(mix, scramble.Length);
                    byte[] key = sha.ComputeHash(mix);
                    for (int i = 0; i < key.Length; i++) key[i] ^= stage1[i];
                    return key;
                }
            }

            // the rows of a text result set: header, column definitions, EOF, rows, EOF
            public string[][] Query(string sql)
            {
                byte[] first = Command(3, sql);
                Assert.True(first[0] != 0xFF, ErrorText(first));
                int columns = first[0];
                for (int i = 0; i < columns; i++) Read();
                Assert.Equal(0xFE, Read()[0]);
                var rows = new System.Collections.Generic.List<string[]>();
                for (byte[] row = Read(); row[0] != 0xFE || row.Length >= 9; row = Read())
                {
                    var values = new string[columns];
                    for (int i = 0, p = 0; i < columns; i++)
                    {
                        int length = row[p++];
                        if (length == 0xFB) continue;
                        values[i] = Encoding.UTF8.GetString(row, p, length);
                        p += length;
                    }
                    rows.Add(values);
                }
                return rows.ToArray();
            }

            public void Dispose()
            {
                tcp.Close();
            }
        }

        internal static string ErrorText(byte[] packet)
        {
            return packet[0] == 0xFF ? Encoding.UTF8.GetString(packet, 9, packet.Length - 9) : "";
        }

        static int ErrorCode(byte[] packet)
        {
            Assert.Equal(0xFF, packet[0]);
            return packet[1] | packet[2] << 8;
        }

        [Fact]
        public void LoginWithTheRightPasswordIsAccepted()
        {
            using (var client = new Client(port))
            {
                byte[] reply = client.Login("test", "secret", "sales");
                Assert.Equal(0x00, reply[0]);
                Assert.Equal(0x00, client.Command(14, null)[0]);
            }
        }

        [Fact]
        public void LoginWithAWrongPasswordIsAccessDenied()
        {
            using (var client = new Client(port))
            {
                byte[] reply = client.Login("test", "wrong", null);
                Assert.Equal(1045, ErrorCode(reply));
                Assert.Contains("Access denied", ErrorText(reply));
            }
        }

        [Fact]
        public void SelectOfASystemVariableAnswersItsValue()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", null)[0]);
                var rows = client.Query("select @@version_comment limit 1");
                Assert.Equal(EvdeFen.SQLBroker.ServerConst.SERVER_NAME, rows[0][0]);
            }
        }

        [Fact]
        public void SetNamesChangesTheSessionCharacterSet()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", null)[0]);
                Assert.Equal(0x00, client.Command(3, "SET NAMES latin1")[0]);
                Assert.Equal("latin1", client.Query("SELECT @@character_set_client")[0][0]);
                // the assignment after the charset is kept
                Assert.Equal(0x00, client.Command(3, "SET NAMES latin1, character_set_client = cp1250")[0]);
                Assert.Equal("cp1250", client.Query("SELECT @@character_set_client")[0][0]);
            }
        }

        [Fact]
        public void ShowDatabasesListsOnlyTheUsersDatabases()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", null)[0]);
                var rows = client.Query("SHOW DATABASES");
                Assert.Single(rows);
                Assert.Equal("sales", rows[0][0]);
            }
        }

        [Fact]
        public void UseOfAnUnknownDatabaseFails()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", null)[0]);
                Assert.Contains("Unknown database", ErrorText(client.Command(2, "nowhere")));
                Assert.Equal(0x00, client.Command(2, "sales")[0]);
            }
        }

        [Fact]
        public void SelectAnswersTheRowsOfTheDataSource()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", "sales")[0]);
                var rows = client.Query("SELECT id, name FROM items ORDER BY id");
                Assert.Equal(new[] { "1", "one" }, rows[0]);
                Assert.Equal(new[] { "2", "three" }, rows[1]);
                Assert.Equal(2, rows.Length);
            }
        }

        [Fact]
        public void DescribeListsTheColumnsOfATable()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", "sales")[0]);
                var rows = client.Query("DESCRIBE items");
                Assert.Equal(new[] { "id", "name" }, Array.ConvertAll(rows, row => row[0]));
            }
        }

        [Fact]
        public void PreparedStatementAnswersBinaryRows()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", "sales")[0]);
                byte[] ok = client.Command(22, "SELECT name FROM items WHERE id = ?");
                Assert.Equal(0x00, ok[0]);
                int id = BitConverter.ToInt32(ok, 1);
                Assert.Equal(1, ok[5] | ok[6] << 8);
                Assert.Equal(1, ok[7] | ok[8] << 8);
                for (int i = 0; i < 4; i++) client.Read();
                // COM_STMT_EXECUTE: id, flags, iteration count, NULL bitmap, types bound, one string
                var execute = new MemoryStream();
                execute.WriteByte(23);
                execute.Write(BitConverter.GetBytes(id), 0, 4);
                execute.Write(new byte[] { 0, 1, 0, 0, 0, 0, 1, 253, 0, 1, (byte)'2' }, 0, 11);
                byte[] header = client.Execute(execute.ToArray());
                Assert.Equal(1, header[0]);
                client.Read();
                Assert.Equal(0xFE, client.Read()[0]);
                byte[] row = client.Read();
                Assert.Equal(new byte[] { 0, 0, 5, (byte)'t', (byte)'h', (byte)'r', (byte)'e', (byte)'e' }, row);
                Assert.Equal(0xFE, client.Read()[0]);
            }
        }

        [Fact]
        public void LongDataBindsABlobParameterForOneExecuteAndTheTypesHoldForTheNext()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", "sales")[0]);
                byte[] ok = client.Command(22, "SELECT name FROM items WHERE name = ?");
                Assert.Equal(0x00, ok[0]);
                for (int i = 0; i < 4; i++) client.Read();
                // two COM_STMT_SEND_LONG_DATA (no answer: id, parameter 0, the bytes) and an execute
                // with the type BLOB and no value, in one write; then an execute with no types and the value "one"
                var packets = new MemoryStream();
                foreach (string part in new[] { "th", "ree" })
                {
                    packets.Write(new byte[] { (byte)(7 + part.Length), 0, 0, 0, 24 }, 0, 5);
                    packets.Write(ok, 1, 4);
                    packets.Write(new byte[] { 0, 0 }, 0, 2);
                    packets.Write(Encoding.UTF8.GetBytes(part), 0, part.Length);
                }
                foreach (byte[] rest in new[] { new byte[] { 0, 1, 0, 0, 0, 0, 1, 252, 0 }, new byte[] { 0, 1, 0, 0, 0, 0, 0, 3, (byte)'o', (byte)'n', (byte)'e' } })
                {
                    packets.Write(new byte[] { (byte)(5 + rest.Length), 0, 0, 0, 23 }, 0, 5);
                    packets.Write(ok, 1, 4);
                    packets.Write(rest, 0, rest.Length);
                    client.stream.Write(packets.ToArray(), 0, (int)packets.Length);
                    packets.SetLength(0);
                    Assert.Equal(1, client.Read()[0]);
                    client.Read();
                    Assert.Equal(0xFE, client.Read()[0]);
                    byte[] row = client.Read();
                    Assert.Equal(rest.Length == 9 ? "three" : "one", row[0] == 0 ? Encoding.UTF8.GetString(row, 3, row[2]) : "no row");
                    Assert.Equal(0xFE, client.Read()[0]);
                }
            }
        }

        [Fact]
        public void AReadOnlyUserMaySelectButNotInsert()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("reader", "", "sales")[0]);
                Assert.Equal(2, client.Query("SELECT id FROM items").Length);
                Assert.Equal(1045, ErrorCode(client.Command(3, "INSERT INTO items (id, name) VALUES (9, 'nine')")));
            }
        }

        [Fact]
        public void HelpAndCommitAreAcknowledged()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", null)[0]);
                Assert.Equal(0x00, client.Command(3, "COMMIT")[0]);
                Assert.Equal(0x00, client.Command(3, "HELP 'contents'")[0]);
            }
        }

        [Fact]
        public void SeveralStatementsInOneQueryEachAnswerUntilOneFails()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", "sales")[0]);
                byte[] first = client.Command(3, "INSERT INTO items (id, name) VALUES (7, 'seven'); INSERT INTO items (id, name) VALUES (8, 'eight')");
                // OK: 0, affected rows, insert id, status (8 = more results)
                Assert.Equal(new byte[] { 0, 1 }, new[] { first[0], first[1] });
                Assert.Equal(8, first[3] & 8);
                Assert.Equal(0x00, client.Read()[0]);
                // the statement after a failing one is not run
                Assert.Equal(0x00, client.Command(3, "INSERT INTO items (id, name) VALUES (9, 'nine'); SELECT * FROM nowhere; INSERT INTO items (id, name) VALUES (10, 'ten')")[0]);
                Assert.Equal(0xFF, client.Read()[0]);
                Assert.Equal(new[] { "7", "8", "9" }, Array.ConvertAll(client.Query("SELECT id FROM items WHERE id > 6 ORDER BY id"), row => row[0]));
            }
        }

        [Fact]
        public void StatementsThatDoNotParseAreRefused()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", null)[0]);
                Assert.Contains("Syntax error", ErrorText(client.Command(3, "USE sales extra")));
                Assert.Equal(0x00, client.Command(3, "USE sales")[0]);
                // COM_STMT_PREPARE of a SHOW with an unknown word
                Assert.Contains("syntax", ErrorText(client.Command(22, "SHOW NOTHING")));
            }
        }

        [Fact]
        public void ResultsComeInTheCharacterSetOfCharacterSetResults()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", "sales")[0]);
                Assert.Equal(0x00, client.Command(3, "SET NAMES utf8")[0]);
                Assert.Equal(0x00, client.Command(3, "INSERT INTO items (id, name) VALUES (5, '\u00e9')")[0]);
                Assert.Equal(0x00, client.Command(3, "SET character_set_results = latin1")[0]);
                Assert.Equal(1, client.Command(3, "SELECT name FROM items WHERE id = 5")[0]);
                client.Read();
                client.Read();
                Assert.Equal(new byte[] { 1, 0xE9 }, client.Read());
            }
        }

        [Fact]
        public void APacketOverTheLimitIsRefusedAndTheNextCommandAnswered()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", null)[0]);
                // a header of 16 MB, over max_allowed_packet (4 MB)
                client.stream.Write(new byte[] { 0xFF, 0xFF, 0xFF, 0, 3, (byte)'x' }, 0, 6);
                Assert.Contains("max_allowed_packet", ErrorText(client.Read()));
                Assert.Equal(0x00, client.Command(14, null)[0]);
            }
        }

        [Fact]
        public void AClientResetBeforeItsReplyLeavesTheServerAnsweringOthers()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", "sales")[0]);
                // a query and a ping in one write, then a reset: the reply cannot be sent, the ping waits
                client.tcp.LingerState = new LingerOption(true, 0);
                byte[] query = Encoding.UTF8.GetBytes("\u0003SELECT id, name FROM items");
                var both = new MemoryStream();
                both.Write(new byte[] { (byte)query.Length, 0, 0, 0 }, 0, 4);
                both.Write(query, 0, query.Length);
                both.Write(new byte[] { 1, 0, 0, 0, 14 }, 0, 5);
                client.stream.Write(both.ToArray(), 0, (int)both.Length);
            }
            using (var other = new Client(port))
            {
                Assert.Equal(0x00, other.Login("test", "secret", "sales")[0]);
            }
        }

        [Fact]
        public void QuitClosesTheConnection()
        {
            using (var client = new Client(port))
            {
                Assert.Equal(0x00, client.Login("test", "secret", null)[0]);
                Assert.Null(client.Command(1, null));
            }
        }
    }
}
