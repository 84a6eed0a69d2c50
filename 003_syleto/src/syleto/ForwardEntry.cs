/*
 * Record of one forward, which SshGateway.RemoveForward finds by LocalPort.
 */
using syleto;

namespace syleto {	
		internal sealed class ForwardEntry {
		public int LocalPort;
		public string RemoteHost;
		public int RemotePort;
		
		public ForwardEntry() {
		}
		}

}
