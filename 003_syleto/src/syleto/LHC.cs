using SQLBroker;
namespace syleto {
    using System;
    using System.Text;

    /// <summary>
    /// Writes the tokens of a TDS tabular result into a buffer: column metadata and values, DONE,
    /// DONEPROC and DONEINPROC, RETURNSTATUS, RETURNVALUE, TABNAME and COLINFO, and the tokens of a
    /// login answer (LOGINACK, ENVCHANGE, INFO, ERROR). The version argument is the TDS version the
    /// client logged in with.
    /// </summary>
    internal sealed class LHC {

        /// <summary>
        /// TDS 7.2, the first version with the MAX types, eight-byte row counts and four-byte user
        /// types.
        /// </summary>
        public const long cyy = 0x72090002L;

        /// <summary>
        /// TDS 7.3, the first version with the DATE, TIME and DATETIME2 types.
        /// </summary>
        public const long N = 0x730B0003L;

        /// <summary>
        /// Writes one column of COLMETADATA: user type, flags, type information, the table name
        /// for text columns, and the column name. Before TDS 7.2 an unbounded NVARCHAR is sent as
        /// NTEXT.
        /// </summary>
        public static void a(LQd buffer, long version, string[] tableName, string columnName, int userType, byte type, short maxLength, byte precision, byte scale, short flags, LQN collation) {
            if (type == 0xE7 && (ushort) maxLength == 65535 && version < cyy) {
                type = 0x63;
            }
            if (version >= cyy) {
                buffer.sA(userType);
            } else {
                buffer.sr(userType);
            }
            buffer.sr(flags);
            WriteTypeInfo(buffer, version, type, (ushort) maxLength, precision, scale, collation);
            if (type == 0x63 || type == 0x23 || type == 0x22) {
                string[] parts = tableName ?? new string[0];
                if (version >= cyy) {
                    buffer.sq(parts.Length);
                    foreach (string part in parts) {
                        WriteUsVarChar(buffer, part);
                    }
                } else {
                    WriteUsVarChar(buffer, string.Join(".", parts));
                }
            }
            WriteBVarChar(buffer, columnName);
        }

