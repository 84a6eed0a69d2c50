/*
 * Builds a byte array by appending encoded values to one dmZ buffer. Integers go in big-endian
 * order through sX, sF, sU and so, or in little-endian order through sr, sL, sA and sI. Floats use
 * the order BitConverter gives, and strings are encoded by d. The integer writers, R, g and the
 * string writers all end in ss, which turns an IOException from the buffer into a new IOException
 * with the same message. y() returns what buffer.b() gives, and O() calls buffer.H().
 */
using System;
using System.IO;
using System.Text;

namespace syleto {
    internal class LQd : LuT {
        private dmZ buffer;

        public LQd() {
            buffer = new dmZ();
        }

        public void sq(int value) {
            byte[] bytes = new byte[1];
            // Only the low eight bits are kept, so 256 writes 0.
            bytes[0] = (byte)(255 & value);
            ss(bytes);
        }

        public void sX(int value) {
            byte[] bytes = new byte[2];
            bytes[1] = (byte)(255 & value);
            // Shift binds tighter than &, so this is 255 & (value >> 8). The order is big-endian:
            // 0x1234 writes 12 34.
            bytes[0] = (byte)(255 & value >> 8);
            ss(bytes);
        }

        public void sF(int value) {
            byte[] bytes = new byte[3];
            bytes[2] = (byte)(255 & value);
            bytes[1] = (byte)(255 & value >> 8);
            bytes[0] = (byte)(255 & value >> 16);
            ss(bytes);
        }

        /// <summary>
        /// Example: 0x01020304 writes 01 02 03 04, while sA below writes 04 03 02 01.
        /// </summary>
        public void sU(int value) {
            byte[] bytes = new byte[4];
            bytes[3] = (byte)(255 & value);
            bytes[2] = (byte)(255 & value >> 8);
            bytes[1] = (byte)(255 & value >> 16);
            bytes[0] = (byte)(255 & value >> 24);
            ss(bytes);
        }

        public void so(long value) {
            byte[] bytes = new byte[8];
            bytes[7] = (byte)(255L & value);
            bytes[6] = (byte)(255L & value >> 8);
            bytes[5] = (byte)(255L & value >> 16);
            bytes[4] = (byte)(255L & value >> 24);
            bytes[3] = (byte)(255L & value >> 32);
            bytes[2] = (byte)(255L & value >> 40);
            bytes[1] = (byte)(255L & value >> 48);
            bytes[0] = (byte)(255L & value >> 56);
            ss(bytes);
        }

        public void sG(float value) {
        }

        public void sD(double value) {
        }

        /// <summary>
        /// Little-endian counterpart of sX: 0x1234 writes 34 12.
        /// </summary>
        public void sr(int value) {
            byte[] bytes = new byte[2];
            bytes[0] = (byte)(255 & value);
            bytes[1] = (byte)(255 & value >> 8);
            ss(bytes);
        }

        public void sL(int value) {
            byte[] bytes = new byte[3];
            bytes[0] = (byte)(255 & value);
            bytes[1] = (byte)(255 & value >> 8);
            bytes[2] = (byte)(255 & value >> 16);
            ss(bytes);
        }

        public void sA(int value) {
            byte[] bytes = new byte[4];
            bytes[0] = (byte)(255 & value);
            bytes[1] = (byte)(255 & value >> 8);
            bytes[2] = (byte)(255 & value >> 16);
            bytes[3] = (byte)(255 & value >> 24);
            ss(bytes);
        }

        public void sI(long value) {
            byte[] bytes = new byte[8];
            bytes[0] = (byte)(255L & value);
            bytes[1] = (byte)(255L & value >> 8);
            bytes[2] = (byte)(255L & value >> 16);
            bytes[3] = (byte)(255L & value >> 24);
            bytes[4] = (byte)(255L & value >> 32);
            bytes[5] = (byte)(255L & value >> 40);
            bytes[6] = (byte)(255L & value >> 48);
            bytes[7] = (byte)(255L & value >> 56);
            ss(bytes);
        }

        public void sY(float value) {
            R(value);
        }

        public void sc(double value) {
            g(value);
        }

        public void ss(byte[] data) {
            try {
                buffer.XP(data);
            } catch (IOException ex) {
                RaiseIOException(ex);
            }
        }

        public void Iq(string text, Encoding encoding) {
            byte[] bytes = d(text, encoding);
            ss(bytes);
        }

        /// <summary>
        /// Unlike ss, any exception here is converted, not only IOException.
        /// </summary>
        public void y(byte[] data, int offset, int count) {
            try {
                buffer.wD(data, offset, count);
            } catch (Exception ex) {
                RaiseIOException(ex);
            }
        }

        public void a(string text) {
            byte[] bytes = d(text, TextEncoding);
            ss(bytes);
        }

        /// <summary>
        /// BitConverter returns bytes in the machine's order, which is little-endian on common
        /// platforms, and the four bytes are copied into a new array before ss. sY forwards here,
        /// and g does the same for eight bytes.
        /// </summary>
        public void R(float value) {
            byte[] source = BitConverter.GetBytes(value);
            byte[] bytes = new byte[4];
            bytes[0] = source[0];
            bytes[1] = source[1];
            bytes[2] = source[2];
            bytes[3] = source[3];
            ss(bytes);
        }

        public void g(double value) {
            byte[] source = BitConverter.GetBytes(value);
            byte[] bytes = new byte[8];
            bytes[0] = source[0];
            bytes[1] = source[1];
            bytes[2] = source[2];
            bytes[3] = source[3];
            bytes[4] = source[4];
            bytes[5] = source[5];
            bytes[6] = source[6];
            bytes[7] = source[7];
            ss(bytes);
        }

        public byte[] y() {
            return buffer.b();
        }

        public void O() {
            buffer.H();
        }

        /// <summary>
        /// Always throws. With an error its message is kept, and without one a CommonResource
        /// message is used; the original exception is not attached as an inner exception.
        /// </summary>
        private void RaiseIOException(Exception error) {
            if (error != null) {
                throw new IOException(error.Message);
            }
            throw new IOException(CommonResource.CannotWriteStream);
        }

        /// <summary>
        /// A null text gives null without any encoding attempt. Encoding failures become an
        /// IOException whose message comes from dHQ.R.
        /// </summary>
        public static byte[] d(string text, Encoding encoding) {
            if (text == null) {
                return null;
            }
            try {
                return encoding.GetBytes(text);
            } catch (Exception ex) {
                throw new IOException(dHQ.R(ex));
            }
        }

        /// <summary>
        /// Encoding.Unicode is UTF-16 little-endian, so a writes two bytes per UTF-16 code unit,
        /// e.g. 4 bytes for "ab".
        /// </summary>
        private static Encoding TextEncoding = Encoding.Unicode;
    }
}
