using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace syleto
{
	/// <summary>
	/// A certificate as the settings name it: store type, store (a file or a system store name),
	/// password and subject ("*" takes the first certificate). PFX files and the user and machine
	/// stores are loaded when the certificate is created.
	/// </summary>
	internal class LNS
	{
		private int storeType;
		private byte[] store;
		private string password;
		private string subject;
		private X509Certificate2 certificate;

		public LNS()
		{
			this.storeType = 1;
			this.store = new byte[0];
			this.password = "";
			this.subject = "";
		}

		public LNS(int storeType, string store, string password, string subject)
		{
			this.storeType = storeType;
			this.store = Encoding.UTF8.GetBytes(store ?? "");
			this.password = password ?? "";
			this.subject = subject ?? "";
			if (storeType == 2)
			{
				this.certificate = new X509Certificate2(store, this.password, X509KeyStorageFlags.Exportable);
			}
			else if (storeType == 0 || storeType == 1)
			{
				X509Store systemStore = new X509Store(store, storeType == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
				systemStore.Open(OpenFlags.ReadOnly);
				try
				{
					foreach (X509Certificate2 item in systemStore.Certificates)
					{
						if (this.subject == "*" || item.Subject.IndexOf(this.subject, StringComparison.OrdinalIgnoreCase) >= 0)
						{
							this.certificate = item;
							break;
						}
					}
				}
				finally
				{
					systemStore.Close();
				}
			}
		}

		// the store type
		public int b()
		{
			return storeType;
		}

		// the store
		public byte[] y()
		{
			return store;
		}

		// the password
		public string T()
		{
			return password;
		}

		// the subject
		public string Ax()
		{
			return subject;
		}

		// what tells one certificate from another
		public string se()
		{
			if (certificate != null)
			{
				return certificate.Thumbprint;
			}
			return storeType + "|" + Encoding.UTF8.GetString(store) + "|" + subject;
		}

		// the loaded certificate, for the server side of TLS
		internal X509Certificate2 Certificate()
		{
			return certificate;
		}
	}
}
