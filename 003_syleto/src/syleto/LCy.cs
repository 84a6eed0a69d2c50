/*
 * Holds four named options as LCf entries, stores values given by name, and returns a short code
 * for the caller to send.
 */
using SQLBroker;
namespace syleto {
    using System;

    internal class LCy {

        private LCf[] options;

        public LCy() {
            options = new LCf[4];
            options[0] = new LCf("NO_BROWSETABLE", LSN.F);
            options[1] = new LCf("XACT_ABORT", LSN.F);
            options[2] = new LCf("COLLATIONNAME", LSN.C(128, LHb.T(38735446068L)));
            options[3] = new LCf("DATEFIRST", LSN.t);
        }

        /// <summary>
        /// Finds the option by name with dmr.u and acts on its type code. Code 104 stores whether
        /// the value matches 'ON' and returns 185 or 186. Code 231 stores nothing and returns 249.
        /// Code 56 stores a number, or 7 when parsing fails. An unknown name, or a known option of
        /// any other type, throws a different code 16 error.
        /// </summary>
        public short d(string name, string value) {
            foreach (LCf option in options) {
                if (dmr.u(name, option.W())) {
                    switch (option.g().daf) {
                    case 104:
                        bool enabled = IsValue(value, "ON");
                        option.H(enabled);
                        return enabled ? (short) 185 : (short) 186;
                    case 231:
                        return 249;
                    case 56:
                        int number = ParseNumber(value, 7);
                        option.H(number);
                        return 0;
                    default:
                        throw new CodedReason(16, CommonResource.TypeNotSupported);
                    }
                }
            }
            throw new CodedReason(16, CommonResource.SettingNotSupported);
        }

        public LCf O(string name) {
            foreach (LCf option in options) {
                if (dmr.u(name, option.W())) {
                    return option;
                }
            }
            return null;
        }

        /// <summary>
        /// Null gives false, as does any value that dmr.u does not match with the expected text.
        /// </summary>
        private static bool IsValue(string value, string expected) {
            int matches;
            if (value == null || !dmr.u(value, expected)) {
                matches = 0;
            } else {
                matches = 1;
            }
            bool result = matches != 0;
            return result;
        }

        private static int ParseNumber(string value, int defaultValue) {
            try {
                return ib.Ty(value);
            } catch (Exception) {
                return defaultValue;
            }
        }
    }
}
