using System;
using System.Text;

namespace syleto
{
	/// <summary>
	/// Byte encodings.
	/// </summary>
	internal static class dHG
	{
		// the bytes as UTF-8 text
		public static string z(byte[] data)
		{
			return Encoding.UTF8.GetString(data);
		}

		// a copy of count bytes from offset
		public static byte[] V(byte[] data, int offset, int count)
		{
			byte[] part = new byte[count];
			Array.Copy(data, offset, part, 0, count);
			return part;
		}
	}
}
