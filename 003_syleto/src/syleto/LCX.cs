namespace syleto {
    using System.Collections;

    /// <summary>
    /// Collects packets until they are merged by V.
    /// </summary>
    internal sealed class LCX {

        private dmi<LHH> packets = new dmi<LHH>();

        public void W(LHH packet) {
            packets.Add((object) packet);
        }

        /// <summary>
        /// False when nothing is queued. Otherwise true when the lowest bit of the last packet's C
        /// is clear.
        /// </summary>
        public bool J() {
            LHH last = LastPacket();
            bool result;
            bool isEmpty = last == null;
            if (!isEmpty) {
                result = (last.L.C & 1) == 0;
            } else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Header fields come from the first packet, F is the sum of all packets, E is the payloads
        /// joined in order, and C comes from the last packet. For example, F values of 10 and 20
        /// give 30. The queue is cleared after merging, and the result is null when nothing was
        /// queued.
        /// </summary>
        public LHH V() {
            LHH merged = null;
            LQd buffer = new LQd();
            LHH last = null;
            IEnumerator iterator = packets.GetEnumerator();
            try {
                while (iterator.MoveNext()) {
                    LHH packet = (LHH) iterator.Current;
                    if (merged == null) {
                        merged = new LHH();
                        merged.L.u = packet.L.u;
                        merged.L.X = packet.L.X;
                        // d is always 1 on the merged packet.
                        merged.L.d = 1;
                        merged.L.q = packet.L.q;
                    }
                    merged.L.F += packet.L.F;
                    try {
                        buffer.ss(packet.E);
                    } catch (System.IO.IOException ex) {
                        // A write failure is rethrown as code 16.
                        throw new LHr(16, dHQ.R(ex));
                    }
                    merged.E = buffer.y();
                    last = packet;
                }
            } finally {
                System.IDisposable disposable = iterator as System.IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
            bool hasLast = last == null;
            if (!hasLast) {
                merged.L.C = last.L.C;
            }
            packets.Clear();
            return merged;
        }

        private LHH LastPacket() {
            LHH packet;
            bool isEmpty = packets.u() <= 0;
            if (!isEmpty) {
                packet = packets.a(packets.u() - 1);
            } else {
                packet = null;
            }
            return packet;
        }
    }
}
