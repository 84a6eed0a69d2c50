using System;
using System.Text;

namespace FileWriting
{
    /// <summary>
    /// Formats bytes as hex for the packet logs.
    /// </summary>
    internal static class HexFormatter
    {
        /// <summary>
        /// The bytes from offset, count of them, as two hex digits each separated by spaces.
        /// </summary>
        public static string C(byte[] bytes, int offset, int count)
        {
            StringBuilder text = new StringBuilder(count * 3);
            for (int i = offset; i < offset + count; i++)
            {
                if (i > offset)
                {
                    text.Append(' ');
                }
                text.Append(bytes[i].ToString("X2"));
            }
            return text.ToString();
        }
    }
}
