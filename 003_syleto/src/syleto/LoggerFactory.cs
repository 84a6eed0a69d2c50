/*
 * qv returns a new DbProviderConnection built from its three string arguments.
 */
using syleto;

namespace syleto {	
		internal class LoggerFactory : Lvb {
		public LvL qv(string a, string c, string d) {
			LvL e;
			e = new DbProviderConnection(a,c,d);
			return e;
		}
		}

}
