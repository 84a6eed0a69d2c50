/*
 * Converts between integer log levels 0 to 3 and TraceEventType values; LogTraceListener uses
 * ToLevel.
 */
using System.Diagnostics;
using syleto;

namespace syleto {	
		internal sealed class TraceLevelMapper {
		internal static TraceEventType ToEventType(int a) {
			TraceEventType c;
			if (a==0) {
				c = TraceEventType.Critical;
				} else {
				if (a==1) {
					c = TraceEventType.Warning;
					} else {
					if (a==2) {
						c = TraceEventType.Information;
						} else {
						if (a==3) {
							c = TraceEventType.Verbose;
							} else {
							// Any level outside 0 to 3 becomes Verbose, the same as 3.
							c = TraceEventType.Verbose;
						}
					}
				}
			}
			return c;
		}
		internal static int ToLevel(TraceEventType a) {
			int c;
			if (a==TraceEventType.Critical) {
				c = 0;
				} else {
				if (a==TraceEventType.Warning) {
					c = 1;
					} else {
					if (a==TraceEventType.Information) {
						c = 2;
						} else {
						if (a==TraceEventType.Verbose) {
							c = 3;
							} else {
							// Types other than the four listed, such as Error, map to 3, so
							// ToLevel(ToEventType(n)) returns n only for n in 0 to 3.
							c = 3;
						}
					}
				}
			}
			return c;
		}
		}

}
