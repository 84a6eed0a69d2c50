/*
 * User account with a name, password and enabled flag; CreateUser starts it enabled with empty
 * strings.
 */
using System;
using syleto;

namespace syleto {	
		internal class UserEntry {
		public string Name;
		public string Password;
		public bool Enabled;
		
		public override bool Equals(object a) {
			UserEntry c;
			if ( !(a is UserEntry) ) {
				return false;
			}
			c = ((UserEntry)(a));
			// Name and Password match when both are null or both are equal, and Enabled must also
			// match.
			if ( !(this.Name==null && c.Name==null) && !((this.Name!=null && c.Name!=null) && this.Name.Equals(c.Name)) ) {
				return false;
			}
			if ( !(this.Password==null && c.Password==null) && !((this.Password!=null && c.Password!=null) && this.Password.Equals(c.Password)) ) {
				return false;
			}
			if ( Enabled!=c.Enabled ) {
				return false;
			}
			return true;
		}
		}

}
