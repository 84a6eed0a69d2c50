namespace syleto {

    /// <summary>
    /// Session view for statement handlers, passing each call on to the owning TdsSession.
    /// </summary>
    internal sealed class LCN
            : LSE {

        private TdsSession session;

        /// <summary>
        /// Set through Mj and tested through Me. LCv.J clears it before writing rows and checks it
        /// afterwards to decide whether to finish the reply.
        /// </summary>
        private LCW continuation;

        public LCN(TdsSession owner) {
            session = owner;
        }

        public long Mn() {
            long id = session.a().dce;
            return id;
        }

        public LQN MB() {
            LQN value = session.a().I;
            return value;
        }

        /// <summary>
        /// Makes the same wA call as qZ, but with the last argument false and the result dropped.
        /// </summary>
        public void qe(short type, byte[] data, int status) {
            session.wA(type, data, status, false);
        }

        public LvL sZ(string name) {
            LvL database = session.H(name);
            return database;
        }

        public string IM(Qy query, bool flag) {
            string name = session.R(query, flag);
            return name;
        }

        public bool qZ(short type, byte[] data, int status) {
            bool result = session.wA(type, data, status, true);
            return result;
        }

        public void Mj(LCW value) {
            this.continuation = value;
        }

        public LCW Mh() {
            LCW value = this.continuation;
            return value;
        }

        public bool Me() {
            bool result = !(this.continuation == null);
            return result;
        }
    }
}
