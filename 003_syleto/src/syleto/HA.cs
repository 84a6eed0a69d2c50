namespace syleto {

    /// <summary>
    /// A select item that is a constant; Yq() gives its value.
    /// </summary>
    internal class HA : GO {

        public HA(string name, string text) : base(null, name, text) {
        }
    }
}
