namespace syleto
{
    using System;

    /// <summary>
    /// A DSN: its name (U), its place in the list (cwl), driver name (t) and driver file (cwk).
    /// </summary>
    internal class Lvv
    {
        public string U;

        public int cwl;

        public string t;

        public string cwk;

        // the driver serves 64-bit programs: on unixODBC, those of this process's size
        public bool a()
        {
            return Environment.Is64BitProcess;
        }

        // the driver serves 32-bit programs
        public bool R()
        {
            return !Environment.Is64BitProcess;
        }
    }
}
