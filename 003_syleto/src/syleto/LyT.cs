namespace syleto {

    /// <summary>
    /// What a security channel (LbG) sends: the bytes it has to put on the wire, and the error
    /// that ended it.
    /// </summary>
    internal interface LyT {

        void v(byte[] data, int offset, int count, int first, int second);

        void oG(dHQ error);
    }
}
