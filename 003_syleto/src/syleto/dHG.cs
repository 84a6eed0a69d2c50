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
	}
}