        /// <summary>
        /// Writes one value in the form its type takes in a ROW token or RETURNVALUE.
        /// </summary>
        public static void q(LQd buffer, long version, byte type, LQN collation, int maxLength, byte precision, byte scale, object value) {
            if (value is DBNull) {
                value = null;
            }
            switch (type) {
            case 0x30:
                buffer.sq(Convert.ToInt32(value));
                return;
            case 0x32:
                buffer.sq(Convert.ToBoolean(value) ? 1 : 0);
                return;
            case 0x34:
                buffer.sr(Convert.ToInt32(value));
                return;
            case 0x38:
                buffer.sA(Convert.ToInt32(value));
                return;
            case 0x7F:
                buffer.sI(Convert.ToInt64(value));
                return;
            case 0x3B:
                buffer.R(Convert.ToSingle(value));
                return;
            case 0x3E:
                buffer.g(Convert.ToDouble(value));
                return;
            case 0x3D:
                buffer.ss(LHJ.p(Convert.ToDateTime(value)));
                return;
            case 0x26:
                if (value == null) {
                    buffer.sq(0);
                    return;
                }
                buffer.sq(maxLength);
                if (maxLength == 1) {
                    buffer.sq(Convert.ToInt32(value));
                } else if (maxLength == 2) {
                    buffer.sr(Convert.ToInt32(value));
                } else if (maxLength == 4) {
                    buffer.sA(Convert.ToInt32(value));
                } else {
                    buffer.sI(Convert.ToInt64(value));
                }
                return;
            case 0x68:
                if (value == null) {
                    buffer.sq(0);
                    return;
                }
                buffer.sq(1);
                buffer.sq(ToBoolean(value) ? 1 : 0);
                return;
            case 0x6D:
                if (value == null) {
                    buffer.sq(0);
                    return;
                }
                buffer.sq(maxLength);
                if (maxLength == 4) {
                    buffer.R(Convert.ToSingle(value));
                } else {
                    buffer.g(Convert.ToDouble(value));
                }
                return;
            case 0x6A:
            case 0x6C:
                WriteDecimal(buffer, precision, scale, value);
                return;
            case 0x6F:
                if (value == null) {
                    buffer.sq(0);
                    return;
                }
                buffer.sq(8);
                buffer.ss(LHJ.p(ToDateTime(value)));
                return;
            case 0x2A:
                if (value == null) {
                    buffer.sq(0);
                    return;
                }
                byte[] dateTime = LHJ.V(ToDateTime(value), scale);
                buffer.sq(dateTime.Length);
                buffer.ss(dateTime);
                return;
            case 0x24:
                if (value == null) {
                    buffer.sq(0);
                    return;
                }
                buffer.sq(16);
                buffer.ss((value is Guid ? (Guid) value : new Guid(value.ToString())).ToByteArray());
                return;
            case 0xE7:
            case 0xEF:
                if ((maxLength == 65535 || maxLength == -1) && version < cyy) {
                    WriteText(buffer, value == null ? null : LHX.x.GetBytes(ToText(value)));
                    return;
                }
                WriteVariable(buffer, version, maxLength, value == null ? null : LHX.x.GetBytes(ToText(value)));
                return;
            case 0xA7:
            case 0xAF:
                WriteVariable(buffer, version, maxLength, value == null ? null : (collation ?? LHb.T(38735446068L)).i().GetBytes(ToText(value)));
                return;
            case 0xA5:
            case 0xAD:
                WriteVariable(buffer, version, maxLength, value == null ? null : ToBytes(value));
                return;
            case 0x63:
                WriteText(buffer, value == null ? null : LHX.x.GetBytes(ToText(value)));
                return;
            }
            throw new CodedReason(1, CommonResource.DataTypeCodeNotSupported(type));
        }

        /// <summary>
        /// DONE (253).
        /// </summary>
        public static void b(LQd buffer, long version, short status, short command, long count) {
            WriteDone(buffer, 0xFD, version, status, command, count);
        }

        /// <summary>
        /// DONEINPROC (255).
        /// </summary>
        public static void H(LQd buffer, long version, short status, short command, long count) {
            WriteDone(buffer, 0xFF, version, status, command, count);
        }

        /// <summary>
        /// DONEPROC (254).
        /// </summary>
        public static void l(LQd buffer, long version, short status, short command, long count) {
            WriteDone(buffer, 0xFE, version, status, command, count);
        }

        /// <summary>
        /// RETURNSTATUS (121) with the procedure's return value.
        /// </summary>
        public static void b(LQd buffer, int status) {
            buffer.sq(0x79);
            buffer.sA(status);
        }

        /// <summary>
        /// RETURNVALUE (172): an output parameter's ordinal, name, status, user type, flags, type
        /// and value.
        /// </summary>
        public static void B(LQd buffer, long version, int ordinal, string name, int status, int userType, int flags, LSN type, object value) {
            buffer.sq(0xAC);
            buffer.sr(ordinal);
            WriteBVarChar(buffer, name);
            buffer.sq(status);
            if (version >= cyy) {
                buffer.sA(userType);
            } else {
                buffer.sr(userType);
            }
            buffer.sr(flags);
            WriteTypeInfo(buffer, version, type.daf, (ushort) type.e, type.U, type.i, type.k);
            q(buffer, version, type.daf, type.k, (int) type.e, type.U, type.i, value);
        }

        /// <summary>
        /// TABNAME (164) naming one table by its parts.
        /// </summary>
        public static void m(LQd buffer, long version, string[] tableName) {
            LQd names = new LQd();
            if (version >= 0x71000000L) {
                names.sq(tableName.Length);
            }
            foreach (string part in tableName) {
                WriteUsVarChar(names, part);
            }
            byte[] data = names.y();
            buffer.sq(0xA4);
            buffer.sr(data.Length);
            buffer.ss(data);
        }

