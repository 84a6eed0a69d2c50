using System;
using System.Text;
using syleto;

namespace dnZ
{
	/// <summary>
	///     Represents a command packet sent by a MySQL client after the login.
	/// </summary>
	/// <remarks>
	///     The packet is read with its 4-byte header: command byte, then the text of COM_QUERY,
	///     COM_INIT_DB, COM_FIELD_LIST and COM_STMT_PREPARE, or the statement id (and parameter id)
	///     followed by the remaining bytes of the COM_STMT_* commands.
	/// </remarks>
	internal sealed class LvS {
		private static readonly string[] names = new string[] {
			"COM_SLEEP", "COM_QUIT", "COM_INIT_DB", "COM_QUERY", "COM_FIELD_LIST", "COM_CREATE_DB", "COM_DROP_DB", "COM_REFRESH",
			"COM_SHUTDOWN", "COM_STATISTICS", "COM_PROCESS_INFO", "COM_CONNECT", "COM_PROCESS_KILL", "COM_DEBUG", "COM_PING", "COM_TIME",
			"COM_DELAYED_INSERT", "COM_CHANGE_USER", "COM_BINLOG_DUMP", "COM_TABLE_DUMP", "COM_CONNECT_OUT", "COM_REGISTER_SLAVE", "COM_STMT_PREPARE", "COM_STMT_EXECUTE",
			"COM_STMT_SEND_LONG_DATA", "COM_STMT_CLOSE", "COM_STMT_RESET", "COM_SET_OPTION", "COM_STMT_FETCH"
		};
		// attributes
		private int command;
		private string text;
		private long statementId;
		private long parameterId;
		private byte[] data;
		// constructors
		private LvS(int code) {
			command = code;
		}
		/// <summary>
		///     Parses a command packet (header included); null for a packet without a command byte.
		/// </summary>
		public static LvS u(byte[] packet, Encoding encoding) {
			if (packet == null || packet.Length < 5) {
				return null;
			}
			Lur reader = new Lur(packet);
			reader.sn();
			reader.sv();
			LvS result = new LvS(reader.sv());
			int offset = 5;
			switch (result.command) {
			case 2:
			case 3:
			case 22:
				result.text = encoding.GetString(packet, offset, packet.Length - offset);
				break;
			case 4: {
				// the table name ends with a NUL, a column wildcard may follow
				int end = Array.IndexOf(packet, (byte)0, offset);
				if (end < 0) {
					end = packet.Length;
				}
				result.text = encoding.GetString(packet, offset, end - offset);
				break;
			}
			case 23:
			case 25:
			case 26:
				result.statementId = (uint)reader.sB();
				result.data = reader.DZ(packet.Length - 9);
				break;
			case 24:
				result.statementId = (uint)reader.sB();
				result.parameterId = reader.sk();
				result.data = reader.DZ(packet.Length - 11);
				break;
			default:
				result.data = reader.DZ(packet.Length - offset);
				break;
			}
			return result;
		}
		/// <summary>
		///     Gets the name of a command code, for the log.
		/// </summary>
		public static string i(int code) {
			if (code > -1 && code < names.Length) {
				return names[code];
			}
			return "COM_" + code;
		}
		// properties
		public int C() {
			return command;
		}
		public string Q() {
			return text;
		}
		public long l() {
			return statementId;
		}
		public long b() {
			return parameterId;
		}
		public byte[] p() {
			return data;
		}
	}
}
