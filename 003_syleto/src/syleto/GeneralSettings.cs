/*
 * General broker options with a proxy and an optional certificate, compared field by field by
 * Equals.
 */
using System;
using syleto;

namespace syleto {	
		internal class GeneralSettings {
		public bool Enabled;
		public int MaxConnections;
		public int Timeout;
		public bool Verbose;
		public ProxySettings Proxy;
		internal LNS Certificate;
		
		public override bool Equals(object c) {
			GeneralSettings d;
			if ( !(c is GeneralSettings) ) {
				return false;
			}
			d = ((GeneralSettings)(c));
			if ( Enabled!=d.Enabled ) {
				return false;
			}
			if ( this.MaxConnections!=d.MaxConnections ) {
				return false;
			}
			if ( Timeout!=d.Timeout ) {
				return false;
			}
			// A null Proxy equals only a null Proxy; otherwise ProxySettings.Equals decides, and
			// it rejects a null argument.
			if ( (Proxy==null) ? (d.Proxy!=null) : !Proxy.Equals(d.Proxy) ) {
				return false;
			}
			// Certificates match when both are null, or when both are set and their se() results
			// are equal.
			if ( !(Certificate==null && d.Certificate==null) && !((Certificate!=null && d.Certificate!=null) && Certificate.se().Equals(d.Certificate.se())) ) {
				return false;
			}
			if ( Verbose!=d.Verbose ) {
				return false;
			}
			return true;
		}
		}

}
