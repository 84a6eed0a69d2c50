/*
 * Decodes column values and strings from a byte stream laid out as in the TDS protocol, with one
 * static method per data type. Most methods read a length prefix first, map its null marker to
 * null, and pick a width from that length. Values come back boxed as CLR types such as short,
 * bool, decimal, DateTime or byte[], and types without a decoder throw CodedReason. Most readers
 * catch any exception and rethrow a plain Exception built by ib.jW, so a CodedReason thrown inside
 * those try blocks reaches callers as a plain Exception. Cx assembles chunked values, and the
 * small helpers at the end read lengths and length-prefixed strings.
 */
using SQLBroker;
using System;

namespace syleto {
    internal class LHp {
        /// <summary>
        /// reader.O() comes first and reader.a() runs in finally, so the two calls stay paired even
        /// when d or DZ throws. A length of zero or less returns null without touching the reader.
        /// </summary>
        public static byte[] J(LHT reader, int position, int length) {
            if (length <= 0) {
                return null;
            }
            reader.O();
            try {
                reader.d(position);
                return reader.DZ(length);
            } finally {
                reader.a();
            }
        }

        /// <summary>
        /// Same bracketing as J, but N is handed twice the length, e.g. 6 for a length of 3.
        /// </summary>
        public static string i(LHT reader, int position, int length) {
            if (length <= 0) {
                return null;
            }
            reader.O();
            try {
                reader.d(position);
                return reader.N(length * 2);
            } finally {
                reader.a();
            }
        }

        /// <summary>
        /// Like i, except that the doubled count goes to DZ and the bytes pass through LHC.m.
        /// </summary>
        public static string a(LHT reader, int position, int length) {
            if (length <= 0) {
                return null;
            }
            reader.O();
            try {
                reader.d(position);
                return LHC.m(reader.DZ(length * 2));
            } finally {
                reader.a();
            }
        }

        public static object i(Lur reader) {
            throw new Exception(CommonResource.DataTypeNotSupported("NULLTYPE"));
        }

