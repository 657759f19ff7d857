/*
 * Produces an enveloped XML-DSig signature carrying a XAdES QualifyingProperties object and
 * inserts it into a UBL document's ext:ExtensionContent element. SignXml builds the signature with
 * XadesXml, whose ID lookup also searches the signature's own data objects so the SignedProperties
 * reference can be resolved while digests are computed. OpenStoreAndGetCertificate finds a
 * certificate by serial number in the current user's personal store for SignXml to use.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Security.Cryptography.Xml;

namespace Dorlevel.EFatura.Utility
{
    /// <summary>
    /// GelenSignedXmlWorkAround
    /// </summary>
    public sealed class XadesXml : SignedXml
    
    {
        public XadesXml(XmlDocument doc)
            : base(doc)
        { }

        /// <summary>
        /// When the base lookup finds nothing in the document, it runs an XPath for an element
        /// whose Id attribute equals idValue against the signature's data object nodes, returning
        /// the result from the first node it reaches.
        /// </summary>
        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            XmlElement elem = base.GetIdElement(document, idValue);

            if (elem == null)
            {
                foreach (DataObject dataObject in Signature.ObjectList)
                {
                    foreach (XmlNode node in dataObject.Data)
                    {
                        return (System.Xml.XmlElement)node.SelectSingleNode("//*[@Id='" + idValue + "']");
                    }
                }
            }

            return elem;
        }
    }

    /// <summary>
    /// XML Dokumanın Enveloped olarak imzalanması ve ardından Xades tipinde bilgilerin de imzadan sonra eklenmesi için method.
    /// </summary>
    public static class XMLSign
    {
        #region [ Private Fields ]

        /// <summary>
        /// Joined with the caller's identifier to form element Ids; identifier "1" gives
        /// "Signature1", "SignedInfo1" and "SignedProperties1".
        /// </summary>
        private const string SIGNATURE = "Signature";
        private const string SIGNEDINFO = "SignedInfo";
        private const string SIGNATURE_PROP = "SignedProperties";

        private const string DIGEST_METHOD_SHA256 = "http://www.w3.org/2001/04/xmlenc#sha256";

        #endregion [ Private Fields ]

        #region [ Public Methods ]

        /// <summary>
        /// Xml dokümanı imzalar
        /// <param name="xmlDoc">İmzalanacak xml nesnesi</param>
        /// <param name="certificate">Sertifika</param>
        /// <param name="identifier"></param>
        /// </summary>
        public static void SignXml(XmlDocument xmlDoc, X509Certificate2 certificate, string identifier)
        {
            var signedXml = new XadesXml(xmlDoc);
            signedXml.SigningKey = certificate.PrivateKey;

            // Signature
            signedXml.Signature.Id = SIGNATURE + identifier;

            //Parmak izi ve imza algoritması belirleniyor.
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NWithCommentsTransformUrl;
            // RSA with SHA-256, so the certificate's private key must be an RSA key.
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
            signedXml.SignedInfo.Id = SIGNEDINFO + identifier;

            // KeyInfo bilgisi
            var keyInfo = new KeyInfo();
            // KeyInfo gets three clauses: issuer name, the RSA key values, and the certificate
            // with its subject name.
            keyInfo.AddClause(new KeyInfoName(certificate.IssuerName.Name));
            keyInfo.AddClause(new RSAKeyValue((RSA)certificate.PrivateKey));

            var keyInfoX509Data = new KeyInfoX509Data(certificate);
            keyInfoX509Data.AddSubjectName(certificate.SubjectName.Name);

            keyInfo.AddClause(keyInfoX509Data);
            signedXml.KeyInfo = keyInfo;

            #region [ Referanslar ]

            var xmlDocsd = new XmlDocument();
            // QualifyingProperties targets the signature by its Id and holds an empty
            // SignedProperties element whose Id the second reference points at.
            xmlDocsd.LoadXml(string.Format("<Object><xades:QualifyingProperties xmlns:xades=\"http://uri.etsi.org/01903/v1.3.2#\" Target=\"#{0}\"><xades:SignedProperties Id=\"{1}\" /></xades:QualifyingProperties></Object>", SIGNATURE + identifier, SIGNATURE_PROP + identifier));

            var data = new System.Security.Cryptography.Xml.DataObject();
            data.Data = xmlDocsd.DocumentElement.ChildNodes;

            signedXml.AddObject(data);

            // Registers an RSA-SHA256 signature description under the same URI set as
            // SignatureMethod above; this runs on every call.
            Security.Cryptography.CryptoConfig2.AddAlgorithm(typeof(Security.Cryptography.RSAPKCS1SHA256SignatureDescription), new[] { "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256" });

            var reference = new Reference
            {
                Uri = "",
                DigestMethod = DIGEST_METHOD_SHA256
            };

            // An empty Uri means the whole document; the enveloped transform excludes the
            // Signature element from this digest.
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);


            //Signed Property References
            //Add Reference from SignedProperties
            reference = new Reference
            {
                Id = "SignedProperties-Reference" + identifier,
                DigestMethod = DIGEST_METHOD_SHA256,
                Type = "http://uri.etsi.org/01903/v1.3.2#SignedProperties",
                Uri = "#SignedProperties" + identifier
            };

            // Digests the SignedProperties element from the data object with exclusive C14N;
            // resolving its Uri relies on XadesXml.GetIdElement.
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);


            #endregion

            // Runs after both references and the object are added, since the signature covers
            // SignedInfo with both digests.
            signedXml.ComputeSignature();

            // Get Signature
            XmlElement xmlDigitalSignature = signedXml.GetXml();

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsmgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            XmlElement extensionContent = (XmlElement)xmlDoc.SelectSingleNode("//ext:ExtensionContent", nsmgr);
            if (extensionContent == null)
                throw new Exception("ExtensionContent node cannot be found in xml document.");

            // ImportNode copies the signature element into xmlDoc so it can be appended under the
            // first ExtensionContent found.
            extensionContent.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));
        }

        /// <summary>
        /// Imzalama için gerekli sertifikayı Current User sertifikaları arasından, Serial No'ya göre çeker.
        /// </summary>
        /// <param name="serialNumber">Sertifikanın Serial numarası</param>
        /// <returns>X509Certificate2 tipinde sertifika nesnesi</returns>
        public static X509Certificate2 OpenStoreAndGetCertificate(string serialNumber)
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                // With validOnly true only certificates that pass validation are returned; an
                // empty result makes [0] throw, which becomes "Certificate cannot be found", and
                // the store is closed either way.
                return store.Certificates.Find(X509FindType.FindBySerialNumber, serialNumber, true)[0];
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new Exception("Certificate cannot be found");
            }
            finally
            {
                store.Close();
            }
        }

        #endregion [ Public Methods ]
    }
}
