using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Dorlevel.EFatura;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.Utility;
using EFatura.Utility;
using EFaturaConsole.Tests;
using EFaturaContracts;
using SignatureVerifier;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.Tsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Xunit;

namespace Dorlevel.Tests
{
    /// <summary>
    /// XAdES signatures of an invoice, with the SoftHSM2 smart card (LocalSigner) and with the test certificate (TestPfxSigner),
    /// checked by SignatureVerifier as EnvelopeHelper.ValidateSignature reads a received document.
    /// </summary>
    public class SigningTests
    {
        private static XmlDocument Unsigned()
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(new EFaturaFacade { Obj = ModelTests.Invoice() }.SerializeObject());
            return doc;
        }

        private static VerificationResult[] Verify(string signedXml)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(signedXml);
            using (var verifier = new SignatureVerifier.SignatureVerifier(doc))
                return verifier.Verify().ToArray();
        }

        private static Org.BouncyCastle.X509.X509Certificate Certificate(string name, out AsymmetricCipherKeyPair key)
        {
            var keys = GeneratorUtilities.GetKeyPairGenerator("RSA");
            keys.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            key = keys.GenerateKeyPair();
            var certificate = new X509V3CertificateGenerator();
            certificate.SetSerialNumber(BigInteger.One);
            certificate.SetIssuerDN(new X509Name(name));
            certificate.SetSubjectDN(new X509Name(name));
            certificate.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certificate.SetNotAfter(DateTime.UtcNow.AddDays(1));
            certificate.SetPublicKey(key.Public);
            return certificate.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private));
        }

        private static void AssertValidAndTamperProof(XmlDocument signed, string signer)
        {
            var xml = signed.OuterXml;
            Assert.Contains("<SignatureValue Id=\"s4242\">", xml);
            var results = Verify(xml);
            Assert.Equal(signer, results.Single(r => r.Label == "İmza Sertifikası" && r.Status == VerificationStatus.Info).Message);
            Assert.DoesNotContain(results, r => r.Status == VerificationStatus.Nok);
            Assert.Equal(VerificationStatus.Ok, results.Single(r => r.Label == "İmza Tutarlılığı").Status);

            var changedContent = Verify(xml.Replace(">118.5</cbc:PayableAmount>", ">118.6</cbc:PayableAmount>"));
            Assert.Equal(VerificationStatus.Nok, changedContent.Single(r => r.Label == "İmza Tutarlılığı").Status);
            Assert.Equal(VerificationStatus.Ok, changedContent.Single(r => r.Label == "İmza Yapısı").Status);

            Assert.Equal("No Signature Found", Verify(Unsigned().OuterXml).Single().Message);
        }

        [Fact]
        public void TestCertificate_SignsAnInvoiceThatVerifies()
        {
            var doc = Unsigned();
            new TestPfxSigner(doc, "4242").SignDocument();
            AssertValidAndTamperProof(doc, "testkurum01");
        }

        [Fact]
        public void ASignatureValueThatDoesNotVerifyTheSignedInfo_IsAFaultySignatureStructure()
        {
            var doc = Unsigned();
            new TestPfxSigner(doc, "4242").SignDocument();
            var xml = doc.OuterXml;
            var value = doc.GetElementsByTagName("SignatureValue", "http://www.w3.org/2000/09/xmldsig#")[0].InnerText;
            var bytes = Convert.FromBase64String(value);
            bytes[5] ^= 0x55;

            // A value that no longer decrypts to a digest, and one whose SHA-256 digest is not the SHA-512 that SignatureMethod names.
            foreach (var signed in new[] { xml.Replace(value, Convert.ToBase64String(bytes)), xml.Replace("#rsa-sha256\"", "#rsa-sha512\"") })
                Assert.Equal(VerificationStatus.Nok, Verify(signed).Single(r => r.Label == "İmza Yapısı").Status);
        }

        [Fact]
        public void ASecondSignature_IsCheckedWithItsOwnCertificateAndOnItsOwn()
        {
            var doc = Unsigned();
            new TestPfxSigner(doc, "4242").SignDocument();
            doc.GetElementsByTagName("SignatureValue", "http://www.w3.org/2000/09/xmldsig#")[0].InnerText = "?";
            var second = Certificate("CN=Second Signer", out var key);
            var pfx = new Pkcs12StoreBuilder().Build();
            pfx.SetKeyEntry("second", new AsymmetricKeyEntry(key.Private), new[] { new X509CertificateEntry(second) });
            var bytes = new MemoryStream();
            pfx.Save(bytes, "x".ToCharArray(), new SecureRandom());
            XMLSign.SignXml(doc, new X509Certificate2(bytes.ToArray(), "x"), "4243");

            var results = Verify(doc.OuterXml);
            Assert.Equal(new[] { "testkurum01", "Second Signer" }, results.Where(r => r.Label == "İmza Sertifikası" && r.Status == VerificationStatus.Info).Select(r => r.Message));
            Assert.Equal(new[] { VerificationStatus.Nok, VerificationStatus.Ok }, results.Where(r => r.Label == "İmza Yapısı").Select(r => r.Status).ToArray());
        }

        [Fact]
        public void ATimestampThatIsNoBase64_IsReportedAsNoTimestamp()
        {
            var doc = Unsigned();
            new TestPfxSigner(doc, "4242").SignDocument();
            var properties = (XmlElement)doc.GetElementsByTagName("QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#")[0];
            var unsigned = properties.AppendChild(doc.CreateElement(properties.Prefix, "UnsignedProperties", properties.NamespaceURI))
                .AppendChild(doc.CreateElement(properties.Prefix, "UnsignedSignatureProperties", properties.NamespaceURI))
                .AppendChild(doc.CreateElement(properties.Prefix, "SignatureTimeStamp", properties.NamespaceURI))
                .AppendChild(doc.CreateElement(properties.Prefix, "EncapsulatedTimeStamp", properties.NamespaceURI));
            unsigned.InnerText = "?";

            Assert.Equal("İmza zaman damgası içermemektedir", Verify(doc.OuterXml).Single(r => r.Label == "Zaman Damgası").Message);
        }

        [Fact]
        public void TimestampToken_ItsSignerTakesTheTokensGenerationTimeAsItsTimeOfSign()
        {
            var tsa = Certificate("CN=Test TSA", out var key);

            // The token of a signature value: its generation time, not the signer's own signing time (now), is the time of sign.
            var signatureValue = new byte[] { 1, 2, 3 };
            var genTime = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            var tstInfo = new TstInfo(new DerObjectIdentifier("1.2.3"), new MessageImprint(new AlgorithmIdentifier(NistObjectIdentifiers.IdSha256), DigestUtilities.CalculateDigest("SHA256", signatureValue)),
                new DerInteger(1), new DerGeneralizedTime(genTime), null, DerBoolean.False, null, null, null);
            var token = new CmsSignedDataGenerator();
            token.AddSigner(key.Private, tsa, CmsSignedGenerator.DigestSha256);
            token.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new[] { tsa })));
            var signedData = token.Generate(PkcsObjectIdentifiers.IdCTTstInfo.Id, new CmsProcessableByteArray(tstInfo.GetEncoded()), true);

            var cms = new Cms(new CmsSignedData(signedData.GetEncoded()), null, new TimeStampedDataReference(signatureValue));
            Assert.True(cms.globalMatch);
            Assert.Equal(genTime.ToLocalTime(), cms.signers.Single().timeOfSign);
        }

        [Fact]
        public void XmlSign_SignsAnInvoiceWithACertificateAndItsKey()
        {
            var certificate = new X509Certificate2(Path.Combine(GibJobs.Root, "004_Dorlevel", "src", "EFatura", "Resources", "413031_testkurum01_test_com_tr.pfx"), "<pfx-password>");
            var doc = Unsigned();
            XMLSign.SignXml(doc, certificate, "4242");

            var results = Verify(doc.OuterXml);
            Assert.DoesNotContain(results, r => r.Status == VerificationStatus.Nok);
            Assert.Equal(VerificationStatus.Ok, results.Single(r => r.Label == "İmza Tutarlılığı").Status);
        }

        [Fact]
        public void SmartCard_SignsAnInvoiceThatVerifies()
        {
            var token = Token.Instance;
            Environment.SetEnvironmentVariable("SOFTHSM2_CONF", token.Conf);
            var slot = new DeviceInfo(token.Library, token.Pin).Slots.Single(s => s.SlotId == token.Slot);
            var settings = new TBLEIMZAREG
            {
                SEAL_LIBRARY = token.Library,
                SEAL_PASSWORD = NCipherUtility.Encrypt<AesManaged>(token.Pin),
                SLOTID = slot.SlotId,
                CERTIFICATE_HANDLE = slot.SignerCertificates[0].HandleId,
                PRIVATEKEY_HANDLE = slot.SignerPrivateKeys[0].HandleId,
                PUBLICKEY_HANDLE = slot.SignerPublicKeys[0].HandleId
            };

            var doc = Unsigned();
            new LocalSigner(doc, "4242", settings).SignDocument(false);
            AssertValidAndTamperProof(doc, "Dorlevel Test Signer");
        }
    }
}