        public static object C(Lur reader) {
            try {
                return (short)reader.sv();
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object E(Lur reader) {
            try {
                // Only the lowest bit decides: values 1 and 3 give true, and 2 gives false.
                return (1 & reader.sv()) > 0;
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object f(Lur reader) {
            try {
                return (short)reader.sk();
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object W(Lur reader) {
            try {
                return reader.sB();
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object O(Lur reader) {
            try {
                // Four units are read and dropped, and the result is null whatever they hold.
                reader.DZ(4);
                return null;
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object p(Lur reader) {
            try {
                return (float)reader.se();
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object K(Lur reader) {
            return ReadMoney(reader, 8);
        }

        /// <summary>
        /// Fixed eight-unit value handed to LHJ.b; CW reuses the same call for its length-8 case.
        /// </summary>
        public static object b(Lur reader) {
            try {
                byte[] bytes = reader.DZ(8);
                DateTime value = LHJ.b(bytes);
                return value;
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object x(Lur reader) {
            try {
                return (double)reader.sZ();
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object Ci(Lur reader) {
            return ReadMoney(reader, 4);
        }

        public static object CC(Lur reader) {
            try {
                return reader.sh();
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// A length of 0 marks null and 16 is the only accepted width. Any other length raises
        /// CodedReason 20, which the catch below turns into a plain Exception.
        /// </summary>
        public static object CE(Lur reader) {
            try {
                int length = reader.sv();
                if (length == 0) {
                    return null;
                }
                if (length == 16) {
                    byte[] bytes = reader.DZ(length);
                    return LHJ.y(bytes);
                }
                throw new CodedReason(20, CommonResource.InvalidLengthForType(length, "GUIDTYPE"));
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// The boxed type follows the length: 1 gives byte, 2 gives short, 4 gives what sB returns,
        /// 8 gives what sh returns, and 0 means null.
        /// </summary>
        public static object Ch(Lur reader) {
            try {
                int length = reader.sv();
                if (length == 0) {
                    return null;
                }
                if (length == 1) {
                    return (byte)reader.sv();
                }
                if (length == 2) {
                    return (short)reader.sk();
                }
                if (length == 4) {
                    return reader.sB();
                }
                if (length == 8) {
                    return reader.sh();
                }
                throw new CodedReason(1, CommonResource.DataTypeNotSupported("INT(" + length + ")"));
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// Throws unconditionally, and the catch rewraps the CodedReason, so callers get a plain
        /// Exception.
        /// </summary>
        public static object Cf(Lur reader) {
            try {
                throw new CodedReason(20, CommonResource.DataTypeNotSupported("DECIMALTYPE and NUMERICTYPE"));
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// Only length 1 carries a value, taken from its lowest bit; 0 means null.
        /// </summary>
        public static object Cs(Lur reader) {
            try {
                int length = reader.sv();
                if (length == 0) {
                    return null;
                }
                if (length == 1) {
                    return (reader.sv() & 1) > 0;
                }
                throw new CodedReason(1, CommonResource.DataTypeNotSupported("BIT(" + length + ")"));
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// The length counts a sign value plus one to four 32-bit words of the unscaled integer,
        /// low word first, giving 5, 9, 13 or 17. A sign of 0 makes the result negative. Example:
        /// length 5, sign 1, word 12345 and scale 2 give 123.45. This method has no catch, so
        /// OverflowException and CodedReason reach the caller unchanged.
        /// </summary>
        public static object H(Lur reader, short precision, short scale) {
            int length = reader.sv();
            if (length == 0) {
                return null;
            }
            if (length == 5) {
                int sign = reader.sv();
                int low = reader.sB();
                // The scale is cast to byte, and the System.Decimal constructor rejects scales
                // above 28.
                return new decimal(low, 0, 0, sign == 0, (byte)scale);
            }
            if (length == 9) {
                int sign = reader.sv();
                int low = reader.sB();
                int mid = reader.sB();
                return new decimal(low, mid, 0, sign == 0, (byte)scale);
            }
            if (length == 13 || length == 17) {
                int sign = reader.sv();
                int low = reader.sB();
                int mid = reader.sB();
                int high = reader.sB();
                // System.Decimal holds only 96 bits, so a length-17 value needs a zero fourth
                // word; anything else throws OverflowException.
                if (length == 17) {
                    int extra = reader.sB();
                    if (extra != 0) {
                        throw new OverflowException();
                    }
                }
                return new decimal(low, mid, high, sign == 0, (byte)scale);
            }
            throw new CodedReason(1, CommonResource.DataTypeNotSupported("DECIMALN(" + precision + ", " + scale + ")VARLEN: " + length));
        }

        /// <summary>
        /// Length 4 yields float, 8 yields double and 0 yields null.
        /// </summary>
        public static object CD(Lur reader) {
            try {
                int length = reader.sv();
                if (length == 0) {
                    return null;
                }
                if (length == 4) {
                    return (float)reader.se();
                }
                if (length == 8) {
                    return (double)reader.sZ();
                }
                throw new CodedReason(1, CommonResource.DataTypeNotSupported("FLTN() VARLEN: " + length));
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// Unlike K and Ci, the width comes from the stream, so a stored 0 reaches ReadMoney and
        /// yields null.
        /// </summary>
        public static object Cn(Lur reader) {
            int length = reader.sv();
            return ReadMoney(reader, length);
        }

        /// <summary>
        /// Money is an integer count of ten-thousandths, so each branch builds a decimal with scale
        /// 4 from a magnitude and a sign flag. A length other than 0, 4 or 8 falls through to the
        /// CodedReason after the try, which escapes unwrapped.
        /// </summary>
        private static object ReadMoney(Lur reader, int length) {
            try {
                if (length == 0) {
                    return null;
                }
                if (length == 4) {
                    int value = reader.sB();
                    // Widening to long before Math.Abs keeps int.MinValue from overflowing.
                    // -2147483648 becomes 2147483648, and in the default unchecked context its
                    // cast back to int keeps the bit pattern that the decimal constructor reads as
                    // unsigned, giving -214748.3648. A plainer case: -12345 gives -1.2345.
                    long magnitude = Math.Abs((long)value);
                    return new decimal((int)magnitude, 0, 0, value < 0, 4);
                }
                if (length == 8) {
                    int high = reader.sB();
                    int low = reader.sB();
                    // The high word is read first, and casting low to uint stops its sign bit from
                    // spreading over the high half. Example: high 0 and low -1 give 4294967295,
                    // which is 429496.7295.
                    long value = ((long)high << 32) | (uint)low;
                    // For long.MinValue the negation wraps in an unchecked context, yet the ulong
                    // cast still gives the true magnitude 2^63.
                    ulong magnitude = value < 0 ? (ulong)(-value) : (ulong)value;
                    // The 64-bit magnitude is split into the decimal's low and middle words, and
                    // the high word stays 0.
                    return new decimal((int)(uint)magnitude, (int)(magnitude >> 32), 0, value < 0, 4);
                }
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
            throw new CodedReason(1, CommonResource.DataTypeNotSupported("MONEY()VARLEN: " + length));
        }

        /// <summary>
        /// Length 4 goes to LHJ.C and 8 goes to LHJ.b; 0 is null and any other width is rejected.
        /// </summary>
        public static object CW(Lur reader) {
            try {
                int length = reader.sv();
                if (length == 0) {
                    return null;
                }
                DateTime value;
                if (length == 4) {
                    byte[] bytes = reader.DZ(4);
                    value = LHJ.C(bytes);
                } else if (length == 8) {
                    byte[] bytes = reader.DZ(8);
                    value = LHJ.b(bytes);
                } else {
                    throw new CodedReason(1, CommonResource.DataTypeNotSupported("DATETIMN(" + length + ")"));
                }
                return value;
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// Only length 3 is accepted, and its bytes go to LHJ.H.
        /// </summary>
        public static object CY(Lur reader) {
            try {
                int length = reader.sv();
                if (length == 0) {
                    return null;
                }
                byte[] bytes;
                if (length == 3) {
                    bytes = reader.DZ(3);
                } else {
                    throw new CodedReason(1, CommonResource.DataTypeNotSupported("DATENTYPE() VARLEN: " + length));
                }
                return LHJ.H(bytes);
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// Any of 3, 4 or 5 is accepted whatever the scale, and LHJ.a receives both the bytes and
        /// the scale.
        /// </summary>
        public static object R(Lur reader, short scale) {
            try {
                int length = reader.sv();
                if (length == 0) {
                    return null;
                }
                byte[] bytes;
                if (length == 3) {
                    bytes = reader.DZ(3);
                } else if (length == 4) {
                    bytes = reader.DZ(4);
                } else if (length == 5) {
                    bytes = reader.DZ(5);
                } else {
                    throw new CodedReason(1, CommonResource.DataTypeNotSupported("TIMENTYPE(" + scale + ") VARLEN: " + length));
                }
                return LHJ.a(bytes, scale);
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// Lengths 6, 7 and 8 are read and passed to LHJ.f with the scale and a null TimeZone.
        /// </summary>
        public static object Q(Lur reader, short scale) {
            try {
                int length = reader.sv();
                if (length == 0) {
                    return null;
                }
                byte[] bytes;
                if (length == 6) {
                    bytes = reader.DZ(6);
                } else if (length == 7) {
                    bytes = reader.DZ(7);
                } else if (length == 8) {
                    bytes = reader.DZ(8);
                } else {
                    throw new CodedReason(1, CommonResource.DataTypeNotSupported("TIMENTYPE(" + scale + ") VARLEN: " + length));
                }
                return LHJ.f(bytes, scale, (TimeZone)null);
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object p(Lur reader, short scale) {
            try {
                // The stored length is two more than the date and time bytes, which are followed
                // by the sk call. A stored 10 gives 8, and a stored 0 or 2 both yield null.
                int length = reader.sv() - 2;
                if (length == 0 || length == -2) {
                    return null;
                }
                if (length == 6) {
                    reader.DZ(6);
                } else if (length == 7) {
                    reader.DZ(7);
                } else if (length == 8) {
                    reader.DZ(8);
                } else {
                    throw new CodedReason(1, CommonResource.DataTypeNotSupported("DATETIMEOFFSETN(" + scale + ") VARLEN: " + length));
                }
                reader.sk();
                return null;
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// Always throws, and the catch rewraps the CodedReason as a plain Exception. CO, Cp, Cj,
        /// CK, Cb and CL have the same shape for their own types.
        /// </summary>
        public static object CG(Lur reader) {
            try {
                throw new CodedReason(1, CommonResource.DataTypeNotSupported("CHAR"));
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object CO(Lur reader) {
            try {
                throw new CodedReason(1, CommonResource.DataTypeNotSupported("VARCHAR"));
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object Cp(Lur reader) {
            try {
                throw new CodedReason(1, CommonResource.DataTypeNotSupported("BINARY"));
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object Cj(Lur reader) {
            try {
                throw new CodedReason(1, CommonResource.DataTypeNotSupported("VARBINARY"));
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object f(Lur reader, long serverVersion, int maxLength) {
            try {
                // The chunked path needs both conditions: an older server with maxLength 65535
                // still takes the plain path, where a length from sk comes first and 65535 marks
                // null.
                bool isMaxType = serverVersion >= LHC.cyy && maxLength == 65535;
                if (isMaxType) {
                    // The eight-byte header (all ones for NULL) and the chunks up to the
                    // zero-length terminator.
                    return Cx(reader);
                }
                int length = reader.sk();
                if (length == 65535) {
                    return null;
                }
                return reader.DZ(length);
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// The length from sk goes to Iw together with collation.i(), and 65535 marks null. The b
        /// method below has the same code.
        /// </summary>
        public static object l(Lur reader, LQN collation) {
            try {
                int length = reader.sk();
                if (length == 65535) {
                    return null;
                }
                return reader.Iw(length, collation.i());
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object CU(Lur reader) {
            try {
                int length = reader.sk();
                if (length == 65535) {
                    return null;
                }
                return reader.DZ(length);
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object b(Lur reader, LQN collation) {
            try {
                int length = reader.sk();
                if (length == 65535) {
                    return null;
                }
                return reader.Iw(length, collation.i());
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// Same 65535 null marker, but the encoding is LHX.x instead of one taken from a collation;
        /// Cv is identical.
        /// </summary>
        public static object Ct(Lur reader) {
            try {
                int length = reader.sk();
                if (length == 65535) {
                    return null;
                }
                return reader.Iw(length, LHX.x);
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object Cv(Lur reader) {
            try {
                int length = reader.sk();
                if (length == 65535) {
                    return null;
                }
                return reader.Iw(length, LHX.x);
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object CK(Lur reader) {
            try {
                throw new CodedReason(1, CommonResource.DataTypeNotSupported("XMLTYPE"));
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object Cb(Lur reader) {
            try {
                throw new CodedReason(1, CommonResource.DataTypeNotSupported("UDTTYPE"));
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// The int length is widened to long before the mask, so only a stored -1 (0xFFFFFFFF)
        /// matches and yields null. The bytes are then decoded by collation.u over their full span.
        /// </summary>
        public static object T(Lur reader, LQN collation) {
            try {
                int length = reader.sB();
                if ((length & 4294967295L) == 4294967295L) {
                    return null;
                }
                byte[] bytes = reader.DZ(length);
                return collation.u(bytes, 0, bytes.Length);
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// Same -1 null test as T, and the bytes are returned as read; CM applies the test too but
        /// decodes through Iw with LHX.x.
        /// </summary>
        public static object CA(Lur reader) {
            try {
                int length = reader.sB();
                if ((length & 4294967295L) == 4294967295L) {
                    return null;
                }
                return reader.DZ(length);
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object CM(Lur reader) {
            try {
                int length = reader.sB();
                if ((length & 4294967295L) == 4294967295L) {
                    return null;
                }
                return reader.Iw(length, LHX.x);
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        public static object CL(Lur reader) {
            try {
                throw new CodedReason(1, CommonResource.DataTypeNotSupported("SSVARIANTTYPE"));
            } catch (Exception ex) {
                throw new Exception(ib.jW(ex));
            }
        }

        /// <summary>
        /// Reads a chunked value: a total from CZ, then chunks, each preceded by a length from Cq,
        /// until a zero-length chunk. An all-ones total means null. The value one below all-ones
        /// means the total is unknown, so each chunk goes to a LuO's ss and MF's result becomes the
        /// array. Otherwise the array is sized up front and each chunk lands at the running offset.
        /// </summary>
        public static byte[] Cx(Lur reader) {
            ulong totalLength = (ulong)CZ(reader);
            if (totalLength == ulong.MaxValue) {
                return null;
            }
            byte[] result;
            LuO stream = null;
            // Example: a total of 10 with chunks of 6 and 4 copies them to offsets 0 and 6, and
            // then a zero-length chunk ends the loop.
            if (totalLength == 18446744073709551614ul) {
                result = null;
                stream = new LuO();
            } else {
                result = new byte[(int)totalLength];
            }
            int offset = 0;
            while (true) {
                long chunkLength = Cq(reader);
                if (chunkLength == 0L) {
                    break;
                }
                byte[] chunk = reader.DZ((int)chunkLength);
                if (stream != null) {
                    stream.ss(chunk);
                } else {
                    dvZ.o(chunk, 0, result, offset, chunk.Length);
                }
                offset += chunk.Length;
            }
            if (stream != null) {
                result = stream.MF();
            }
            return result;
        }

        public static int Cr(Lur reader) {
            return reader.sk();
        }

        public static long Cq(Lur reader) {
            // Masking with 0xFFFFFFFF treats sB's int as unsigned, so -1 becomes 4294967295.
            return 4294967295L & reader.sB();
        }

        public static long CZ(Lur reader) {
            return reader.sh();
        }

        public static byte Ei(Lur reader) {
            // Keeps only the low eight bits, so 300 would become 44.
            return (byte)(255 & reader.sv());
        }

        public static int EC(Lur reader) {
            return reader.sv();
        }

        /// <summary>
        /// The prefix is doubled before Iw, e.g. 5 passes 10; Eh does the same with a prefix from
        /// Cr.
        /// </summary>
        public static string EE(Lur reader) {
            int length = EC(reader);
            return reader.Iw(length * 2, LHX.x);
        }

        public static string Eh(Lur reader) {
            int length = Cr(reader);
            return reader.Iw(length * 2, LHX.x);
        }

        /// <summary>
        /// Ef and Es return raw bytes after a prefix from EC or Cr respectively, without doubling
        /// it.
        /// </summary>
        public static byte[] Ef(Lur reader) {
            int length = EC(reader);
            return reader.DZ(length);
        }

        public static byte[] Es(Lur reader) {
            int length = Cr(reader);
            return reader.DZ(length);
        }
    }
}
