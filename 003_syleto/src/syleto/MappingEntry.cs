/*
 * Mapping entry with an optional Alias used for display.
 */
using System;
using syleto;

namespace syleto {	
		internal class MappingEntry {
		public string Name;
		public string Alias;
		public string Source;
		public string Target;
		public string W() {
			return GetDisplayName();
		}
		
		public string GetDisplayName() {
			// Falls back to Name when ib.TO(Alias) holds; W() returns the same result.
			if ( ib.TO(Alias) ) {
				return Name;
			}
			return Alias;
		}
		/// <summary>
		/// Alias is not compared, so entries that differ only in alias are equal and hash alike.
		/// </summary>
		public override bool Equals(object a) {
			MappingEntry c;
			c = ((MappingEntry)(a));
			if ( !(this.Name==null && c.Name==null) && !((Name!=null && c.Name!=null) && Name.Equals(c.Name)) ) {
				return false;
			}
			if ( !(this.Source==null && c.Source==null) && !((Source!=null && c.Source!=null) && Source.Equals(c.Source)) ) {
				return false;
			}
			if ( !(this.Target==null && c.Target==null) && !((Target!=null && c.Target!=null) && Target.Equals(c.Target)) ) {
				return false;
			}
			return true;
		}
		public override int GetHashCode() {
			unchecked {
				// With all three fields null the hash is ((17*31)*31)*31 = 506447; unchecked lets
				// larger results wrap instead of throwing.
				int h = 17;
				h = h * 31 + (Name == null ? 0 : Name.GetHashCode());
				h = h * 31 + (Source == null ? 0 : Source.GetHashCode());
				h = h * 31 + (Target == null ? 0 : Target.GetHashCode());
				return h;
			}
		}
		}

}
