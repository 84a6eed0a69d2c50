/*
 * Server definition holding connection settings, mappings, rules and a proxy; Equals compares
 * every field, both lists included.
 */
using System;
using syleto;

namespace syleto {	
		internal class ServerEntry {
		public string Protocol;
		public string Name;
		public string Host;
		public int Port;
		public int ListenPort;
		public bool FirstFlag;
		public bool SecondFlag;
		public diu<MappingEntry> Mappings;
		public ProxySettings Proxy;
		public diu<RuleEntry> Rules;
		public int Mode;
		
		public override bool Equals(object a) {
			ServerEntry d;
			if ( !(a is ServerEntry) ) {
				return false;
			}
			d = ((ServerEntry)(a));
			// String fields match when both are null or both hold equal text.
			if ( !(this.Name==null && d.Name==null) && !((Name!=null && d.Name!=null) && Name.Equals(d.Name)) ) {
				return false;
			}
			if ( !(this.Host==null && d.Host==null) && !((Host!=null && d.Host!=null) && Host.Equals(d.Host)) ) {
				return false;
			}
			if ( Port!=d.Port ) {
				return false;
			}
			if ( this.ListenPort!=d.ListenPort ) {
				return false;
			}
			if ( FirstFlag!=d.FirstFlag ) {
				return false;
			}
			if ( SecondFlag!=d.SecondFlag ) {
				return false;
			}
			if ( Mode!=d.Mode ) {
				return false;
			}
			if ( !(this.Protocol==null && d.Protocol==null) && !((Protocol!=null && d.Protocol!=null) && Protocol.Equals(d.Protocol)) ) {
				return false;
			}
			// Lists are compared without regard to order, and MappingEntry equality ignores Alias,
			// so servers that differ only in mapping aliases compare equal.
			if ( !ListComparer.AreEqual<MappingEntry>(Mappings,d.Mappings) ) {
				return false;
				}
			if ( !ListComparer.AreEqual<RuleEntry>(Rules,d.Rules) ) {
				return false;
				}
			// Proxy is compared last; entries made by ConfigurationStoreBase.CreateServer start
			// with a non-null Proxy.
			if ( !this.Proxy.Equals(d.Proxy) ) {
				return false;
			}
			return true;
		}
		}

}
