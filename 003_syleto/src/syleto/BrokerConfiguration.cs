/*
 * Aggregates the broker's server list, SSH settings, user list and general settings, and defines
 * equality over all four so two loaded configurations can be compared.
 */
using System;
using syleto;

namespace syleto {	
		internal class BrokerConfiguration {
		public diu<ServerEntry> Servers;
		public SshSettings Ssh;
		public diu<UserEntry> Users;
		public GeneralSettings General;
		
		/// <summary>
		/// Server and user lists go through ListComparer, so element order does not affect the
		/// result.
		/// </summary>
		public override bool Equals(object c) {
			BrokerConfiguration d;
			if ( !(c is BrokerConfiguration) ) {
				return false;
			}
			d = ((BrokerConfiguration)(c));
			if ( !Ssh.Equals(d.Ssh) ) {
				return false;
			}
			if ( !General.Equals(d.General) ) {
				return false;
			}
			if ( !ListComparer.AreEqual<ServerEntry>(Servers,d.Servers) ) {
				return false;
				}
			if ( !ListComparer.AreEqual<UserEntry>(this.Users,d.Users) ) {
				return false;
				}
			return true;
		}
		}

}
