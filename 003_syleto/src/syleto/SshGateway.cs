/*
 * Runs an iGX-based SSH gateway on its own thread and logs its events through a TraceLog. Start
 * calls C(C(), b()) under syncRoot and starts a thread whose Run keeps calling H() while running
 * is true; an exception there is logged and triggers Stop. Added forwards are recorded so that
 * Stop can call g(bindAddress, port) for each before l() and Dispose().
 */
using System;
using System.Threading;
using FileWriting;
using syleto;

namespace syleto {	
		internal sealed class SshGateway : iGX {
		private Thread eventThread;
		private readonly TraceLog logger;
		private bool running;
		private diu<ForwardEntry> forwards = new diu<ForwardEntry>();
		private object syncRoot = new object();
		/// <summary>
		/// Every forward is added and removed on this address, the IPv4 any-address.
		/// </summary>
		private static string bindAddress = "0.0.0.0";
		
		protected internal SshGateway(TraceLog c) {
			logger = c;
			running = false;
		}
		public void SetLogPackets(bool c) {
			// A bool concatenates as "True" or "False", so this passes, for example,
			// "LogSSHPackets=True".
			p("LogSSHPackets="+""+c);
		}
		public void AddForward(int c, string e, int h) {
			ForwardEntry n = new ForwardEntry();
			n.LocalPort = c;
			n.RemoteHost = e;
			n.RemotePort = h;
			this.forwards.Add(n);
			p(bindAddress,c,e,h);
		}
		public void RemoveForward(int c) {
			// Scans from the end and removes only the last entry with this local port; g is called
			// even when none matched.
			for ( int e = this.forwards.m() - 1; e >= 0; e-- ) {
				ForwardEntry h = this.forwards.Yr(e);
				if ( h.LocalPort == c ) {
					this.forwards.RemoveAt(e);
					break;
				}
			}
			g(bindAddress,c);
		}
		public void SetAcceptedFingerprint(string c) {
			p("SSHAcceptServerHostKeyFingerPrint="+c);
		}
		public void Start() {
			lock (syncRoot) {
				this.C(this.C(),this.b());
				// eventThread is never reset, so only the first Start creates and starts a thread.
				if ( null == this.eventThread ) {
					this.eventThread = new Thread(new ThreadStart(this.Run));
					running = true;
					this.eventThread.Start();
				}
			}
		}
		public void Stop() {
			lock (syncRoot) {
				// A repeated Stop returns here without tearing down again.
				if ( !running ) {
					return;
				}
				using (dmv<ForwardEntry> n = this.forwards.x()) {
					while ( n.MoveNext() ) {
						g(bindAddress,n.Current.LocalPort);
					}
				}
				l();
				this.Dispose();
				running = false;
			}
		}
		public void Run() {
			while ( running ) {
				try {
					this.H();
				} catch (Exception c) {
					logger.Write(0,"",ib.jW(c));
					Stop();
				}
			}
		}
		public bool IsRunning() {
			bool c;
			lock (syncRoot) {
				c = running;
			}
			return c;
		}
		public override void w(string c, string e, string h, int n, string o, int q, bool[] s) {
			base.w(c,e,h,n,o,q,s);
		}
		public override void YP(int c, string e) {
			TraceLog n = logger;
			int o = 2;
			string q = "";
			n.Write(o,q,"SSH Gateway Event(fireConnected): Status Code "+""+c+", Description "+""+e);
		}
		public override void rt(string c, int e, string h) {
			TraceLog o = logger;
			int q = 2;
			string s = "";
			o.Write(q,s,"SSH Gateway Event(fireConnectionStatus): Status Code "+""+e+", Description"+""+h);
		}
		public override void Yt(int c, string e) {
			TraceLog n = logger;
			int o = 2;
			string q = "";
			n.Write(o,q,"SSH Gateway Event(fireDisconnected): Status Code "+""+c+", Description "+""+e);
		}
		/// <summary>
		/// Error events use level 0; the other status events use 2.
		/// </summary>
		public override void Yv(int c, string e) {
			TraceLog n = logger;
			int o = 0;
			string q = "";
			n.Write(o,q,"SSH Gateway Event(fireError): Status Code "+""+c+", Description "+""+e);
		}
		public override void nD(string c) {
			logger.Write(2,"","SSH Gateway Event(fireSSHStatus): Description "+""+c);
		}
		}

}
