using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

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
		private byte[] pfx;
		private string extendedKeyUsage = "";
		private string keyUsage = "";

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

		// the extended key usages (OIDs, comma separated) a certificate made for this one gets
		public void R(string usage)
		{
			extendedKeyUsage = usage ?? "";
		}

		// the key usages ("Digital Signatures, Key Encryption") a certificate made for this one gets
		public void g(string usage)
		{
			keyUsage = usage ?? "";
		}

		internal string ExtendedKeyUsage()
		{
			return extendedKeyUsage;
		}

		internal string KeyUsage()
		{
			return keyUsage;
		}

		// a certificate made here (LbW), with its key as a PKCS#12 file with an empty password
		internal void Set(X509Certificate2 created, byte[] pkcs12)
		{
			certificate = created;
			pfx = pkcs12;
			subject = created.Subject;
		}

		/// <summary>
		/// Writes a certificate made here, with its key, to a PFX file under the given password.
		/// </summary>
		internal void Save(string file, string filePassword)
		{
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			store.Load(new MemoryStream(pfx), new char[0]);
			using (FileStream output = File.Create(file))
			{
				store.Save(output, (filePassword ?? "").ToCharArray(), new SecureRandom());
			}
		}

		// the certificate, Base64 encoded X.509 (PEM)
		public byte[] u()
		{
			if (certificate == null)
			{
				return new byte[0];
			}
			return Encoding.ASCII.GetBytes("-----BEGIN CERTIFICATE-----\r\n" + Convert.ToBase64String(certificate.RawData, Base64FormattingOptions.InsertLineBreaks) + "\r\n-----END CERTIFICATE-----\r\n");
		}

		// the key algorithm: 1 RSA, 2 DSA, 0 none or other
		public int Am()
		{
			object key = sW();
			return key is LbT ? 1 : key is LWf ? 2 : 0;
		}

		// the public key: LbT (RSA) or LWf (DSA); null for none or another algorithm
		public object sW()
		{
			if (certificate == null)
			{
				return null;
			}
			object key = new X509CertificateParser().ReadCertificate(certificate.RawData).GetPublicKey();
			if (key is RsaKeyParameters)
			{
				return new LbT((RsaKeyParameters)key);
			}
			if (key is DsaPublicKeyParameters)
			{
				return new LWf((DsaPublicKeyParameters)key);
			}
			return null;
		}
	}
}
