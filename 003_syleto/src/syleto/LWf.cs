namespace syleto
{
    using Org.BouncyCastle.Crypto.Parameters;
    using Org.BouncyCastle.Math;

    /// <summary>
    /// The public part of a DSA key: its domain parameters (sU: p, q, g) and y.
    /// </summary>
    internal class LWf
    {
        private DsaPublicKeyParameters key;

        public LWf(DsaPublicKeyParameters key)
        {
            this.key = key;
        }

        // the domain parameters; the key carries them itself
        public LWf sU()
        {
            return this;
        }

        public BigInteger sc()
        {
            return this.key.Parameters.P;
        }

        public BigInteger sX()
        {
            return this.key.Parameters.Q;
        }

        public BigInteger sF()
        {
            return this.key.Parameters.G;
        }

        // the public value y
        public BigInteger sG()
        {
            return this.key.Y;
        }
    }
}
