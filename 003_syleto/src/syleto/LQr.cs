namespace syleto {

    /// <summary>
    /// One parameter of an RPC request: its name (q, "@name" or empty when passed by position),
    /// its value (Y), its status flags (1 = output) and its TDS type.
    /// </summary>
    internal sealed class LQr {

        public string q;

        public object Y;

        public int c;

        public LSN k;
    }
}
