/*
 * Couples a header with payload bytes, and IsEndOfMessage reports whether Header.Status has bit 0
 * set.
 */
namespace syleto
{
	internal class Packet
	{
		public PacketHeader Header;

		public byte[] Data;

		public Packet() : this(new PacketHeader())
		{
		}

		public Packet(PacketHeader header)
		{
			this.Header = header;
		}

		public bool IsEndOfMessage()
		{
			return (this.Header.Status & 1) > 0;
		}
	}
}
