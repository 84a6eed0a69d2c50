namespace syleto {

    /// <summary>
    /// What a statement handler sees of its TDS session: the TDS version (Mn), the collation (MB),
    /// sending (qe; qZ also tells whether the row stream must pause), databases by name (sZ), the
    /// database a statement addresses (IM), and the continuation of a paused row stream (Mj, Mh,
    /// Me).
    /// </summary>
    internal interface LSE {

        long Mn();

        LQN MB();

        void qe(short type, byte[] data, int status);

        LvL sZ(string name);

        string IM(Qy query, bool flag);

        bool qZ(short type, byte[] data, int status);

        void Mj(LCW value);

        LCW Mh();

        bool Me();
    }
}
