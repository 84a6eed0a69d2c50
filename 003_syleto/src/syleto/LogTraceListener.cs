/*
 * Trace listener that forwards only TraceEvent messages to an LvA log, turning the event type into
 * a level with TraceLevelMapper.ToLevel; Write and WriteLine output is discarded.
 */
using syleto;
using System.Diagnostics;

namespace syleto {	
		internal sealed class LogTraceListener : TraceListener {
		private LvA log;
		
		internal LogTraceListener(string a, string c, int d) : base(a) {
			log = new LvA(c,99,d);
		}
		public override void Write(string a) {
		}
		public override void WriteLine(string a) {
		}
		public override void TraceEvent(TraceEventCache a, string c, TraceEventType d, int e, string g) {
			int h = TraceLevelMapper.ToLevel(d);
			this.WriteEntry(h,g);
		}
		private void WriteEntry(int a, string c) {
			log.qM(a,null,c);
		}
		}

}
