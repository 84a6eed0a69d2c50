using System;
using System.IO;

namespace syleto
{
	/// <summary>
	/// A growing byte buffer.
	/// </summary>
	internal class dmZ : MemoryStream
	{
		// appends the bytes
		public void XP(byte[] data)
		{
			Write(data, 0, data.Length);
		}

		public void wD(byte[] data, int offset, int count)
		{
			Write(data, offset, count);
		}

		// the bytes held
		public byte[] b()
		{
			return ToArray();
		}

		// the number of bytes held
		public long C()
		{
			return Length;
		}

		// empties the buffer
		public void H()
		{
			SetLength(0);
		}

		public void FU()
		{
			Close();
		}
	}
}
