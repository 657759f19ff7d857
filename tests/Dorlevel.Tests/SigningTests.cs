using System;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using Dorlevel.EFatura;
using Dorlevel.EFatura.DataObjects.Entity;
using EFatura.Utility;
using EFaturaConsole.Tests;
using EFaturaContracts;
using SignatureVerifier;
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
