namespace syleto
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using Org.BouncyCastle.Asn1;
    using Org.BouncyCastle.Asn1.X509;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Generators;
    using Org.BouncyCastle.Crypto.Operators;
    using Org.BouncyCastle.Math;
    using Org.BouncyCastle.Pkcs;
    using Org.BouncyCastle.Security;
    using Org.BouncyCastle.X509;

    /// <summary>
    /// Makes a self-signed certificate with a new key into the certificate given by i: options
    /// ("name=value"; KeySize is the one that counts here), the key algorithm (V: 1 RSA), the
    /// validity in days (R), the signature hash (b: SHA1, SHA256), then d(subject, serial) makes
    /// it. The key usages come from the certificate (LNS.R, LNS.g).
    /// </summary>
    internal class LbW
    {
        private static readonly Dictionary<string, int> KeyUsages = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "Digital Signatures", KeyUsage.DigitalSignature },
            { "Digital Signature", KeyUsage.DigitalSignature },
            { "Non Repudiation", KeyUsage.NonRepudiation },
            { "Key Encryption", KeyUsage.KeyEncipherment },
            { "Data Encryption", KeyUsage.DataEncipherment },
            { "Key Agreement", KeyUsage.KeyAgreement },
            { "Certificate Signing", KeyUsage.KeyCertSign },
            { "CRL Signing", KeyUsage.CrlSign },
        };

        private LNS certificate;
        private int keyAlgorithm = 1;
        private int keySize = 2048;
        private int days = 365;
        private string signatureAlgorithm = "SHA256";

        public LbW(object owner, object sync)
        {
        }

        public void d(string option)
        {
            int equals = option.IndexOf('=');
            if (equals > 0 && string.Equals(option.Substring(0, equals).Trim(), "KeySize", StringComparison.OrdinalIgnoreCase))
            {
                this.keySize = int.Parse(option.Substring(equals + 1).Trim());
            }
        }

        public void i(LNS target)
        {
            this.certificate = target;
        }

        public void V(int algorithm)
        {
            if (algorithm != 1)
            {
                throw new NotSupportedException("Only RSA keys are made here.");
            }
            this.keyAlgorithm = algorithm;
        }

        public LNS u()
        {
            return this.certificate;
        }

        public void R(int validDays)
        {
            this.days = validDays;
        }

        public void b(string algorithm)
        {
            this.signatureAlgorithm = algorithm;
        }

        /// <summary>
        /// Makes the certificate for the subject ("CN=..,O=..,S=..,E=..") with the serial number.
        /// </summary>
        public void d(string subject, int serial)
        {
            SecureRandom random = new SecureRandom();
            RsaKeyPairGenerator keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(random, this.keySize));
            AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();

            List<DerObjectIdentifier> names = new List<DerObjectIdentifier>();
            List<string> values = new List<string>();
            foreach (string part in subject.Split(','))
            {
                int equals = part.IndexOf('=');
                string name = part.Substring(0, equals).Trim().ToUpperInvariant();
                names.Add((DerObjectIdentifier)X509Name.DefaultLookup[name == "S" ? "st" : name.ToLowerInvariant()]);
                values.Add(part.Substring(equals + 1).Trim());
            }
            X509Name dn = new X509Name(names, values);

            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ValueOf(serial));
            generator.SetIssuerDN(dn);
            generator.SetSubjectDN(dn);
            generator.SetNotBefore(DateTime.UtcNow.AddMinutes(-5));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(this.days));
            generator.SetPublicKey(pair.Public);
            int usage = 0;
            foreach (string part in this.certificate.KeyUsage().Split(','))
            {
                int bit;
                if (KeyUsages.TryGetValue(part.Trim(), out bit))
                {
                    usage |= bit;
                }
            }
            if (usage != 0)
            {
                generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(usage));
            }
            List<DerObjectIdentifier> purposes = new List<DerObjectIdentifier>();
            foreach (string part in this.certificate.ExtendedKeyUsage().Split(','))
            {
                if (part.Trim().Length > 0)
                {
                    purposes.Add(new DerObjectIdentifier(part.Trim()));
                }
            }
            if (purposes.Count > 0)
            {
                generator.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(purposes));
            }
            Org.BouncyCastle.X509.X509Certificate made = generator.Generate(new Asn1SignatureFactory(this.signatureAlgorithm + "WITHRSA", pair.Private, random));

            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("certificate", new AsymmetricKeyEntry(pair.Private), new X509CertificateEntry[] { new X509CertificateEntry(made) });
            MemoryStream pkcs12 = new MemoryStream();
            store.Save(pkcs12, new char[0], random);
            this.certificate.Set(new X509Certificate2(pkcs12.ToArray(), "", X509KeyStorageFlags.Exportable), pkcs12.ToArray());
        }
    }
}
