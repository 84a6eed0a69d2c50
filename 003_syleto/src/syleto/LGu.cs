using System;
using System.Security.Cryptography;
using System.Text;
using dnZ;

namespace syleto
{
	/// <summary>
	///     Builds the packets of the MySQL client/server protocol (protocol version 10, 4.1 format)
	///     and reads the values of received ones.
	/// </summary>
	/// <remarks>
	///     Every builder returns complete packets: a 3-byte payload length, the sequence id, then the
	///     payload. Builders of several packets number them from the given sequence id on.
	/// </remarks>
	internal sealed class LGu {
		// the authentication plugin named in the greeting
		public static string F = "mysql_native_password";
		// capability flags: LONG_PASSWORD, FOUND_ROWS, LONG_FLAG, CONNECT_WITH_DB, PROTOCOL_41,
		// SECURE_CONNECTION, PLUGIN_AUTH
		private const int Capabilities = 1 | 2 | 4 | 8 | 512 | 32768 | 524288;
		private const int CapabilitySsl = 2048;
		private const int CapabilityTransactions = 8192;
		private const int StatusAutocommit = 2;
		private const int StatusMoreResults = 8;
		// utf8_general_ci
		private const int ServerCollation = 33;
		private static RandomNumberGenerator random = RandomNumberGenerator.Create();

