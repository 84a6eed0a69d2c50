/*
 * Rule with a Pattern, Filter and Limit, equal to another RuleEntry only when all three match.
 */
using System;
using syleto;

namespace syleto {	
		internal class RuleEntry {
		public string Pattern;
		public string Filter;
		public int Limit;
		
		public override bool Equals(object a) {
			RuleEntry c;
			if ( !(a is RuleEntry) ) {
				return false;
			}
			c = ((RuleEntry)(a));
			// Strings count as equal when both are null or both are set and equal.
			if ( !(this.Pattern==null && c.Pattern==null) && !((Pattern!=null && c.Pattern!=null) && Pattern.Equals(c.Pattern)) ) {
				return false;
			}
			if ( !(this.Filter==null && c.Filter==null) && !((Filter!=null && c.Filter!=null) && Filter.Equals(c.Filter)) ) {
				return false;
			}
			if ( this.Limit!=c.Limit ) {
				return false;
			}
			return true;
		}
		}

}
