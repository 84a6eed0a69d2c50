using System;
using syleto;

namespace syleto {	
		internal class SshSettings {
		public string Host;
		public int Port;
		public int AuthMode;
		public int Timeout;
		public string User;
		public string Password;
		internal LNS Certificate;
		public string CertificateSubject;
		public bool Enabled;
		public int KeepAlive;
		public int MaxRetries;
		// the names the callers use
		public string C { get { return Host; } set { Host = value; } }
		public int Y { get { return Port; } set { Port = value; } }
		public int L { get { return AuthMode; } set { AuthMode = value; } }
		public int f { get { return Timeout; } set { Timeout = value; } }
		public string b { get { return User; } set { User = value; } }
		public string H { get { return Password; } set { Password = value; } }
		internal LNS u { get { return Certificate; } set { Certificate = value; } }
		public string l { get { return CertificateSubject; } set { CertificateSubject = value; } }
		public bool V { get { return Enabled; } set { Enabled = value; } }
		public int U { get { return KeepAlive; } set { KeepAlive = value; } }
		public int r { get { return MaxRetries; } set { MaxRetries = value; } }
		
		public override bool Equals(object a) {
			SshSettings c;
			if ( !(a is SshSettings) ) {
				return false;
			}
			c = ((SshSettings)(a));
			// Strings compare null-safely: two nulls are equal, null against a value is not, and
			// otherwise string.Equals decides.
			if ( !(this.Host==null && c.Host==null) && !((Host!=null && c.Host!=null) && Host.Equals(c.Host)) ) {
				return false;
			}
			if ( Port!=c.Port ) {
				return false;
			}
			if ( AuthMode!=c.AuthMode ) {
				return false;
			}
			if ( this.Timeout!=c.Timeout ) {
				return false;
			}
			if ( !(this.User==null && c.User==null) && !((User!=null && c.User!=null) && User.Equals(c.User)) ) {
				return false;
			}
			if ( !(this.Password==null && c.Password==null) && !((Password!=null && c.Password!=null) && Password.Equals(c.Password)) ) {
				return false;
			}
			// The subject is consulted only when the certificates differ. Equal certificates never
			// look at the subject, and differing certificates with equal subjects still count as
			// equal.
			if ( !(Certificate==null && c.Certificate==null) && !((Certificate!=null && c.Certificate!=null) && Certificate.se().Equals(c.Certificate.se())) ) {
				if ( !(CertificateSubject==null && c.CertificateSubject==null) && !((CertificateSubject!=null && c.CertificateSubject!=null) && CertificateSubject.Equals(c.CertificateSubject)) ) {
					return false;
				}
			}
			if ( Enabled!=c.Enabled ) {
				return false;
			}
			if ( KeepAlive!=c.KeepAlive ) {
				return false;
			}
			if ( this.MaxRetries!=c.MaxRetries ) {
				return false;
			}
			return true;
		}
		}

}