		// public: the first 8 bytes of a new scramble
		public static byte[] i() {
			return NewScramble(8);
		}
		// public: the last 12 bytes of a new scramble
		public static byte[] C() {
			return NewScramble(12);
		}
		private static byte[] NewScramble(int length) {
			byte[] bytes = new byte[length];
			random.GetBytes(bytes);
			// printable, never NUL: the second part is sent NUL-terminated
			for (int index = 0; index < length; index++) {
				bytes[index] = (byte)(33 + bytes[index] % 94);
			}
			return bytes;
		}
		/// <summary>
		///     Builds the initial handshake (greeting) with the scramble in its two parts.
		/// </summary>
		public static byte[] J(byte sequence, int threadId, byte[] scramble1, byte[] scramble2, bool transactions, bool ssl) {
			int capabilities = Capabilities | (transactions ? CapabilityTransactions : 0) | (ssl ? CapabilitySsl : 0);
			LuO payload = new LuO();
			payload.sq(LvC.a);
			WriteNulString(payload, LvC.C, Encoding.ASCII);
			payload.sA(threadId);
			payload.ss(scramble1);
			payload.sq(0);
			payload.sr(capabilities);
			payload.sq(ServerCollation);
			payload.sr(StatusAutocommit);
			payload.sr(capabilities >> 16);
			payload.sq(scramble1.Length + scramble2.Length + 1);
			payload.ss(new byte[10]);
			payload.ss(scramble2);
			payload.sq(0);
			WriteNulString(payload, F, Encoding.ASCII);
			return Packet(sequence, payload);
		}
		/// <summary>
		///     Builds an OK packet.
		/// </summary>
		public static byte[] C(byte sequence, int affectedRows, int insertId, int warnings, string message, bool more, Encoding encoding) {
			LuO payload = new LuO();
			payload.sq(0);
			WriteLength(payload, affectedRows);
			WriteLength(payload, insertId);
			payload.sr(StatusAutocommit | (more ? StatusMoreResults : 0));
			payload.sr(warnings);
			if (message != null) {
				payload.ss(encoding.GetBytes(message));
			}
			return Packet(sequence, payload);
		}
		/// <summary>
		///     Builds an EOF packet.
		/// </summary>
		public static byte[] C(byte sequence, int warnings, int status, bool more) {
			LuO payload = new LuO();
			payload.sq(254);
			payload.sr(warnings);
			payload.sr(status | StatusAutocommit | (more ? StatusMoreResults : 0));
			return Packet(sequence, payload);
		}
		/// <summary>
		///     Builds an ERR packet.
		/// </summary>
		public static byte[] T(byte sequence, Lvp error, Encoding encoding) {
			LuO payload = new LuO();
			payload.sq(255);
			payload.sr(error.W());
			payload.ss(Encoding.ASCII.GetBytes("#" + error.X()));
			payload.ss(encoding.GetBytes(error.b() ?? ""));
			return Packet(sequence, payload);
		}
		/// <summary>
		///     Builds the header of a result set: the number of columns.
		/// </summary>
		public static byte[] H(byte sequence, int columnCount, byte[] extra) {
			LuO payload = new LuO();
			WriteLength(payload, columnCount);
			if (extra != null) {
				payload.ss(extra);
			}
			return Packet(sequence, payload);
		}
		/// <summary>
		///     Builds a column definition (4.1 format); a COM_FIELD_LIST answer also carries the
		///     default value, sent as NULL.
		/// </summary>
		public static byte[] e(byte sequence, LmZ field, string database, bool withDefault, Encoding encoding) {
			LuO payload = new LuO();
			K(payload, "def", encoding);
			K(payload, database ?? "", encoding);
			K(payload, field.C(), encoding);
			K(payload, field.T(), encoding);
			K(payload, field.K(), encoding);
			K(payload, field.m(), encoding);
			payload.sq(12);
			payload.sr(field.u());
			payload.sA(field.H());
			payload.sq(field.y());
			payload.sr(field.Q());
			payload.sq(field.l());
			payload.sr(0);
			if (withDefault) {
				payload.sq(251);
			}
			return Packet(sequence, payload);
		}
		/// <summary>
		///     Builds the answer of COM_FIELD_LIST: one column definition per field, then EOF.
		/// </summary>
		public static byte[] Q(byte sequence, LmJ fields, bool more, Encoding encoding) {
			LuO packets = new LuO();
			for (int index = 0; index < fields.x(); index++) {
				packets.ss(e(sequence++, fields.u(index), "", true, encoding));
			}
			packets.ss(C(sequence, 0, 0, more));
			return packets.MF();
		}
		/// <summary>
		///     Builds the answer of COM_STMT_PREPARE: the OK packet with the statement id, then the
		///     parameter and the column definitions, each list closed by EOF.
		/// </summary>
		public static byte[] p(byte sequence, Lmr statement, bool more, Encoding encoding) {
			LuO payload = new LuO();
			payload.sq(0);
			payload.sA(statement.C());
			payload.sr(statement.H());
			payload.sr(statement.b());
			payload.sq(0);
			payload.sr(0);
			LuO packets = new LuO();
			packets.ss(Packet(sequence++, payload));
			if (statement.b() > 0) {
				for (int index = 0; index < statement.b(); index++) {
					packets.ss(e(sequence++, statement.a(index), "", false, encoding));
				}
				packets.ss(C(sequence++, 0, 0, more));
			}
			if (statement.H() > 0) {
				for (int index = 0; index < statement.H(); index++) {
					packets.ss(e(sequence++, statement.x(index), "", false, encoding));
				}
				packets.ss(C(sequence++, 0, 0, more));
			}
			return packets.MF();
		}
		/// <summary>
		///     Builds a row of a result set: the current row of a streamed result (row -1) or the row at
		///     the index. A result of a prepared statement is sent in binary form, any other as text.
		/// </summary>
		public static byte[] R(byte sequence, LmC data, int row, Encoding encoding) {
			LuO payload = new LuO();
			int count = data.l();
			if (data.p()) {
				payload.sq(0);
				byte[] nulls = new byte[(count + 9) / 8];
				string[] values = new string[count];
				for (int column = 0; column < count; column++) {
					values[column] = data.J(row, column);
					if (values[column] == null) {
						nulls[(column + 2) / 8] |= (byte)(1 << (column + 2) % 8);
					}
				}
				payload.ss(nulls);
				for (int column = 0; column < count; column++) {
					if (values[column] != null) {
						SqlTypeConverter.WriteValue(data.V(column).y(), payload, encoding, values[column]);
					}
				}
			} else {
				for (int column = 0; column < count; column++) {
					string value = data.J(row, column);
					if (value == null) {
						payload.sq(251);
					} else {
						K(payload, value, encoding);
					}
				}
			}
			return Packet(sequence, payload);
		}
		/// <summary>
		///     Writes a length-encoded string.
		/// </summary>
		public static void K(Lup writer, string value, Encoding encoding) {
			byte[] bytes = encoding.GetBytes(value ?? "");
			WriteLength(writer, bytes.Length);
			writer.ss(bytes);
		}
		/// <summary>
		///     Reads a length-encoded string; null for the NULL marker.
		/// </summary>
		public static string R(LuJ reader, Encoding encoding) {
			long length = ReadLength(reader);
			if (length < 0) {
				return null;
			}
			return encoding.GetString(reader.DZ((int)length));
		}
		/// <summary>
		///     Reads a length-encoded integer.
		/// </summary>
		public static long C(Lur reader) {
			return ReadLength(reader);
		}
		/// <summary>
		///     Reads a NUL-terminated string (a terminator is as wide as the smallest character of the
		///     character set); the end of the packet also ends it.
		/// </summary>
		public static string N(Lur reader, Encoding encoding, int terminatorWidth) {
			LuO bytes = new LuO();
			while (reader.st()) {
				byte[] character = reader.DZ(Math.Max(1, terminatorWidth));
				if (Array.TrueForAll(character, b => b == 0)) {
					break;
				}
				bytes.ss(character);
			}
			return encoding.GetString(bytes.MF());
		}
		/// <summary>
		///     Tells whether a string the client sent is the name of an authentication plugin.
		/// </summary>
		public static bool b(string name) {
			return name != null && (name.EndsWith("_password") || name == "dialog" || name == "auth_gssapi_client" || name == "client_ed25519");
		}
		/// <summary>
		///     Gets the type code of the data-source layer (numbered as System.Data.DbType) for a
		///     MySQL field type.
		/// </summary>
		public static int b(int type, int length, bool unsigned, bool binary) {
			switch (type) {
			case 0:
			case 246:
				return 7;
			case 1:
				return unsigned ? 2 : 14;
			case 2:
			case 13:
				return unsigned ? 18 : 10;
			case 3:
			case 9:
				return unsigned ? 19 : 11;
			case 8:
				return unsigned ? 20 : 12;
			case 4:
				return 15;
			case 5:
				return 8;
			case 7:
			case 12:
				return 6;
			case 10:
				return 5;
			case 11:
				return 17;
			case 16:
				return 3;
			default:
				return binary ? 1 : 16;
			}
		}
		/// <summary>
		///     Gets the SQL type name of a MySQL field type.
		/// </summary>
		public static string l(int type, int length, bool unsigned, bool binary) {
			string name;
			switch (type) {
			case 0:
			case 246:
				return "DECIMAL";
			case 1:
				name = "TINYINT";
				break;
			case 2:
				name = "SMALLINT";
				break;
			case 3:
				name = "INT";
				break;
			case 9:
				name = "MEDIUMINT";
				break;
			case 8:
				name = "BIGINT";
				break;
			case 4:
				return "FLOAT";
			case 5:
				return "DOUBLE";
			case 7:
				return "TIMESTAMP";
			case 12:
				return "DATETIME";
			case 10:
				return "DATE";
			case 11:
				return "TIME";
			case 13:
				return "YEAR";
			case 16:
				return "BIT";
			case 249:
			case 250:
			case 251:
			case 252:
				return binary ? "BLOB" : "TEXT";
			case 254:
				return binary ? "BINARY" : "CHAR";
			default:
				return binary ? "VARBINARY" : "VARCHAR";
			}
			return unsigned ? name + " UNSIGNED" : name;
		}
		/// <summary>
		///     Reads the header of the first packet in the buffer: the payload length into slice[0] and
		///     the sequence id into slice[1]. A buffer shorter than a header gives a length that does not
		///     fit it yet.
		/// </summary>
		public static void f(byte[] buffer, int[] slice, long maxPacketSize) {
			if (buffer.Length < 4) {
				slice[0] = buffer.Length;
				slice[1] = 0;
				return;
			}
			slice[0] = buffer[0] | buffer[1] << 8 | buffer[2] << 16;
			slice[1] = buffer[3];
			if (maxPacketSize > 0 && slice[0] > maxPacketSize) {
				throw new LC("Protocol", ResourceMessages.Format("Got a packet bigger than 'max_allowed_packet' bytes."));
			}
		}
		private static long ReadLength(LuJ reader) {
			int first = reader.sv();
			switch (first) {
			case 251:
				return -1;
			case 252:
				return reader.sv() | reader.sv() << 8;
			case 253:
				return reader.sv() | reader.sv() << 8 | reader.sv() << 16;
			case 254: {
				long value = 0;
				for (int index = 0; index < 8; index++) {
					value |= (long)reader.sv() << 8 * index;
				}
				return value;
			}
			default:
				return first;
			}
		}
		private static void WriteLength(Lup writer, long value) {
			if (value < 251) {
				writer.sq((int)value);
			} else if (value < 65536) {
				writer.sq(252);
				writer.sr((int)value);
			} else if (value < 16777216) {
				writer.sq(253);
				writer.sr((int)value);
				writer.sq((int)(value >> 16));
			} else {
				writer.sq(254);
				writer.sI(value);
			}
		}
		private static void WriteNulString(Lup writer, string value, Encoding encoding) {
			writer.ss(encoding.GetBytes(value));
			writer.sq(0);
		}
		private static byte[] Packet(byte sequence, LuO payload) {
			byte[] body = payload.MF();
			byte[] packet = new byte[body.Length + 4];
			packet[0] = (byte)body.Length;
			packet[1] = (byte)(body.Length >> 8);
			packet[2] = (byte)(body.Length >> 16);
			packet[3] = sequence;
			Array.Copy(body, 0, packet, 4, body.Length);
			return packet;
		}
	}
}
