namespace syleto {

    /// <summary>
    /// A TDS data type as sent in COLMETADATA and RETURNVALUE: the type token (daf), the maximum
    /// length in bytes (e; 65535 is the unbounded MAX form), precision (U), scale (i) and, for
    /// character types, the collation.
    /// </summary>
    internal sealed class LSN {

        public byte daf;

        public long e;

        public byte U;

        public byte i;

        public LQN k;

        /// <summary>
        /// INT4, not nullable.
        /// </summary>
        public static readonly LSN t = new LSN(0x38, 4, 10, 0, null);

        /// <summary>
        /// INT8, not nullable.
        /// </summary>
        public static readonly LSN q = new LSN(0x7F, 8, 19, 0, null);

        /// <summary>
        /// BIT, not nullable.
        /// </summary>
        public static readonly LSN v = new LSN(0x32, 1, 1, 0, null);

        /// <summary>
        /// FLT4 (real), not nullable.
        /// </summary>
        public static readonly LSN w = new LSN(0x3B, 4, 24, 0, null);

        /// <summary>
        /// FLT8 (float), not nullable.
        /// </summary>
        public static readonly LSN daa = new LSN(0x3E, 8, 53, 0, null);

        /// <summary>
        /// DATETIME, not nullable.
        /// </summary>
        public static readonly LSN M = new LSN(0x3D, 8, 23, 3, null);

        /// <summary>
        /// Nullable BIT, used for ON/OFF options.
        /// </summary>
        public static readonly LSN F = new LSN(0x68, 1, 1, 0, null);

        /// <summary>
        /// INT2 (smallint), not nullable.
        /// </summary>
        public static readonly LSN I = new LSN(0x34, 2, 5, 0, null);

        /// <summary>
        /// NVARCHAR(4000) in the default collation, for text values of unknown length.
        /// </summary>
        public static readonly LSN hh = C(4000, LHb.T(38735446068L));

        /// <summary>
        /// NVARCHAR(300), the type of @@VERSION.
        /// </summary>
        public static readonly LSN hM = C(300, LHb.T(38735446068L));

        private LSN(int type, long length, int precision, int scale, LQN collation) {
            daf = (byte) type;
            e = length;
            U = (byte) precision;
            i = (byte) scale;
            k = collation;
        }

        /// <summary>
        /// Nullable integer (INTN) of 1, 2, 4 or 8 bytes.
        /// </summary>
        public static LSN m(short length) {
            return new LSN(0x26, length, length == 8 ? 19 : (length == 4 ? 10 : (length == 2 ? 5 : 3)), 0, null);
        }

        /// <summary>
        /// NVARCHAR of the given number of characters; a null collation means the default one.
        /// </summary>
        public static LSN C(short length, LQN collation) {
            return new LSN(0xE7, length * 2, 0, 0, collation ?? LHb.T(38735446068L));
        }

        /// <summary>
        /// NVARCHAR(MAX).
        /// </summary>
        public static LSN x(LQN collation) {
            return new LSN(0xE7, 65535, 0, 0, collation ?? LHb.T(38735446068L));
        }

        /// <summary>
        /// Nullable BIT.
        /// </summary>
        public static LSN u(bool value) {
            return new LSN(0x68, 1, 1, 0, null);
        }

        /// <summary>
        /// Nullable float (FLTN): 4 bytes up to 24 bits of mantissa, otherwise 8.
        /// </summary>
        public static LSN y(int precision) {
            return new LSN(0x6D, precision <= 24 ? 4 : 8, precision <= 24 ? 24 : 53, 0, null);
        }

        /// <summary>
        /// DECIMALN of the given precision and scale; the length is 17, the widest form.
        /// </summary>
        public static LSN E(byte precision, byte scale) {
            if (precision == 0 || precision > 38) {
                precision = 38;
            }
            return new LSN(0x6A, 17, precision, scale, null);
        }

        /// <summary>
        /// Nullable DATETIME (DATETIMN, 8 bytes); the scale of the source is not kept.
        /// </summary>
        public static LSN T(int scale) {
            return W(8);
        }

        /// <summary>
        /// DATETIMN of 4 (smalldatetime) or 8 (datetime) bytes.
        /// </summary>
        public static LSN W(int length) {
            return new LSN(0x6F, length, length == 4 ? 16 : 23, length == 4 ? 0 : 3, null);
        }

        /// <summary>
        /// DATETIME2N with the given fractional-second scale.
        /// </summary>
        public static LSN N(byte scale) {
            if (scale > 7) {
                scale = 7;
            }
            return new LSN(0x2A, 8, 27, scale, null);
        }

        /// <summary>
        /// The type of a declared variable, from its SQL type name ("int", "nvarchar(20)" …).
        /// Names not known here are taken as NVARCHAR(4000).
        /// </summary>
        public static LSN a(string typeName) {
            string name = typeName == null ? "" : typeName.Trim().ToLowerInvariant();
            int length = 0;
            int open = name.IndexOf('(');
            if (open >= 0) {
                string size = name.Substring(open + 1).TrimEnd(')', ' ');
                if (ib.dk(size.Trim(), "max")) {
                    length = -1;
                } else {
                    int.TryParse(size.Split(',')[0].Trim(), out length);
                }
                name = name.Substring(0, open).Trim();
            }
            switch (name) {
            case "int":
                return m(4);
            case "bigint":
                return m(8);
            case "smallint":
                return m(2);
            case "tinyint":
                return m(1);
            case "bit":
                return F;
            case "real":
                return y(24);
            case "float":
                return y(53);
            case "datetime":
                return W(8);
            case "nvarchar":
            case "varchar":
            case "nchar":
            case "char":
                if (length < 0 || length > 4000) {
                    return x(null);
                }
                return C((short) (length > 0 ? length : 1), null);
            }
            return hh;
        }
    }
}
