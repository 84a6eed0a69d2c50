using System;

namespace syleto
{
	/// <summary>
	///     This class keeps a database definition.
	/// </summary>
	/// <remarks>
	///     This class provides the internal representation of a database definition. 
	/// </remarks>
	internal class LmQ {
		private sealed class Permission {
			public readonly string Grantee;
			public int Level;
			public Permission(string grantee, int level) {
				Grantee = grantee;
				Level = level;
			}
		}
		public readonly string a, x, L;
		private readonly diu<LmQ.Permission> permissions;
		// constructors
		public LmQ(string name, string server, string connectionString) {
			a = name;
			x = server;
			L = connectionString;
			permissions = new diu<LmQ.Permission>();
		}
		// public: add a permission for a remote user
		public void V(string grantee, int level) {
			permissions.Add(new LmQ.Permission(grantee, level));
		}
		// internal: remote user permission
		public int W(string grantee) {
			for (int index = 0; index < permissions.m(); index++) {
				LmQ.Permission permission = permissions.Yr(index);
				if (permission != null && (dmr.u(grantee, permission.Grantee) || grantee.Equals("%"))) {
					return permission.Level;
				}
			}
			return 0;
		}
		// internal: copy operation
		public LmQ u() {
			LmQ copy = new LmQ(a, x, L);
			dmv<LmQ.Permission> enumerator = permissions.x();
			try {
				while (enumerator.MoveNext()) {
					LmQ.Permission permission = enumerator.Current;
					copy.permissions.Add(new LmQ.Permission(permission.Grantee, permission.Level));
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			return copy;
		}
	}
}
