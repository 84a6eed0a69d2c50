using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace syleto {
	/// <summary>
	/// An SSH client over SSH.NET: user, password or key, host and port are set first, C(host,
	/// port) connects, p(bind, port, host, port) forwards a port of the server to host:port here.
	/// The server's host key is trusted when its MD5 fingerprint is the one accepted through the
	/// "SSHAcceptServerHostKeyFingerPrint" option, or when the events receiver accepts it.
	/// </summary>
	internal class iGX : IDisposable {
		private iGA events;
		private string user;
		private string password;
		private string host;
		private int port = 22;
		private int authMode = 2;
		private int timeout = 60;
		private PrivateKeyFile key;
		private string acceptedFingerprint;
		private SshClient client;
		private List<ForwardedPortRemote> forwards = new List<ForwardedPortRemote>();
		private Dictionary<string, string> options = new Dictionary<string, string>();

		public iGX() {
		}

		public iGX(iGA events) {
			this.events = events;
		}

		// the user
		public void W(string user) {
			this.user = user;
		}

		// the password
		public void E(string password) {
			this.password = password;
		}

		// the host
		public void C(string host) {
			this.host = host;
		}

		public string C() {
			return host;
		}

		// the port
		public void f(int port) {
			this.port = port;
		}

		public int b() {
			return port;
		}

		// the authentication: 1 key and password, 2 password, 3 public key, 4 keyboard-interactive
		public void i(int authMode) {
			this.authMode = authMode;
		}

		/// <summary>
		/// The private key: store is a key file's path or the key itself, storePassword its
		/// passphrase.
		/// </summary>
		public void a(int storeType, byte[] store, string storePassword, string subject) {
			string path = Encoding.UTF8.GetString(store);
			if (File.Exists(path)) {
				key = ib.TO(storePassword) ? new PrivateKeyFile(path) : new PrivateKeyFile(path, storePassword);
			} else {
				key = ib.TO(storePassword) ? new PrivateKeyFile(new MemoryStream(store)) : new PrivateKeyFile(new MemoryStream(store), storePassword);
			}
		}

		// the timeout in seconds
		public void O(int seconds) {
			this.timeout = seconds;
		}

		// sets an option "name=value"
		public void p(string option) {
			int index = option.IndexOf('=');
			string name = index < 0 ? option : option.Substring(0, index);
			string value = index < 0 ? "" : option.Substring(index + 1);
			options[name] = value;
			if (ib.dk(name, "SSHAcceptServerHostKeyFingerPrint")) {
				acceptedFingerprint = value;
			}
		}

		// connects and logs in
		public void C(string host, int port) {
			this.host = host;
			this.port = port;
			List<AuthenticationMethod> methods = new List<AuthenticationMethod>();
			if (authMode == 4) {
				KeyboardInteractiveAuthenticationMethod interactive = new KeyboardInteractiveAuthenticationMethod(user);
				interactive.AuthenticationPrompt += delegate(object sender, AuthenticationPromptEventArgs e) {
					foreach (AuthenticationPrompt prompt in e.Prompts) {
						prompt.Response = password;
					}
				};
				methods.Add(interactive);
			} else if (authMode != 3) {
				methods.Add(new PasswordAuthenticationMethod(user, password ?? ""));
			}
			// a key that was set is offered with the password (1, multi-factor, and 2, which the
			// gateway keeps while it sets the key) and alone with 3
			if (key != null && authMode != 4) {
				methods.Add(new PrivateKeyAuthenticationMethod(user, key));
			}
			ConnectionInfo info = new ConnectionInfo(host, port, user, methods.ToArray());
			info.Timeout = TimeSpan.FromSeconds(timeout);
			client = new SshClient(info);
			client.HostKeyReceived += OnHostKey;
			client.ErrorOccurred += delegate(object sender, ExceptionEventArgs e) {
				Yv(1, e.Exception.Message);
			};
			client.Connect();
			YP(0, "Connected");
		}

		// disconnects
		public void l() {
			if (client != null) {
				if (client.IsConnected) {
					client.Disconnect();
					Yt(0, "Disconnected");
				}
			}
		}

		/// <summary>
		/// Forwards connections to port on the server (bound to bindAddress) to host:hostPort.
		/// </summary>
		public void p(string bindAddress, int port, string host, int hostPort) {
			forwards.Add(new ForwardedPortRemote(Address(bindAddress), (uint)port, Address(host), (uint)hostPort));
			Forward(forwards[forwards.Count - 1]);
		}

		// an address such as 0.0.0.0 as it is (SSH.NET looks names up, and refuses that one)
		private static IPAddress Address(string host) {
			IPAddress address;
			return IPAddress.TryParse(host, out address) ? address : Dns.GetHostAddresses(host)[0];
		}

		private void Forward(ForwardedPortRemote forward) {
			client.AddForwardedPort(forward);
			forward.Start();
		}

		// ends the forward of the server's port; a lost connection has ended it already
		public void g(string bindAddress, int port) {
			foreach (ForwardedPortRemote forward in forwards.ToArray()) {
				if (forward.BoundPort == port) {
					forwards.Remove(forward);
					if (client != null && client.IsConnected) {
						forward.Stop();
						client.RemoveForwardedPort(forward);
					}
				}
			}
		}

		/// <summary>
		/// Waits for events. A lost connection is made again with its forwards when the
		/// "AutoReconnect" option is not 0, up to "MaxRetryCount" times (below 0: without end)
		/// "RetryInterval" seconds apart; else, or when all fail, this throws.
		/// </summary>
		public void H() {
			Thread.Sleep(500);
			if (client == null || client.IsConnected) {
				return;
			}
			string text;
			int retries = 0;
			int interval = 0;
			if (options.TryGetValue("AutoReconnect", out text) && text != "0") {
				options.TryGetValue("MaxRetryCount", out text);
				int.TryParse(text, out retries);
				retries = retries < 0 ? int.MaxValue : retries;
				options.TryGetValue("RetryInterval", out text);
				int.TryParse(text, out interval);
			}
			for (int attempt = 1; attempt <= retries; attempt++) {
				Thread.Sleep(interval * 1000);
				try {
					client.Dispose();
					C(host, port);
					foreach (ForwardedPortRemote forward in forwards.ToArray()) {
						ForwardedPortRemote again = new ForwardedPortRemote(forward.BoundHostAddress, forward.BoundPort, forward.HostAddress, forward.Port);
						forwards[forwards.IndexOf(forward)] = again;
						Forward(again);
					}
					return;
				} catch (Exception e) {
					Yv(attempt, e.Message);
				}
			}
			throw new SshConnectionException(ResourceMessages.Format("The connection fails."));
		}

		public void Dispose() {
			if (client != null) {
				client.Dispose();
				client = null;
			}
		}

		private void OnHostKey(object sender, HostKeyEventArgs e) {
			string fingerprint = e.FingerPrintMD5;
			bool[] accepted = new bool[] { !ib.TO(acceptedFingerprint) && ib.dk(acceptedFingerprint, fingerprint) };
			if (events != null) {
				events.r(e.HostKey, fingerprint, e.HostKeyName, "", "", "", accepted);
			}
			e.CanTrust = accepted[0];
		}

		public virtual void w(string c, string e, string h, int n, string o, int q, bool[] s) {
		}

		// connected
		public virtual void YP(int code, string description) {
		}

		// connection status
		public virtual void rt(string connection, int code, string description) {
		}

		// disconnected
		public virtual void Yt(int code, string description) {
		}

		// error
		public virtual void Yv(int code, string description) {
		}

		// SSH status
		public virtual void nD(string message) {
		}
	}
}
