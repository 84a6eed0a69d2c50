namespace syleto {

    /// <summary>
    /// The registry of the SQL functions the broker computes itself, by name without regard to
    /// case. Registering a name again replaces the earlier function.
    /// </summary>
    internal sealed class XX {

        private static dNk<string, yf> functions = new dNk<string, yf>();

        public static void W(yf function) {
            string key = function.Name().ToUpperInvariant();
            lock (functions) {
                if (functions.ContainsKey(key)) {
                    functions[key] = function;
                } else {
                    functions.d(key, function);
                }
            }
        }

        /// <summary>
        /// The function of that name, or null.
        /// </summary>
        public static yf C(string name) {
            string key = name == null ? "" : name.ToUpperInvariant();
            lock (functions) {
                return functions.ContainsKey(key) ? functions.W(key) : null;
            }
        }
    }
}
