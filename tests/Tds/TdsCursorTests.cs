using System.Data.SqlClient;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using syleto;
using Xunit;

namespace Tests.Tds
{
    // A server cursor (TdsServerCursor) opened, fetched and closed by RPC, as ODBC and OLE DB clients do it.
    // SqlClient uses no server cursors (it cannot read a fetch's rows, whose metadata came with
    // the open), so the test speaks TDS 7.1 itself.
    public class TdsCursorTests : IClassFixture<TdsService>
    {
        private readonly TdsService service;

        public TdsCursorTests(TdsService service)
        {
            this.service = service;
        }

        // sends one message and returns the answer's data
        static byte[] Exchange(NetworkStream stream, byte type, byte[] data)
        {
            byte[] packet = new byte[data.Length + 8];
            packet[0] = type;
            packet[1] = 1;
            packet[2] = (byte)(packet.Length >> 8);
            packet[3] = (byte)packet.Length;
            packet[6] = 1;
            data.CopyTo(packet, 8);
            stream.Write(packet, 0, packet.Length);
            MemoryStream answer = new MemoryStream();
            byte[] header = new byte[8];
            do
            {
                Read(stream, header);
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                Read(stream, body);
                answer.Write(body, 0, body.Length);
            }
            while ((header[1] & 1) == 0);
            return answer.ToArray();
        }

        static void Read(NetworkStream stream, byte[] buffer)
        {
            for (int count = 0; count < buffer.Length; )
            {
                int read = stream.Read(buffer, count, buffer.Length - count);
                Assert.True(read > 0);
                count += read;
            }
        }

        static byte[] Login()
        {
            string[] texts = { "host", "alice", "s3cret", "test", "server", "", "lib", "", "shop" };
            MemoryStream data = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(data);
            foreach (int value in new[] { 0, 0x71000001, 4096, 0, 1, 0, 0, 0, 0x409 })
            {
                writer.Write(value);
            }
            int offset = 36 + texts.Length * 4 + 6 + 8;
            foreach (string text in texts)
            {
                writer.Write((short)offset);
                writer.Write((short)text.Length);
                offset += text.Length * 2;
            }
            writer.Write(new byte[6 + 8]);
            foreach (string text in texts)
            {
                byte[] bytes = Encoding.Unicode.GetBytes(text);
                for (int index = 0; text == "s3cret" && index < bytes.Length; index++)
                {
                    bytes[index] = (byte)((bytes[index] << 4 | bytes[index] >> 4) ^ 0xA5);
                }
                writer.Write(bytes);
            }
            writer.Seek(0, SeekOrigin.Begin);
            writer.Write((int)data.Length);
            return data.ToArray();
        }

        // an RPC by procedure id with int parameters (null: an output without value) and texts;
        // a name given as "@name=" names the value after it
        static byte[] Rpc(int procedure, params object[] values)
        {
            MemoryStream data = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(data);
            writer.Write((ushort)0xFFFF);
            writer.Write((ushort)procedure);
            writer.Write((ushort)0);
            string name = "";
            foreach (object value in values)
            {
                if (value is string && ((string)value).EndsWith("="))
                {
                    name = ((string)value).TrimEnd('=');
                    continue;
                }
                writer.Write((byte)name.Length);
                writer.Write(Encoding.Unicode.GetBytes(name));
                name = "";
                if (value is string)
                {
                    byte[] text = Encoding.Unicode.GetBytes((string)value);
                    writer.Write(new byte[] { 0, 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 });
                    writer.Write((ushort)text.Length);
                    writer.Write(text);
                }
                else
                {
                    writer.Write(new byte[] { 1, 0x26, 4, (byte)(value == null ? 0 : 4) });
                    if (value != null)
                    {
                        writer.Write((int)value);
                    }
                }
            }
            return data.ToArray();
        }

        // the answer's text, single-byte or UTF-16
        static string Text(byte[] answer)
        {
            return Encoding.ASCII.GetString(answer).Replace("\0", "");
        }

        // logs in and opens a cursor over the first two items; the cursor's id
        static int Open(NetworkStream stream)
        {
            Assert.Contains("shop", Text(Exchange(stream, 0x10, Login())));
            string open = Text(Exchange(stream, 3, Rpc(2, null, "SELECT id, name FROM items WHERE id <= 2", 8, 1, null)));
            Assert.Contains("ROWSTAT", open);
            Assert.DoesNotContain("ink", open);
            // the id the service gave last (the test reads no RETURNVALUE token)
            return (int)typeof(TdsServerCursor).GetField("lastCursorId", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void ACursorOpensAndFetchesItsRows()
        {
            using (TcpClient client = new TcpClient("127.0.0.1", service.Port))
            {
                NetworkStream stream = client.GetStream();
                int id = Open(stream);
                // an absolute fetch (16) of up to 10 rows from row 1
                string rows = Text(Exchange(stream, 3, Rpc(7, id, 16, 1, 10)));
                Assert.Contains("pen", rows);
                Assert.Contains("ink", rows);
                Assert.DoesNotContain("Parameters are invalid", Text(Exchange(stream, 3, Rpc(9, id))));
            }
        }

        // sp_cursor: an update at the position of row 2 (33) changes that row only (its key, the
        // SQLite PRIMARY_KEY, makes the WHERE); it is sent when the cursor closes. The row read
        // ahead into the cache is not sent to the client: the reply is the update's alone
        [Fact]
        public void APositionedUpdateChangesItsRowOnly()
        {
            using (TdsService own = new TdsService())
            using (TcpClient client = new TcpClient("127.0.0.1", own.Port))
            {
                NetworkStream stream = client.GetStream();
                int id = Open(stream);
                Assert.DoesNotContain("ink", Text(Exchange(stream, 3, Rpc(1, id, 33, 2, "items", "@name=", "paper"))));
                Exchange(stream, 3, Rpc(9, id));
                client.Close();
                using (SqlConnection connection = own.Open("s3cret"))
                using (SqlCommand command = new SqlCommand("SELECT name FROM items WHERE id = 1", connection))
                {
                    Assert.Equal("pen", command.ExecuteScalar());
                    command.CommandText = "SELECT name FROM items WHERE id = 2";
                    Assert.Equal("paper", command.ExecuteScalar());
                }
            }
        }
    }
}
