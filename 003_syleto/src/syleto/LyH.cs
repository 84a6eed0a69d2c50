namespace syleto
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// Writes an SSH public key blob (RFC 4253 6.6): each string and mpint as a 4-byte big-endian
    /// length and its bytes.
    /// </summary>
    internal class LyH
    {
        private MemoryStream data = new MemoryStream();

        // a string, such as the key type
        public void oB(string text)
        {
            this.oo(Encoding.ASCII.GetBytes(text));
        }

        // an mpint (two's complement, big-endian, as BigInteger.i() gives it) or raw bytes
        public void oo(byte[] value)
        {
            this.data.WriteByte((byte)(value.Length >> 24));
            this.data.WriteByte((byte)(value.Length >> 16));
            this.data.WriteByte((byte)(value.Length >> 8));
            this.data.WriteByte((byte)value.Length);
            this.data.Write(value, 0, value.Length);
        }

        // the blob
        public byte[] C()
        {
            return this.data.ToArray();
        }
    }
}
