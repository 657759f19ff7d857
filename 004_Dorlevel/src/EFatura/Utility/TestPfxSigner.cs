/*
 * Signs a UBL XML document with a XAdES enveloped signature, using an RSA key and certificate read
 * from an embedded PKCS#12 resource. The constructor loads the key, then rewrites the XSLT
 * attachment file name and the cbc:URI values so they carry the signature id. These edits happen
 * before SignDocument runs, so the document digest covers them. SignDocument adds the document
 * reference, the key info and the qualifying properties, then swaps in a SignedProperties
 * reference. It computes the signature and appends it into the document's ext:ExtensionContent,
 * changing the caller's XmlDocument in place.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using EFatura.Properties;
using Microsoft.Xades;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using RSACryptoServiceProvider = System.Security.Cryptography.RSACryptoServiceProvider;

namespace EFatura.Utility
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TestPfxSigner
    {
        private readonly X509Certificate2 _x509Certificate2;
        /// <summary>
        /// Private half of the key pair, read from the same store alias as _x509Certificate2;
        /// AddCertificateInfoToSignature turns it into the signing key.
        /// </summary>
        private readonly RsaPrivateCrtKeyParameters _asymmetricKeyEntry;
        private const string DigestMethodSha256 = "http://www.w3.org/2001/04/xmlenc#sha256";
        private readonly XmlDocument _envelopedSignatureXmlDocument;
        private readonly XadesSignedXml _xadesSignedXml;
        /// <summary>
        /// Signature id with an "s" prefix: "ABC" becomes "sABC". It goes into every Id and
        /// #Signature_ reference, while _signatureValueIdWithoutPrefix keeps "ABC" for the XSLT
        /// file name.
        /// </summary>
        private readonly string _signatureValueId;
        private readonly string _signatureValueIdWithoutPrefix;

        public TestPfxSigner(XmlDocument doc, string signatureValueId)
        {
            _envelopedSignatureXmlDocument = doc;
            // Bound to the same document, so the empty-Uri reference added in SignDocument
            // resolves to this whole document.
            _xadesSignedXml = new XadesSignedXml(_envelopedSignatureXmlDocument);
            _signatureValueId = signatureValueId;

            using (var s = new MemoryStream(Resources._413031_testkurum01_test_com_tr))
            {
                var builder = new Pkcs12StoreBuilder();
                var store = builder.Build();
                store.Load(s, "<pfx-password>".ToCharArray());

                var keyEntryEnumerator = store.Aliases.GetEnumerator();

                // Every alias overwrites both fields, so with several aliases the last one
                // enumerated is used. Each alias read must hold an RSA private key, or
                // GetKey(...).Key or the cast throws.
                while (keyEntryEnumerator.MoveNext())
                {
                    var certificateEntry = store.GetCertificate(keyEntryEnumerator.Current.ToString());
                    _asymmetricKeyEntry = (RsaPrivateCrtKeyParameters)store.GetKey(keyEntryEnumerator.Current.ToString()).Key;
                    var x509Certificate = certificateEntry.Certificate;
                    _x509Certificate2 = new X509Certificate2(x509Certificate.GetEncoded());
                }
            }
            
            _signatureValueId = "s" + signatureValueId;
            _signatureValueIdWithoutPrefix = signatureValueId;
            
            // Both edits run before any signing, so the enveloped document reference later digests
            // the updated values.
            UpdateXsltFileName();
            UpdateExternalReference();
        }

        public void SignDocument()
        {
            // An empty Uri means the whole containing document. The enveloped transform leaves the
            // Signature element out of the digest, so inserting it afterwards does not change the
            // digest.
            var reference = new Reference { Uri = "", DigestMethod = DigestMethodSha256 };

            var env = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);

            _xadesSignedXml.AddReference(reference);

            AddCertificateInfoToSignature();

            // With id "ABC" the ids become Signature_sABC, XadesObject_sABC and
            // SignedPropertiesId_sABC, and the qualifying properties target #Signature_sABC.
            _xadesSignedXml.Signature.Id = string.Format("Signature_{0}", _signatureValueId);
            _xadesSignedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigCanonicalizationWithCommentsUrl;

            var xadesObject = new XadesObject
            {
                Id = string.Format("XadesObject_{0}", _signatureValueId),
                QualifyingProperties = { Target = string.Format("#Signature_{0}", _signatureValueId) }
            };
            xadesObject.QualifyingProperties.SignedProperties.Id = string.Format("SignedPropertiesId_{0}", _signatureValueId);
            AddSignedSignatureProperties(xadesObject.QualifyingProperties.SignedProperties.SignedSignatureProperties);

            _xadesSignedXml.AddXadesObject(xadesObject);

            // Whatever reference is last in SignedInfo at this point is removed. A SHA-256
            // reference of the SignedProperties type, pointing at #SignedPropertiesId_<id> with
            // exclusive canonicalization, takes its place.
            _xadesSignedXml.SignedInfo.References.RemoveAt(_xadesSignedXml.SignedInfo.References.Count - 1);
            reference = new Reference
            {
                DigestMethod = DigestMethodSha256,
                Type = "http://uri.etsi.org/01903/v1.3.2#SignedProperties",
                Uri = "#" + xadesObject.QualifyingProperties.SignedProperties.Id
            };
            reference.AddTransform(new XmlDsigExcC14NTransform());
            _xadesSignedXml.AddReference(reference);

            // All references and the key must be in place before this call, since the SignedInfo
            // is signed here.
            _xadesSignedXml.ComputeLocalSignature();
            _xadesSignedXml.SignatureValueId = _signatureValueId;


            XmlNamespaceManager nsMgr = new XmlNamespaceManager(_envelopedSignatureXmlDocument.NameTable);
            nsMgr.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            nsMgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");

            // Only the first ExtensionContent in document order receives the signature. Without
            // one, the method throws after the signature has already been computed.
            var extensionContentElement = (XmlElement)_envelopedSignatureXmlDocument.SelectSingleNode("//ext:ExtensionContent", nsMgr);
            if (extensionContentElement == null)
                throw new Exception(string.Format("ExtensionContent node cannot be found in xml document."));


            extensionContentElement.AppendChild(_envelopedSignatureXmlDocument.ImportNode(_xadesSignedXml.GetXml(), true));
        }

        private void AddSignedSignatureProperties(SignedSignatureProperties signedSignatureProperties)
        {
            XmlDocument temp = new XmlDocument();

            // The hex serial number is parsed as a 64-bit value and written in decimal, so "1A"
            // becomes "26". Serials longer than 16 hex digits make Convert throw
            // OverflowException.
            Cert cert = new Cert
            {
                IssuerSerial =
                {
                    X509IssuerName = _x509Certificate2.IssuerName.Name,
                    X509SerialNumber = Convert.ToUInt64(_x509Certificate2.SerialNumber, 16).ToString(),
                }
            };
            cert.CertDigest.DigestMethod.Algorithm = DigestMethodSha256;
            // The certificate digest is SHA-256 over the certificate's DER bytes.
            cert.CertDigest.DigestValue = System.Security.Cryptography.SHA256.Create().ComputeHash(_x509Certificate2.RawData);

            signedSignatureProperties.SigningCertificate.CertCollection.Add(cert);

            signedSignatureProperties.SigningTime = DateTime.Now;

            signedSignatureProperties.SignaturePolicyIdentifier.SignaturePolicyImplied = false;

            var claimedRole = new ClaimedRole();
            temp.LoadXml("<Role>supplier</Role>");
            claimedRole.AnyXmlElement = (XmlElement)temp.FirstChild;
            signedSignatureProperties.SignerRole.ClaimedRoles.ClaimedRoleCollection.Add(claimedRole);
        }

        private void AddCertificateInfoToSignature()
        {
            // The BouncyCastle CRT key is converted to RSAParameters and imported into a CSP
            // instance, which becomes the signing key.
            var msRsaParams = DotNetUtilities.ToRSAParameters(_asymmetricKeyEntry);
            var rsaCsp = new RSACryptoServiceProvider();
            rsaCsp.ImportParameters(msRsaParams);
            _xadesSignedXml.SigningKey = rsaCsp;

            // KeyInfo gets three clauses: the issuer name as key name, the RSA public key value,
            // and the certificate with its subject name.
            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoName(_x509Certificate2.IssuerName.Name));
            keyInfo.AddClause(new RSAKeyValue(rsaCsp));
            var keyData = new KeyInfoX509Data(_x509Certificate2);
            keyData.AddSubjectName(_x509Certificate2.SubjectName.Name);
            keyInfo.AddClause(keyData);
            _xadesSignedXml.KeyInfo = keyInfo;
        }

        /// <summary>
        /// Sets the filename attribute of the first cbc:EmbeddedDocumentBinaryObject to
        /// "&lt;id&gt;.xslt", for example "ABC.xslt". If there is no such element or attribute, the
        /// document is left unchanged.
        /// </summary>
        private void UpdateXsltFileName()
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(_envelopedSignatureXmlDocument.NameTable);
            nsMgr.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            nsMgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            nsMgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");

            var binaryElement = (XmlElement)_envelopedSignatureXmlDocument.SelectSingleNode("//cbc:EmbeddedDocumentBinaryObject", nsMgr);
            if (binaryElement == null)
                return;

            var filenameAttribute = binaryElement.Attributes["filename"];

            if (filenameAttribute == null)
                return;

            filenameAttribute.Value = string.Format("{0}.xslt", _signatureValueIdWithoutPrefix);
        }

        /// <summary>
        /// Points each cbc:URI at the signature, for example "#Signature_sABC", except the URI
        /// under BillingReference/AdditionalDocumentReference/Attachment/ExternalReference.
        /// </summary>
        private void UpdateExternalReference()
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(_envelopedSignatureXmlDocument.NameTable);
            nsMgr.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            nsMgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            nsMgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            nsMgr.AddNamespace("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");

            var externalReferenceNodes = _envelopedSignatureXmlDocument.SelectNodes("//cbc:URI", nsMgr);
            if (externalReferenceNodes == null)
                return;


            var signatureTemplateExternalReference = _envelopedSignatureXmlDocument.SelectSingleNode(
                "//cac:BillingReference/cac:AdditionalDocumentReference/cac:Attachment/cac:ExternalReference/cbc:URI", nsMgr);

            foreach (XmlElement externalReferenceNode in externalReferenceNodes)
            {
                // XmlElement uses reference equality here, so only that exact node is skipped.
                // When the path matches nothing, the template reference is null and no node is
                // skipped.
                if (externalReferenceNode == null || externalReferenceNode.Equals(signatureTemplateExternalReference))
                    continue;

                externalReferenceNode.InnerText = string.Format("#Signature_{0}", _signatureValueId);
            }
        }
    }
}
