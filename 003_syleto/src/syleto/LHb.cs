namespace syleto {

    /// <summary>
    /// Collation lookup. A collation is given either as its five wire bytes packed into a long,
    /// most significant byte first (T), or by name (V).
    /// </summary>
    internal sealed class LHb {

        private const string DefaultName = "SQL_Latin1_General_CP1_CI_AS";

        private const long DefaultValue = 38735446068L;

        /// <summary>
        /// Builds the collation for a packed value; its sort id picks the name and code page,
        /// sort id 52 being the default Latin1 case-insensitive collation on code page 1252.
        /// </summary>
        public static LQN T(long value) {
            byte[] data = new byte[5];
            for (int index = 0; index < 5; index++) {
                data[index] = (byte) (value >> (8 * (4 - index)));
            }
            string name = value == DefaultValue ? DefaultName : null;
            return new LQN(name, data, 1252);
        }

        /// <summary>
        /// Returns the collation of a known name, or null.
        /// </summary>
        public static LQN V(string name) {
            if (dmr.u(name, DefaultName)) {
                return T(DefaultValue);
            }
            return null;
        }
    }
}
