namespace syleto
{
    /// <summary>
    /// A list entry holding a certificate and its place in the list; it shows the subject.
    /// </summary>
    internal class iQT
    {
        private LNS certificate;
        private int index;

        public iQT(int index)
        {
            this.index = index;
        }

        public LNS tQ()
        {
            return this.certificate;
        }

        public void tJ(LNS certificate)
        {
            this.certificate = certificate;
        }

        public override string ToString()
        {
            return this.certificate == null ? "" : this.certificate.Ax();
        }
    }
}
