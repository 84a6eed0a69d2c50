namespace syleto {
    using System;
    using System.IO;

    /// <summary>
    /// Reader over a received TDS message whose fields are reached by absolute offsets (LOGIN7
    /// gives offset and length pairs). O saves the read position, d moves it and a brings the
    /// saved position back.
    /// </summary>
    internal sealed class LHT {

        private byte[] data;

        private int position;

        private int saved;

        public LHT(byte[] bytes) {
            data = bytes ?? new byte[0];
        }

        public void O() {
            saved = position;
        }

        public void d(int offset) {
            position = offset;
        }

        public void a() {
            position = saved;
        }

        public byte[] DZ(int count) {
            if (count < 0 || position + count > data.Length) {
                throw new EndOfStreamException();
            }
            byte[] result = new byte[count];
            Array.Copy(data, position, result, 0, count);
            position += count;
            return result;
        }

        /// <summary>
        /// Reads count bytes as two-byte little-endian characters.
        /// </summary>
        public string N(int count) {
            return LHX.x.GetString(DZ(count));
        }
    }
}
