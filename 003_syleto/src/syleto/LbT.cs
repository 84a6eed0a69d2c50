namespace syleto
{
    using Org.BouncyCastle.Crypto.Parameters;
    using Org.BouncyCastle.Math;

    /// <summary>
    /// The public part of an RSA key.
    /// </summary>
    internal class LbT
    {
        private RsaKeyParameters key;

        public LbT(RsaKeyParameters key)
        {
            this.key = key;
        }

        // the public exponent
        public BigInteger sj()
        {
            return this.key.Exponent;
        }

        // the modulus
        public BigInteger DZ()
        {
            return this.key.Modulus;
        }
    }
}
