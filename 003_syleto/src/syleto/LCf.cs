/*
 * One named, typed variable whose value stays null until H sets it. p decides whether another name
 * matches by calling ib.dk.
 */
namespace syleto {

    internal class LCf {

        private string name;

        private LSN type;

        private object value;

        public LCf(string variableName, LSN variableType) {
            name = variableName;
            type = variableType;
        }

        public string W() {
            string result = name;
            return result;
        }

        public LSN g() {
            LSN result = type;
            return result;
        }

        public object b() {
            object result = value;
            return result;
        }

        public void H(object newValue) {
            value = newValue;
        }

        /// <summary>
        /// LCE.a relies on this test for both its duplicate checks and its lookups.
        /// </summary>
        public bool p(string otherName) {
            bool result = ib.dk(name, otherName);
            return result;
        }
    }
}
