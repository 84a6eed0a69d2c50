/*
 * Gathers incoming packets and merges them into one once a message is complete. J reports
 * completion from the last packet's status. V joins all gathered packets and empties the list, so
 * each message uses J and then V.
 */
using SQLBroker;
namespace syleto {
    using System.Collections;

    internal sealed class LCX {

        private dmi<Packet> packets = new dmi<Packet>();

        public void W(Packet packet) {
            packets.Add((object) packet);
        }

        /// <summary>
        /// Returns true only when at least one packet is held and the last one has status bit 0
        /// clear. An empty list gives false.
        /// </summary>
        public bool J() {
            Packet last = LastPacket();
            bool result;
            bool isEmpty = last == null;
            if (!isEmpty) {
                result = (last.Header.Status & 1) == 0;
            } else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The merged header takes type, process id and window from the first packet and PacketId
        /// 1. Each packet's Length is added in turn, and the status comes from the last packet. The
        /// data is all bodies concatenated in order. With no packets the result is null.
        /// </summary>
        public Packet V() {
            Packet merged = null;
            LQd buffer = new LQd();
            Packet last = null;
            IEnumerator iterator = packets.GetEnumerator();
            try {
                while (iterator.MoveNext()) {
                    Packet packet = (Packet) iterator.Current;
                    if (merged == null) {
                        merged = new Packet();
                        merged.Header.Type = packet.Header.Type;
                        merged.Header.ProcessId = packet.Header.ProcessId;
                        merged.Header.PacketId = 1;
                        merged.Header.Window = packet.Header.Window;
                    }
                    merged.Header.Length += packet.Header.Length;
                    try {
                        buffer.ss(packet.Data);
                    } catch (System.IO.IOException ex) {
                        throw new CodedReason(16, dHQ.R(ex));
                    }
                    merged.Data = buffer.y();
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
                merged.Header.Status = last.Header.Status;
            }
            packets.Clear();
            return merged;
        }

        private Packet LastPacket() {
            Packet packet;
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
