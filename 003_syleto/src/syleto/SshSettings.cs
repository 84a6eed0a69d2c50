/*
 * SSH connection settings, defaulted by ConfigurationStoreBase.ReadSsh and compared field by
 * field.
 */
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
		
		public override bool Equals(object a) {
			SshSettings c;
			if ( !(a is SshSettings) ) {
				return false;
			}
			c = ((SshSettings)(a));
			// Strings, Password included, match when both are null or both hold equal text.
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
			// Certificates are equal when both are null, or when both are set with equal se()
			// results. CertificateSubject is compared only when the certificates differ, so
			// different certificates with the same subject still count as equal, and equal
			// certificates skip the subject check.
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
