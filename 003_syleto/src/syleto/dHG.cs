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

		// the bytes as Base64 text (ASCII bytes) on one line
		public static byte[] E(byte[] data)
		{
			return Encoding.ASCII.GetBytes(Convert.ToBase64String(data));
		}

		/// <summary>
		/// Armours the bytes: a BEGIN line with the label between the given number of dashes, the
		/// headers (if any), the Base64 text in lines of at most the given width, an END line
		/// (RFC 4716 takes 4 dashes and 72 characters).
		/// </summary>
		public static byte[] O(byte[] data, string label, int dashes, int width, string headers)
		{
			string line = new string('-', dashes);
			StringBuilder text = new StringBuilder();
			text.Append(line).Append(" BEGIN ").Append(label).Append(' ').Append(line).Append("\r\n");
			if (!string.IsNullOrEmpty(headers))
			{
				text.Append(headers).Append("\r\n");
			}
			string base64 = Convert.ToBase64String(data);
			for (int i = 0; i < base64.Length; i += width)
			{
				text.Append(base64, i, Math.Min(width, base64.Length - i)).Append("\r\n");
			}
			text.Append(line).Append(" END ").Append(label).Append(' ').Append(line).Append("\r\n");
			return Encoding.ASCII.GetBytes(text.ToString());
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
