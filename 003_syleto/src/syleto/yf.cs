namespace syleto {

    /// <summary>
    /// A named SQL function as it is registered with XX.
    /// </summary>
    internal abstract class yf {

        private string name;

        protected yf(string functionName) {
            name = functionName;
        }

        public string Name() {
            return name;
        }
    }
}
