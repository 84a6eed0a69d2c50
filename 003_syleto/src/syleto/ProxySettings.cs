/*
 * Proxy options; Equals compares Address, Enabled, Port and Mode and returns false for null or for
 * other types.
 */
using System;
using syleto;

namespace syleto {	
		internal class ProxySettings {
		public bool Enabled;
		public string Address;
		public int Port;
		public int Mode;
		
		public override bool Equals(object a) {
			ProxySettings c;
			if ( !(a is ProxySettings) ) {
				return false;
			}
			c = ((ProxySettings)(a));
			// Address is null-aware: two nulls match, but null and an empty string do not.
			if ( !(this.Address==null && c.Address==null) && !((this.Address!=null && c.Address!=null) && this.Address.Equals(c.Address)) ) {
				return false;
			}
			if ( this.Enabled!=c.Enabled ) {
				return false;
			}
			if ( Port!=c.Port ) {
				return false;
			}
			if ( Mode!=c.Mode ) {
				return false;
			}
			return true;
		}
		}

}
