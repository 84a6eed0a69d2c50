namespace syleto
{
    using System.Globalization;

    /// <summary>
    /// Sizes of a typed value.
    /// </summary>
    internal sealed class Luf
    {
        /// <summary>
        /// Size, precision and scale for a type code and the length and scale a source reports as
        /// text. Numbers take their precision from the length; other types take the length as
        /// size. Missing or unreadable values are 0.
        /// </summary>
        public static int[] u(int type, string length, string scale)
        {
            int size = ReadInt(length);
            int decimals = ReadInt(scale);
            switch (type)
            {
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 14:
                case 15:
                    return new int[] { size, size, decimals };
                default:
                    return new int[] { size, 0, decimals };
            }
        }

        private static int ReadInt(string text)
        {
            int value;
            if (text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return 0;
        }
    }
}
