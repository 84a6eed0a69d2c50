/*
 * Helpers for three-part SQL object names held in QG: building one from text, filtering by
 * optional parts, listing the parts that are set, and spotting four catalog views.
 */
namespace syleto {
    internal class LHZ {
        public static QG V(string name) {
            // ib.J gets the pattern for two adjacent dots and ".dbo.", the default schema name,
            // before the text reaches SQ.K.
            name = ib.J(name, "\\.\\.", ".dbo.");
            QS parser = new QS(name);
            string[] parts = SQ.K(parser);
            QG result = new QG(parts[0], parts[1], parts[2], parts[2]);
            return result;
        }

        /// <summary>
        /// A null argument matches anything, and each non-null one must pass dmr.u against its
        /// part.
        /// </summary>
        public static bool i(QG name, string catalog, string schema, string objectName) {
            if (catalog != null && !dmr.u(catalog, name.C())) {
                return false;
            }
            if (schema != null && !dmr.u(schema, name.b())) {
                return false;
            }
            if (objectName != null && !dmr.u(objectName, name.H())) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the non-null parts ending in the object part. A set catalog with a null schema
        /// yields only the object, and a null object yields an empty array.
        /// </summary>
        public static string[] m(QG name) {
            if (name.C() != null && name.b() != null && name.H() != null) {
                return new string[] { name.C(), name.b(), name.H() };
            }
            if (name.b() != null && name.H() != null) {
                return new string[] { name.b(), name.H() };
            }
            if (name.H() != null) {
                return new string[] { name.H() };
            }
            return new string[0];
        }

        /// <summary>
        /// Only four pairs match: INFORMATION_SCHEMA with ROUTINES or PARAMETERS, and sys with
        /// synonyms or databases, each compared through ib.dk. The catalog part plays no role.
        /// </summary>
        public static bool W(QG name) {
            if (ib.dk("INFORMATION_SCHEMA", name.b())) {
                if (ib.dk("ROUTINES", name.H())) {
                    return true;
                }
                if (ib.dk("PARAMETERS", name.H())) {
                    return true;
                }
            } else if (ib.dk("sys", name.b())) {
                if (ib.dk("synonyms", name.H())) {
                    return true;
                }
                if (ib.dk("databases", name.H())) {
                    return true;
                }
            }
            return false;
        }
    }
}
