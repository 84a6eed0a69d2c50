namespace syleto {
    using System;
    using System.Globalization;

    /// <summary>
    /// A typed SQL value: its kind (a code of SE), the value itself and the names it was given.
    /// l() is the SQL NULL.
    /// </summary>
    internal sealed class Sy {

        private int kind;

        private object value;

        private string[] names;

        public Sy(int type, object data, string[] labels) {
            kind = type;
            value = data;
            names = labels;
        }

        public Sy(int type, object data) : this(type, data, new string[0]) {
        }

        // the value itself
        internal object Value() {
            return value;
        }

        public static Sy l() {
            return new Sy(0, null);
        }

        /// <summary>
        /// The kind of the value.
        /// </summary>
        public int b() {
            return kind;
        }

        /// <summary>
        /// The value as an integer; the default when it is null.
        /// </summary>
        public int d(int defaultValue) {
            if (value == null || value is DBNull) {
                return defaultValue;
            }
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value as text; the default when it is null.
        /// </summary>
        public string E(string defaultValue) {
            if (value == null || value is DBNull) {
                return defaultValue;
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