        /// <summary>
        /// Decodes two-byte little-endian characters.
        /// </summary>
        public static string m(byte[] data) {
            if (data == null) {
                return null;
            }
            return LHX.x.GetString(data);
        }

        /// <summary>
        /// COLINFO (165): each column of table 1 with its status byte.
        /// </summary>
        public static void C(LQd buffer, byte[] flags) {
            LQd info = new LQd();
            for (int index = 0; index < flags.Length; index++) {
                R(info, (byte) (index + 1), 1, flags[index]);
            }
            byte[] data = info.y();
            buffer.sq(0xA5);
            buffer.sr(data.Length);
            buffer.ss(data);
        }

        /// <summary>
        /// One COLINFO entry: column number, table number, status.
        /// </summary>
        public static void R(LQd info, byte column, int table, int status) {
            info.sq(column);
            info.sq(table);
            info.sq(status);
        }

        /// <summary>
        /// LOGINACK (173): interface 1 (SQL), the TDS version, the program name and version (its
        /// bytes major, minor, build high and low, as the int is stored little-endian).
        /// </summary>
        public static void p(LQd buffer, long version, string programName, int programVersion) {
            LQd data = new LQd();
            data.sq(1);
            data.sU((int) version);
            WriteBVarChar(data, programName);
            data.sA(programVersion);
            byte[] bytes = data.y();
            buffer.sq(0xAD);
            buffer.sr(bytes.Length);
            buffer.ss(bytes);
        }

        /// <summary>
        /// ENVCHANGE (227) with a new and an old value given as B_VARCHAR strings (database,
        /// language, packet size …).
        /// </summary>
        public static void J(LQd buffer, int type, string newValue, string oldValue) {
            LQd data = new LQd();
            data.sq(type);
            WriteBVarChar(data, newValue);
            WriteBVarChar(data, oldValue);
            byte[] bytes = data.y();
            buffer.sq(0xE3);
            buffer.sr(bytes.Length);
            buffer.ss(bytes);
        }

        /// <summary>
        /// ENVCHANGE (227) of type 7, the collation, given as its five bytes.
        /// </summary>
        public static void J(LQd buffer, LQN collation) {
            byte[] value = collation.C();
            buffer.sq(0xE3);
            buffer.sr(3 + value.Length);
            buffer.sq(7);
            buffer.sq(value.Length);
            buffer.ss(value);
            buffer.sq(0);
        }

        /// <summary>
        /// ERROR (170) or INFO (171): number, state, class, message, server and procedure names,
        /// line number.
        /// </summary>
        public static void d(LQd buffer, long version, bool error, int number, int state, int severity, string message, string server, string procedure, int line) {
            LQd data = new LQd();
            data.sA(number);
            data.sq(state);
            data.sq(severity);
            WriteUsVarChar(data, message ?? "");
            WriteBVarChar(data, server);
            WriteBVarChar(data, procedure);
            if (version >= cyy) {
                data.sA(line);
            } else {
                data.sr(line);
            }
            byte[] bytes = data.y();
            buffer.sq(error ? 0xAA : 0xAB);
            buffer.sr(bytes.Length);
            buffer.ss(bytes);
        }

        private static void WriteDone(LQd buffer, int token, long version, short status, short command, long count) {
            buffer.sq(token);
            buffer.sr(status);
            buffer.sr(command);
            if (version >= cyy) {
                buffer.sI(count);
            } else {
                buffer.sA((int) count);
            }
        }

