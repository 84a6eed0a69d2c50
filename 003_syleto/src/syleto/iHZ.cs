namespace syleto
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Registers a window message by name. Where user32 is absent (Mono off Windows) the ids are
    /// handed out here, one per name, from the range RegisterWindowMessage uses.
    /// </summary>
    internal static class iHZ
    {
        private static Dictionary<string, int> messages = new Dictionary<string, int>();
        private static int next = 0xC000;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string name);

        public static int C(string format, string id)
        {
            string name = string.Format(format, id);
            try
            {
                return RegisterWindowMessage(name);
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
            lock (messages)
            {
                int message;
                if (!messages.TryGetValue(name, out message))
                {
                    message = next++;
                    messages.Add(name, message);
                }
                return message;
            }
        }
    }
}
