/*
 * Compares two diu collections as unordered groups for the configuration Equals methods.
 */
using System;
using syleto;

namespace syleto {	
		internal sealed class ListComparer {
		public static bool AreEqual<M>(diu<M> c, diu<M> d) {
			bool e;
			M h;
			M l;
			if (c==null) {
				return d==null;
			}
			if (d==null) {
				return false;
			}
			if (c.m()!=d.m()) {
				return false;
			}
			// Each element of c only needs some Equals match in d, and matches are not used up, so
			// [a,a,b] and [a,b,b] compare equal.
			for (int g = 0; g < c.m(); g++) {
				e = false;
				h = c.Yr(g);
				for (int j = 0; j < d.m(); j++) {
					l = d.Yr(j);
					if ((h.Equals(l))) {
						e = true;
					}
				}
				if (!e) {
					return false;
				}
			}
			return true;
		}
		}

}
