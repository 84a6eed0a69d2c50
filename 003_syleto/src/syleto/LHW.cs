namespace syleto {

    /// <summary>
    /// A row of named string values, such as one column description of a TDS result (LSO.y).
    /// Names are matched without regard to case; an unknown name reads as null.
    /// </summary>
    internal sealed class LHW : duL {

        private dNk<string, string> values = new dNk<string, string>();

        public void Ar(string name, string value) {
            string key = name.ToUpperInvariant();
            if (values.ContainsKey(key)) {
                values[key] = value;
            } else {
                values.d(key, value);
            }
        }

        public string FX(string name) {
            string key = name.ToUpperInvariant();
            return values.ContainsKey(key) ? values.W(key) : null;
        }
    }
}
