using System;
using System.IO;

namespace syleto
{
	/// <summary>
	///     Collects outgoing MySQL packets in memory; values are written little-endian.
	/// </summary>
	/// <remarks>
	///     A subclass can take the collected bytes out (MF, MU) whenever qo has written some.
	/// </remarks>
	internal class LuO : Lup {
		private MemoryStream buffer = new MemoryStream();
		public LuO() {
		}
		public virtual void qo(byte[] data, int offset, int count) {
			buffer.Write(data, offset, count);
		}
		public void ss(byte[] data) {
			qo(data, 0, data.Length);
		}
		public void sq(int value) {
			ss(new byte[] { (byte)value });
		}
		public void sr(int value) {
			ss(new byte[] { (byte)value, (byte)(value >> 8) });
		}
		public void sA(int value) {
			ss(new byte[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) });
		}
		public void sI(long value) {
			sA((int)value);
			sA((int)(value >> 32));
		}
		public void sG(float value) {
			byte[] bytes = BitConverter.GetBytes(value);
			if (!BitConverter.IsLittleEndian) {
				Array.Reverse(bytes);
			}
			ss(bytes);
		}
		public void sD(double value) {
			byte[] bytes = BitConverter.GetBytes(value);
			if (!BitConverter.IsLittleEndian) {
				Array.Reverse(bytes);
			}
			ss(bytes);
		}
		// the collected bytes
		public byte[] MF() {
			return buffer.ToArray();
		}
		// drop the collected bytes
		public void MU() {
			buffer.SetLength(0);
		}
		// the number of collected bytes
		public long MX() {
			return buffer.Length;
		}
	}
}
