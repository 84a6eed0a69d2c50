using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace syleto
{
	/// <summary>
	/// The listening socket of an engine: i(true) binds the host and port and listens, each call
	/// of Wq waits a short while for a connection and hands it to As; ov closes the listener and
	/// the connections.
	/// </summary>
	internal abstract class LiO : dHk
	{
		private object owner;
		private string host;
		private int port;
		private int maxConnections;
		private int keepAliveTime;
		private int keepAliveInterval;
		private bool keepAlive;
		private int tlsStartMode;
		internal bool authenticateClients;
		private LNS certificate;
		private Socket listener;
		private dmW connections = new dmW();
		private int lastId;

		protected LiO(object owner, object lockObject)
		{
			this.owner = owner;
			this.P = lockObject;
		}

		// the port to listen on
		public void oc(int port)
		{
			this.port = port;
		}

		// the host (an address or a name) to bind; empty binds every address
		public void W(string host)
		{
			this.host = host;
		}

		public void oF(int maxConnections)
		{
			this.maxConnections = maxConnections;
		}

		// keep-alive time in milliseconds
		public void Cq(int time)
		{
			this.keepAliveTime = time;
		}

		public void Cx(int interval)
		{
			this.keepAliveInterval = interval;
		}

		public void CO(bool enabled)
		{
			this.keepAlive = enabled;
		}

		// how TLS begins on the accepted connections: 2 = the session starts it itself (LiJ.dL),
		// which is how every connection here begins
		public void x(int mode)
		{
			this.tlsStartMode = mode;
		}

		public void oA(LNS certificate)
		{
			this.certificate = certificate;
		}

		// ask clients for their certificate
		public void oL(bool enabled)
		{
			this.authenticateClients = enabled;
		}

		public LNS oo()
		{
			return certificate;
		}

		// the accepted connections by id
		public dmW H()
		{
			return connections;
		}

		// opens (true) or closes (false) the listening socket
		public void i(bool listening)
		{
			lock (connections)
			{
				if (listening && listener == null)
				{
					IPAddress address = IPAddress.Any;
					if (!ib.TO(host) && !IPAddress.TryParse(host, out address))
					{
						address = null;
						foreach (IPAddress candidate in Dns.GetHostAddresses(host))
						{
							if (address == null || candidate.AddressFamily == AddressFamily.InterNetwork && address.AddressFamily != AddressFamily.InterNetwork)
							{
								address = candidate;
							}
						}
					}
					Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					try
					{
						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
						socket.Bind(new IPEndPoint(address, port));
						socket.Listen(100);
					}
					catch
					{
						socket.Close();
						throw;
					}
					listener = socket;
				}
				else if (!listening && listener != null)
				{
					listener.Close();
					listener = null;
				}
			}
		}

		/// <summary>
		/// Waits up to half a second for a connection; an accepted one is offered to qw, then
		/// handed to As and its receiving begins.
		/// </summary>
		public void Wq()
		{
			Socket current = listener;
			if (current == null)
			{
				Thread.Sleep(100);
				return;
			}
			Socket socket;
			try
			{
				if (!current.Poll(500000, SelectMode.SelectRead))
				{
					return;
				}
				socket = current.Accept();
			}
			catch (SocketException)
			{
				return;
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			IPEndPoint remote = (IPEndPoint)socket.RemoteEndPoint;
			bool[] accept = new bool[] { maxConnections <= 0 || connections.Count < maxConnections };
			qw(remote.Address.ToString(), remote.Port, accept);
			if (!accept[0])
			{
				socket.Close();
				return;
			}
			if (keepAlive || keepAliveTime > 0)
			{
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
			}
			string id = Interlocked.Increment(ref lastId).ToString();
			LiC session = As(socket, id);
			lock (connections)
			{
				connections.H(id, session);
			}
			LiJ connection = session as LiJ;
			if (connection != null)
			{
				connection.Begin();
			}
		}

		// stops listening and closes the connections
		public void ov()
		{
			i(false);
			dmf enumerator;
			lock (connections)
			{
				enumerator = connections.i();
			}
			while (enumerator.Uo())
			{
				LiJ connection = connections.C((string)enumerator.UU()) as LiJ;
				if (connection != null)
				{
					connection.dA();
				}
			}
		}

		// a connection is established
		public void u(string sessionId, int code, string description)
		{
			qq(sessionId, code, description);
		}

		// a connection is closed
		public void l(string sessionId, int code, string description)
		{
			lock (connections)
			{
				connections.Remove(sessionId);
			}
			qr(sessionId, code, description);
		}

		// sets ("name=value") or reads ("name") an option; the engines handle their own
		protected internal virtual string Ur(dHm option)
		{
			return "";
		}

		// makes the session for an accepted socket
		protected internal abstract LiC As(Socket socket, string sessionId);

		// connected
		protected internal virtual void qq(string sessionId, int code, string message)
		{
		}

		// connection request: clear accept[0] to refuse
		protected internal virtual void qw(string remoteAddress, int remotePort, bool[] accept)
		{
		}

		// disconnected
		protected internal virtual void qr(string sessionId, int code, string message)
		{
		}

		// error
		protected internal virtual void qL(string sessionId, int code, string message)
		{
		}
	}
}
