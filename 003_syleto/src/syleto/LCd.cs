/*
 * Couples a TdsSession to an LbG channel. H wires the channel to a stream and registers this
 * object for its callbacks, and p feeds bytes into the channel. Bytes passed to qI are kept as
 * pendingData for i to read. Output reaching v is sent through session.T. An error reaching oG is
 * logged and makes the session run dA. Most other callbacks do nothing.
 */
namespace syleto {

    internal sealed class LCd
            : LyT
            , LiS {

        private TdsSession session;

        private LvE logger;

        private string sourceName;

        private LbG securityChannel;

        private byte[] pendingData;

        public LCd(TdsSession owner, string name, LvE log) {
            this.session = owner;
            logger = log;
            sourceName = name;
            securityChannel = new LbG(false, false, 40, "Microsoft Unified Security Protocol Provider", 0, false, 0, false);
        }

        /// <summary>
        /// Must run before p. It also discards any bytes kept from an earlier run.
        /// </summary>
        public void H(LNS stream) {
            securityChannel.DY(stream);
            securityChannel.DX(4032);
            securityChannel.DL("*");
            securityChannel.DI(false);
            securityChannel.DG(this);
            securityChannel.Dr(this);
            pendingData = null;
        }

        public byte[] i() {
            byte[] data = pendingData;
            return data;
        }

        public void E() {
        }

        /// <summary>
        /// Null or empty input is ignored rather than passed to the channel.
        /// </summary>
        public void p(byte[] data) {
            bool isEmpty = data == null || !(data.Length > 0);
            if (!isEmpty) {
                securityChannel.qX(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Keeps a copy of count bytes starting at offset, replacing what was kept before. A null
        /// buffer or a count of zero or less keeps null instead. Always returns 0.
        /// </summary>
        public int qI(byte[] buffer, int offset, int count) {
            int result;
            bool isEmpty = buffer == null || !(count > 0);
            if (!isEmpty) {
                pendingData = new byte[count];
                dvZ.o(buffer, offset, pendingData, 0, count);
            } else {
                pendingData = null;
            }
            result = 0;
            return result;
        }

        public void v(byte[] data, int offset, int count, int first, int second) {
            this.session.T(0, 18, dHG.V(data, offset, count));
        }

        public void oo(byte[] data) {
        }

        public void oG(dHQ error) {
            bool noLogger = logger == null;
            if (!noLogger) {
                logger.Write(0, sourceName, error.UM());
            }
            // Exceptions from dA are logged and not rethrown.
            try {
                this.session.dA();
            } catch (System.Exception ex) {
                noLogger = logger == null;
                if (!noLogger) {
                    logger.Write(0, sourceName, ib.jW(ex));
                }
            }
        }

        public void oe() {
        }

        public void oD(bool value) {
        }

        public void oZ() {
        }

        public void oI(string value) {
        }

        public void t(byte[] data, string first, string second, string third, bool[] flags) {
        }
    }
}
