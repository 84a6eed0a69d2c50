namespace syleto {

    /// <summary>
    /// The LOGIN7 record a TDS client opens its session with: the fixed part (TDS version, packet
    /// size, client process id, LCID) and the strings given by offset and length (host, user,
    /// password, application, server, library, language, database).
    /// </summary>
    internal sealed class LQT {

        public long Version;

        public int PacketSize;

        public int ClientProcessId;

        public int Lcid;

        public string HostName;

        public string UserName;

        public string Password;

        public string AppName;

        public string ServerName;

        public string LibraryName;

        public string Language;

        public string Database;

        /// <summary>
        /// Reads a LOGIN7 message body.
        /// </summary>
        public static LQT i(byte[] data) {
            Lur fixedPart = new Lur(data);
            LQT login = new LQT();
            fixedPart.sB();
            login.Version = (uint) fixedPart.sB();
            login.PacketSize = fixedPart.sB();
            fixedPart.sB();
            login.ClientProcessId = fixedPart.sB();
            fixedPart.sB();
            fixedPart.DZ(4);
            fixedPart.sB();
            login.Lcid = fixedPart.sB();
            LHT reader = new LHT(data);
            login.HostName = ReadText(fixedPart, reader);
            login.UserName = ReadText(fixedPart, reader);
            int offset = fixedPart.sk();
            int length = fixedPart.sk();
            login.Password = V(LHp.J(reader, offset, length * 2));
            login.AppName = ReadText(fixedPart, reader);
            login.ServerName = ReadText(fixedPart, reader);
            fixedPart.sk();
            fixedPart.sk();
            login.LibraryName = ReadText(fixedPart, reader);
            login.Language = ReadText(fixedPart, reader);
            login.Database = ReadText(fixedPart, reader);
            return login;
        }

        /// <summary>
        /// Undoes the password encoding of LOGIN7: every byte was XORed with 0xA5 after its two
        /// halves were swapped.
        /// </summary>
        public static string V(byte[] encoded) {
            if (encoded == null) {
                return "";
            }
            byte[] plain = new byte[encoded.Length];
            for (int index = 0; index < encoded.Length; index++) {
                int value = encoded[index] ^ 0xA5;
                plain[index] = (byte) ((value >> 4) | ((value & 0x0F) << 4));
            }
            return LHX.x.GetString(plain);
        }

        private static string ReadText(Lur fixedPart, LHT reader) {
            int offset = fixedPart.sk();
            int length = fixedPart.sk();
            return LHp.i(reader, offset, length) ?? "";
        }
    }
}
