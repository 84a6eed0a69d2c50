using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;

namespace syleto
{
	/// <summary>
	/// One accepted connection: a thread receives and passes the data to AG; d sends. Ao tells
	/// that the connection (or its TLS) is established, oP that data may be sent, AD that it is
	/// closed.
	/// </summary>
	internal abstract class LiJ : LiC
	{
		protected internal object P = new object();
		private LiO owner;
		private Socket socket;
		private Stream stream;
		private string id;
		private string remoteHost;
		private int remotePort;
		private bool connected;
		private object sendLock = new object();

		protected LiJ(LiO owner, Socket socket, string id, string name)
		{
			this.owner = owner;
			this.socket = socket;
			this.id = id;
			if (socket != null)
			{
				this.stream = new NetworkStream(socket, true);
				IPEndPoint remote = (IPEndPoint)socket.RemoteEndPoint;
				this.remoteHost = remote.Address.ToString();
				this.remotePort = remote.Port;
				this.connected = true;
			}
		}

		// the connection id
		public string d()
		{
			return id;
		}

		// sends the bytes
		public void d(byte[] data, byte flags)
		{
			lock (sendLock)
			{
				stream.Write(data, 0, data.Length);
				stream.Flush();
			}
		}

		// closes the connection
		public void dA()
		{
			connected = false;
			if (stream != null)
			{
				stream.Close();
			}
		}

		public bool dG()
		{
			return connected;
		}

		// disconnects
		public void dH()
		{
			if (connected && socket != null)
			{
				try
				{
					socket.Shutdown(SocketShutdown.Both);
				}
				catch (SocketException)
				{
				}
			}
			dA();
		}

		/// <summary>
		/// Takes the server side of a TLS handshake with the engine's certificate, then raises Ao
		/// again.
		/// </summary>
		public void dL()
		{
			dL(null);
		}

		// the same, where the client's first TLS bytes already came with the data received before
		public void dL(byte[] pending)
		{
			SslStream ssl = new SslStream(pending == null || pending.Length == 0 ? stream : new PendingStream(pending, stream), false);
			ssl.AuthenticateAsServer(owner.oo().Certificate(), owner.authenticateClients, false);
			stream = ssl;
			Ao(0, remoteHost);
		}

		// reads the bytes already received first, then the connection
		private sealed class PendingStream : Stream
		{
			private readonly byte[] pending;
			private int position;
			private readonly Stream inner;

			public PendingStream(byte[] pending, Stream inner)
			{
				this.pending = pending;
				this.inner = inner;
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				if (position < pending.Length)
				{
					int n = Math.Min(count, pending.Length - position);
					Array.Copy(pending, position, buffer, offset, n);
					position += n;
					return n;
				}
				return inner.Read(buffer, offset, count);
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				inner.Write(buffer, offset, count);
			}

			public override void Flush()
			{
				inner.Flush();
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					inner.Dispose();
				}
				base.Dispose(disposing);
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
		}

		// the remote address
		public string dW()
		{
			return remoteHost;
		}

		// the remote port
		public int du()
		{
			return remotePort;
		}

		// connected
		public virtual void Ao(int code, string description)
		{
		}

		// disconnected
		public virtual void AD(int code, string description)
		{
		}

		// data received
		public virtual void AG(byte[] data, bool received)
		{
		}

		// ready to send
		public virtual void oP()
		{
		}

		// starts the receiving thread
		internal void Begin()
		{
			Thread thread = new Thread(Receive);
			thread.IsBackground = true;
			thread.Start();
		}

		private void Receive()
		{
			try
			{
				Ao(0, remoteHost);
				oP();
				byte[] buffer = new byte[8192];
				while (true)
				{
					int count = stream.Read(buffer, 0, buffer.Length);
					if (count <= 0)
					{
						break;
					}
					byte[] data = new byte[count];
					Array.Copy(buffer, data, count);
					AG(data, true);
				}
			}
			catch (Exception e)
			{
				// A read on a connection closed here ends the loop without an error.
				if (connected)
				{
					owner.qL(id, 1, e.Message);
				}
			}
			finally
			{
				dA();
				AD(0, remoteHost);
			}
		}
	}
}
