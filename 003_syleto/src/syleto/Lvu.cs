namespace syleto
{
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// The ODBC installer API (ODBCCP32.dll; under Mono mapped to unixODBC's libodbcinst by the
    /// dllmap in the broker's .config).
    /// </summary>
    internal sealed class Lvu
    {
        [DllImport("ODBCCP32.dll")]
        private static extern bool SQLGetConfigMode(out ushort mode);

        [DllImport("ODBCCP32.dll")]
        private static extern bool SQLSetConfigMode(ushort mode);

        [DllImport("ODBCCP32.dll", CharSet = CharSet.Ansi)]
        private static extern int SQLGetPrivateProfileString(string section, string entry, string defaultValue, byte[] buffer, int size, string file);

        // the config mode: 0 both, 1 user DSNs, 2 system DSNs
        public static short W()
        {
            ushort mode;
            SQLGetConfigMode(out mode);
            return (short)mode;
        }

        public static void R(short mode)
        {
            SQLSetConfigMode((ushort)mode);
        }

        /// <summary>
        /// Reads a value of an ini section; with a null key, the section's keys separated by '\0'.
        /// The text is read as bytes, so a key list keeps every key. The platform (1 = 32-bit,
        /// 2 = 64-bit view of the Windows registry) has no other view to pick on unixODBC.
        /// Returns the number of bytes read.
        /// </summary>
        public static int V(int platform, string section, string key, string defaultValue, out string value, string file)
        {
            byte[] buffer = new byte[32768];
            int length = SQLGetPrivateProfileString(section, key, defaultValue, buffer, buffer.Length, file);
            if (length < 0)
            {
                length = 0;
            }
            value = Encoding.UTF8.GetString(buffer, 0, length).TrimEnd('\0');
            return length;
        }
    }
}
