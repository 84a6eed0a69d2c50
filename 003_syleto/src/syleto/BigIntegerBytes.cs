namespace syleto
{
    using Org.BouncyCastle.Math;

    /// <summary>
    /// The bytes of a key number as SSH writes an mpint: two's complement, big-endian.
    /// </summary>
    internal static class BigIntegerBytes
    {
        public static byte[] i(this BigInteger value)
        {
            return value.ToByteArray();
        }
    }
}
