/*
 * Builds one certificate per Build call, each time with a new 2048-bit RSA key pair. The issuer
 * name and signing key come from Issuer when it is set, and from the new certificate's own subject
 * and key otherwise. Extensions follow from isCA: CA certificates may sign certificates and CRLs,
 * and other certificates get server-authentication usages. The BouncyCastle certificate and its
 * private key go through an in-memory PKCS#12 blob to become a .NET X509Certificate2 whose key is
 * exportable. A result can serve as the Issuer of the next Build, so a root, an intermediate and a
 * server certificate can be chained. SubjectName must be set before Build, as an X.500 name string
 * such as "CN=Example".
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace IxdaLin
{
    /// <summary>
    /// Builds an RSA certificate with its private key. Without an Issuer the certificate signs itself and is a CA;
    /// with an Issuer it is signed by the issuer's key, and is itself a CA only when Intermediate is true.
    /// </summary>
    public class X509Certificate2Builder
    {
        public string SubjectName { get; set; }
        public X509Certificate2 Issuer { get; set; }
        /// <summary>
        /// Defaults to true, so a certificate with an Issuer is a CA unless this is set to false;
        /// it has no effect without an Issuer.
        /// </summary>
        public bool Intermediate { get; set; } = true;

        private const int KeyStrength = 2048;
        private const string SignatureAlgorithm = "SHA256WithRSA";

        public X509Certificate2 Build()
        {
            SecureRandom random = new SecureRandom();

            RsaKeyPairGenerator keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(random, KeyStrength));
            AsymmetricCipherKeyPair keyPair = keyGenerator.GenerateKeyPair();

            X509Name subject = new X509Name(SubjectName);
            X509Name issuerName = subject;
            AsymmetricKeyParameter signingKey = keyPair.Private;
            Org.BouncyCastle.X509.X509Certificate issuerCert = null;
            if (Issuer != null)
            {
                issuerCert = DotNetUtilities.FromX509Certificate(Issuer);
                issuerName = issuerCert.SubjectDN;
                // Issuer must carry its private key.
                signingKey = DotNetUtilities.GetKeyPair(Issuer.PrivateKey).Private;
            }
            // No Issuer: CA. Issuer and Intermediate true: CA. Issuer and Intermediate false:
            // end-entity.
            bool isCA = Issuer == null || Intermediate;

            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            // 63 random bits give 0 to 2^63-1; adding one makes the serial always positive and
            // never zero.
            generator.SetSerialNumber(new BigInteger(63, random).Add(BigInteger.One));
            generator.SetIssuerDN(issuerName);
            generator.SetSubjectDN(subject);
            // Backdated by one day, so machines whose clocks run somewhat behind still see the
            // certificate as valid; it expires ten years after creation.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(10));
            generator.SetPublicKey(keyPair.Public);
            // Marked critical, with no path-length limit.
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(isCA));
            if (isCA)
            {
                generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign));
            }
            else
            {
                generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.KeyEncipherment));
                // Server authentication is the only extended usage, so the certificate suits a TLS
                // server, not a client.
                generator.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyPurposeID.id_kp_serverAuth));
            }
            if (issuerCert != null)
            {
                // Derived from the issuer's public key, which lets a verifier match this
                // certificate to its issuer; a self-signed certificate gets none.
                generator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false,
                    new AuthorityKeyIdentifier(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(issuerCert.GetPublicKey())));
            }

            // Signed with SHA-256 and RSA by the issuer's key, or by the new key itself when there
            // is no Issuer.
            Org.BouncyCastle.X509.X509Certificate certificate =
                generator.Generate(new Asn1SignatureFactory(SignatureAlgorithm, signingKey, random));

            // Hand the certificate and its key to .NET as PKCS#12, so that the key is usable by SslStream and exportable
            // when this certificate issues the next one.
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("key", new AsymmetricKeyEntry(keyPair.Private), new[] { new X509CertificateEntry(certificate) });
            // New for every call and used only between Save and the X509Certificate2 constructor.
            string password = Guid.NewGuid().ToString("N");
            using (MemoryStream pfx = new MemoryStream())
            {
                store.Save(pfx, password.ToCharArray(), random);
                // Exportable allows the private key to be read out again, which is what the Issuer
                // branch of a later Build needs.
                return new X509Certificate2(pfx.ToArray(), password, X509KeyStorageFlags.Exportable);
            }
        }
    }
}
