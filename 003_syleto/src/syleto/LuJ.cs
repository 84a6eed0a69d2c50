using System;
using System.IO;

namespace syleto
{
	/// <summary>
	///     Reads the bytes of a received MySQL packet in order.
	/// </summary>
	/// <remarks>
	///     Reading past the end throws EndOfStreamException. Multi-byte values are little-endian.
	/// </remarks>
	internal class LuJ {
		// attributes
		private byte[] data;
		private int position;
		// constructors
		public LuJ(byte[] bytes) {
			data = bytes ?? new byte[0];
			position = 0;
		}
		// public: read one byte
		public int sv() {
			if (position >= data.Length) {
				throw new EndOfStreamException();
			}
			return data[position++];
		}
		// public: read the specified number of bytes
		public byte[] DZ(int count) {
			if (count < 0 || position + count > data.Length) {
				throw new EndOfStreamException();
			}
			byte[] result = new byte[count];
			Array.Copy(data, position, result, 0, count);
			position += count;
			return result;
		}
		// public: whether unread bytes remain
		public bool st() {
			return position < data.Length;
		}
		// public: a 4-byte float
		public static float W(byte[] bytes) {
			if (!BitConverter.IsLittleEndian) {
				Array.Reverse(bytes);
			}
			return BitConverter.ToSingle(bytes, 0);
		}
		// public: an 8-byte double
		public static double g(byte[] bytes) {
			if (!BitConverter.IsLittleEndian) {
				Array.Reverse(bytes);
			}
			return BitConverter.ToDouble(bytes, 0);
		}
	}
}
