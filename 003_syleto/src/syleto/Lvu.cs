namespace syleto
{
    using System;
    using System.Collections.Generic;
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
        private static extern bool SQLConfigDataSource(IntPtr window, ushort request, string driver, byte[] attributes);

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
    
        /// <summary>
        /// Asks the driver's setup to add or configure a DSN (request 1-3 user DSNs, 4-6 system
        /// DSNs). The attributes ("DSN=name", more pairs after '\0') go as bytes ending in a
        /// double '\0', so every pair arrives. Returns false when the driver refused.
        /// </summary>
        public static bool V(int request, string driver, string attributes)
        {
            byte[] list = Encoding.UTF8.GetBytes(attributes + "\0\0");
            return SQLConfigDataSource(IntPtr.Zero, (ushort)request, driver, list);
        }

        /// <summary>
        /// The DSNs of a config mode (0 user and system, 1 user, 2 system), each with its driver's
        /// name, file and description.
        /// </summary>
        public static IList<Lvv> a(int mode)
        {
            List<Lvv> result = new List<Lvv>();
            short previous = W();
            try
            {
                R((short)mode);
                string names;
                V(2, null, null, "", out names, "ODBC.INI");
                foreach (string name in names.Split('\0'))
                {
                    if (ib.TO(name) || name == "ODBC" || name == "ODBC Data Sources")
                    {
                        continue;
                    }
                    Lvv item = new Lvv();
                    item.U = name;
                    V(2, name, "Driver", "", out item.t, "ODBC.INI");
                    item.cwl = result.Count;
                    string file;
                    V(2, item.t, "Driver", "", out file, "ODBCINST.INI");
                    item.cwk = ib.TO(file) ? item.t : file;
                    result.Add(item);
                }
            }
            finally
            {
                R(previous);
            }
            return result;
        }
    }
}
