/*
 * Plain holder for a PacketHeader, a Packet and an int, all public and unset at start.
 */
namespace syleto {

    internal sealed class LCL {

        public PacketHeader L = null;

        public Packet k = null;

        public int dcd = 0;

    }
}
