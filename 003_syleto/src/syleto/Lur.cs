namespace syleto
{
	/// <summary>
	///     Reads the little-endian integers of a received MySQL packet.
	/// </summary>
	internal sealed class Lur : LuJ {
		public Lur(byte[] bytes) : base(bytes) {
		}
		// 2-byte integer
		public int sk() {
			return sv() | sv() << 8;
		}
		// 3-byte integer (packet length)
		public int sn() {
			return sv() | sv() << 8 | sv() << 16;
		}
		// 4-byte integer
		public int sB() {
			return sv() | sv() << 8 | sv() << 16 | sv() << 24;
		}
		// 8-byte integer
		public long sh() {
			long low = (uint)sB();
			long high = (uint)sB();
			return low | high << 32;
		}
		// 4-byte float
		public float se() {
			return LuJ.W(DZ(4));
		}
		// 8-byte double
		public double sZ() {
			return LuJ.g(DZ(8));
		}
		// string of the given byte length in the given encoding
		public string Iw(int length, System.Text.Encoding encoding) {
			return encoding.GetString(DZ(length));
		}
	}
}
