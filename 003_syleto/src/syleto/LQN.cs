namespace syleto {
    using System.Text;

    /// <summary>
    /// A TDS collation: the five bytes sent on the wire (LCID and flags in four bytes, then the
    /// sort id), its name and the code page its single-byte values are read with.
    /// </summary>
    internal sealed class LQN {

        private string name;

        private byte[] data;

        private Encoding encoding;

        public LQN(string collationName, byte[] collationBytes, int codePage) {
            name = collationName;
            data = collationBytes;
            encoding = Encoding.GetEncoding(codePage);
        }

        /// <summary>
        /// The collation name.
        /// </summary>
        public string d() {
            return name;
        }

        /// <summary>
        /// The encoding of single-byte character values.
        /// </summary>
        public Encoding i() {
            return encoding;
        }

        /// <summary>
        /// The locale id: the low 20 bits of the first four bytes.
        /// </summary>
        public int f() {
            return (data[0] | data[1] << 8 | data[2] << 16) & 0xFFFFF;
        }

        /// <summary>
        /// The sort id, the fifth byte.
        /// </summary>
        public int E() {
            return data[4];
        }

        /// <summary>
        /// The five collation bytes as they are written in column metadata and ENVCHANGE.
        /// </summary>
        public byte[] C() {
            return (byte[]) data.Clone();
        }

        public string u(byte[] bytes, int offset, int count) {
            return encoding.GetString(bytes, offset, count);
        }
    }
}
