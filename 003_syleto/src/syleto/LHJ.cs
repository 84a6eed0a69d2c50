namespace syleto {
    using System;

    /// <summary>
    /// Conversions between TDS date, time and identifier encodings and .NET values.
    /// </summary>
    internal sealed class LHJ {

        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// DATETIME: days since 1900-01-01, then three-hundredths of a second since midnight.
        /// </summary>
        public static DateTime b(byte[] bytes) {
            int days = BitConverter.ToInt32(bytes, 0);
            uint ticks = BitConverter.ToUInt32(bytes, 4);
            return BaseDate.AddDays(days).AddMilliseconds(Math.Round(ticks * 10.0 / 3.0));
        }

        /// <summary>
        /// SMALLDATETIME: days since 1900-01-01 and minutes since midnight, two bytes each.
        /// </summary>
        public static DateTime C(byte[] bytes) {
            int days = BitConverter.ToUInt16(bytes, 0);
            int minutes = BitConverter.ToUInt16(bytes, 2);
            return BaseDate.AddDays(days).AddMinutes(minutes);
        }

        public static Guid y(byte[] bytes) {
            return new Guid(bytes);
        }

        /// <summary>
        /// DATE: three bytes counting days since 0001-01-01.
        /// </summary>
        public static DateTime H(byte[] bytes) {
            int days = bytes[0] | bytes[1] << 8 | bytes[2] << 16;
            return DateTime.MinValue.AddDays(days);
        }

        /// <summary>
        /// TIME: an integer of 3 to 5 bytes counting units of 10^-scale seconds.
        /// </summary>
        public static TimeSpan a(byte[] bytes, short scale) {
            return new TimeSpan(ReadTicks(bytes, 0, bytes.Length, scale));
        }

        /// <summary>
        /// DATETIME2: the time part followed by three bytes of date. The time zone is not applied.
        /// </summary>
        public static DateTime f(byte[] bytes, short scale, TimeZone zone) {
            int timeLength = bytes.Length - 3;
            long ticks = ReadTicks(bytes, 0, timeLength, scale);
            int days = bytes[timeLength] | bytes[timeLength + 1] << 8 | bytes[timeLength + 2] << 16;
            return DateTime.MinValue.AddDays(days).AddTicks(ticks);
        }

        /// <summary>
        /// Encodes a DATETIME value (eight bytes).
        /// </summary>
        public static byte[] p(DateTime value) {
            TimeSpan sinceBase = value - BaseDate;
            int days = (int) Math.Floor(sinceBase.TotalDays);
            double milliseconds = (value - BaseDate.AddDays(days)).TotalMilliseconds;
            uint ticks = (uint) Math.Round(milliseconds * 3.0 / 10.0);
            byte[] result = new byte[8];
            Array.Copy(BitConverter.GetBytes(days), 0, result, 0, 4);
            Array.Copy(BitConverter.GetBytes(ticks), 0, result, 4, 4);
            return result;
        }

        /// <summary>
        /// Encodes a DATETIME2 value with the given scale: 3 to 5 bytes of time, 3 of date.
        /// </summary>
        public static byte[] V(DateTime value, byte scale) {
            int timeLength = scale <= 2 ? 3 : (scale <= 4 ? 4 : 5);
            long units = value.TimeOfDay.Ticks;
            for (int index = scale; index < 7; index++) {
                units /= 10;
            }
            int days = (int) (value.Date - DateTime.MinValue).TotalDays;
            byte[] result = new byte[timeLength + 3];
            for (int index = 0; index < timeLength; index++) {
                result[index] = (byte) (units >> (8 * index));
            }
            result[timeLength] = (byte) days;
            result[timeLength + 1] = (byte) (days >> 8);
            result[timeLength + 2] = (byte) (days >> 16);
            return result;
        }

        private static long ReadTicks(byte[] bytes, int offset, int count, short scale) {
            long units = 0;
            for (int index = count - 1; index >= 0; index--) {
                units = units << 8 | bytes[offset + index];
            }
            for (int index = scale; index < 7; index++) {
                units *= 10;
            }
            return units;
        }
    }
}
