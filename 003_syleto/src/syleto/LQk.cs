/*
 * Picks an LSN descriptor from a numeric type code. Length, precision, scale and nullability steer
 * the choice, and so does the server version for code 17. Unknown codes fall back to a descriptor
 * built from the length.
 */
namespace syleto {
    internal class LQk {
        public static LSN Y(int typeCode, long serverVersion, int length, byte precision, byte scale, bool nullable) {
            if (typeCode == 16) {
                // Above 4000 the length is not passed on, and LSN.x gets null instead.
                if (length > 4000) {
                    return LSN.x(null);
                }
                return LSN.C((short)length, null);
            }
            if (typeCode == 11) {
                return nullable ? LSN.m((short)4) : LSN.t;
            }
            if (typeCode == 12) {
                return nullable ? LSN.m((short)8) : LSN.q;
            }
            if (typeCode == 3) {
                return nullable ? LSN.u(false) : LSN.v;
            }
            if (typeCode == 15) {
                return nullable ? LSN.y(24) : LSN.w;
            }
            if (typeCode == 8) {
                return nullable ? LSN.y(38) : LSN.daa;
            }
            if (typeCode == 7) {
                return LSN.E(precision, scale);
            }
            if (typeCode == 6 || typeCode == 5) {
                return nullable ? LSN.T(7) : LSN.M;
            }
            if (typeCode == 17) {
                if (serverVersion < LHC.N) {
                    return LSN.W(8);
                }
                return LSN.N(scale);
            }
            // The length is halved by integer division before the cast, so 21 becomes 10.
            return LSN.C((short)(length / 2), null);
        }
    }
}