        private static void WriteTypeInfo(LQd buffer, long version, byte type, ushort maxLength, byte precision, byte scale, LQN collation) {
            buffer.sq(type);
            switch (type) {
            case 0x26:
            case 0x68:
            case 0x6D:
            case 0x6E:
            case 0x6F:
            case 0x24:
                buffer.sq(maxLength);
                break;
            case 0x6A:
            case 0x6C:
                buffer.sq(17);
                buffer.sq(precision);
                buffer.sq(scale);
                break;
            case 0x29:
            case 0x2A:
            case 0x2B:
                buffer.sq(scale);
                break;
            case 0xE7:
            case 0xEF:
            case 0xA7:
            case 0xAF:
                buffer.sr(maxLength);
                if (version >= 0x71000000L) {
                    buffer.ss((collation ?? LHb.T(38735446068L)).C());
                }
                break;
            case 0xA5:
            case 0xAD:
                buffer.sr(maxLength);
                break;
            case 0x63:
                buffer.sA(0x7FFFFFFE);
                if (version >= 0x71000000L) {
                    buffer.ss((collation ?? LHb.T(38735446068L)).C());
                }
                break;
            }
        }

        /// <summary>
        /// A two-byte length and the bytes, 65535 marking NULL; with the MAX length (65535) on TDS
        /// 7.2 and later, the partially length-prefixed form: total length, one chunk, terminator.
        /// </summary>
        private static void WriteVariable(LQd buffer, long version, int maxLength, byte[] data) {
            bool unbounded = (maxLength == 65535 || maxLength == -1) && version >= cyy;
            if (unbounded) {
                if (data == null) {
                    buffer.sI(-1L);
                    return;
                }
                buffer.sI(data.Length);
                if (data.Length > 0) {
                    buffer.sA(data.Length);
                    buffer.ss(data);
                }
                buffer.sA(0);
                return;
            }
            if (data == null) {
                buffer.sr(65535);
                return;
            }
            if (maxLength > 0 && maxLength != 65535 && data.Length > maxLength) {
                byte[] cut = new byte[maxLength];
                Array.Copy(data, cut, maxLength);
                data = cut;
            }
            buffer.sr(data.Length);
            buffer.ss(data);
        }

        private static void WriteText(LQd buffer, byte[] data) {
            if (data == null) {
                buffer.sq(0);
                return;
            }
            buffer.sq(16);
            buffer.ss(new byte[16]);
            buffer.ss(new byte[8]);
            buffer.sA(data.Length);
            buffer.ss(data);
        }

        /// <summary>
        /// DECIMALN: length 17, sign byte (1 positive, 0 negative), 16 bytes of magnitude scaled
        /// to the column scale.
        /// </summary>
        private static void WriteDecimal(LQd buffer, byte precision, byte scale, object value) {
            if (value == null) {
                buffer.sq(0);
                return;
            }
            decimal number = Convert.ToDecimal(value);
            number = Math.Round(number, scale, MidpointRounding.AwayFromZero);
            decimal factor = 1m;
            for (int index = 0; index < scale; index++) {
                factor *= 10m;
            }
            decimal magnitude = Math.Abs(number) * factor;
            int[] bits = decimal.GetBits(decimal.Truncate(magnitude));
            buffer.sq(17);
            buffer.sq(number < 0 ? 0 : 1);
            buffer.sA(bits[0]);
            buffer.sA(bits[1]);
            buffer.sA(bits[2]);
            buffer.sA(0);
        }

        private static void WriteBVarChar(LQd buffer, string text) {
            string value = text ?? "";
            buffer.sq(value.Length);
            buffer.ss(LHX.x.GetBytes(value));
        }

        private static void WriteUsVarChar(LQd buffer, string text) {
            string value = text ?? "";
            buffer.sr(value.Length);
            buffer.ss(LHX.x.GetBytes(value));
        }

        private static bool ToBoolean(object value) {
            if (value is string) {
                string text = ((string) value).Trim();
                return text == "1" || ib.dk(text, "true");
            }
            return Convert.ToBoolean(value);
        }

        private static DateTime ToDateTime(object value) {
            if (value is DateTime) {
                return (DateTime) value;
            }
            return Convert.ToDateTime(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string ToText(object value) {
            if (value is byte[]) {
                return Encoding.UTF8.GetString((byte[]) value);
            }
            if (value is DateTime) {
                return ((DateTime) value).ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static byte[] ToBytes(object value) {
            if (value is byte[]) {
                return (byte[]) value;
            }
            return Encoding.UTF8.GetBytes(ToText(value));
        }
    }
}
