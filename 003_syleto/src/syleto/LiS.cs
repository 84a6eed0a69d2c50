namespace syleto {

    /// <summary>
    /// Takes the bytes a security channel (LbG) has decrypted.
    /// </summary>
    internal interface LiS {

        int qI(byte[] buffer, int offset, int count);
    }
}
