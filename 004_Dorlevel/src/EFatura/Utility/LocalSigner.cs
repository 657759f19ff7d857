/*
 * Signs a UBL XML document in place with an enveloped XAdES signature, using a PKCS#11 device
 * whose slot, key and certificate handles come from a settings record. The constructor checks
 * those handles, builds the XadesSignedXml with the device settings, and rewrites the document's
 * stylesheet file name and cbc:URI values to point at the signature id. Those edits happen before
 * SignDocument digests the document, so the signature covers them. SignDocument opens or reuses
 * the slot, session, login and certificate held in PkcsInfo, adds the references, computes the
 * signature and appends it under ext:ExtensionContent.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using EFaturaContracts;
using EFaturaContracts.Native;
using EFaturaContracts.Pkcs;
using Microsoft.Xades;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using EFaturaContracts.Exceptions;
using Dorlevel.EFatura.DataObjects.Entity;

namespace EFatura.Utility
{
    /// <summary>
    /// Each instance is tied to one document and one signature id, and its constructor has already
    /// modified that document.
    /// </summary>
    public class LocalSigner
    {
        private const string DigestMethodSha256 = "http://www.w3.org/2001/04/xmlenc#sha256";

        private X509Certificate2 _certificate;
        private X509Chain _chain;

        private readonly XmlDocument _envelopedSignatureXmlDocument;
        private readonly XadesSignedXml _xadesSignedXml;

        private readonly string _signatureValueId;
        private readonly string _signatureValueIdWithoutPrefix;

        private readonly TBLEIMZAREG _signatureSettings;
        /// <summary>
        /// Holds device state between calls: slot, session, login flag, certificate and RSA
        /// parameters are reused when already set, so passing the same PkcsInfo to several signers
        /// avoids reopening the device.
        /// </summary>
        public PkcsInfo PkcsInfo { get; set; }

        /// <summary>
        /// Constructor method
        /// </summary>
        /// <param name="doc">The XmlDocument to be signed as XML signature</param>
        /// <param name="signatureValueId">A numeric identifier for XML signature should be given by under "s", like s12345</param>
        /// <param name="signatureSettings">Initial settings container for library initialization</param>
        public LocalSigner(XmlDocument doc, string signatureValueId, TBLEIMZAREG signatureSettings)
        {
            _signatureSettings = signatureSettings;

            // Only the four nullable handle fields are checked here; SEAL_LIBRARY and
            // SEAL_PASSWORD are used below without a null check.
            if (_signatureSettings.CERTIFICATE_HANDLE == null || _signatureSettings.PRIVATEKEY_HANDLE == null || _signatureSettings.PUBLICKEY_HANDLE == null || _signatureSettings.SLOTID == null)
            {
                throw new Exception("Imza bilgileri tanimlamalari eksik lutfen CERTIFICATE_HANDLE|PRIVATEKEY_HANDLE|PUBLICKEY_HANDLE|SLOTID degerlerini kontrol ediniz");
            }
           
            _envelopedSignatureXmlDocument = doc;
            _xadesSignedXml = new XadesSignedXml(_envelopedSignatureXmlDocument)
            {
                SignatureSettings = new NSignatureSettings
                {
                    CertificateHandle = _signatureSettings.CERTIFICATE_HANDLE.Value,
                    LibraryPath = _signatureSettings.SEAL_LIBRARY,
                    Password = NCipherUtility.Decrypt<AesManaged>(_signatureSettings.SEAL_PASSWORD),
                    PrivateKeyHandle = _signatureSettings.PRIVATEKEY_HANDLE.Value,
                    PublicKeyHandle = _signatureSettings.PUBLICKEY_HANDLE.Value
                }
            };
            // For signatureValueId "12345" this gives "s12345", from which ids such as
            // "Signature_s12345" and "XadesObject_s12345" are built. The unprefixed value is kept
            // for the xslt file name.
            _signatureValueId = "s" + signatureValueId;
            _signatureValueIdWithoutPrefix = signatureValueId;

            // Both document edits must run before signing, because the whole-document reference
            // digests them.
            UpdateXsltFileName();
            UpdateExternalReference();
        }

        /// <summary>
        /// It is very generic method;
        /// Reference creation
        /// sign process (RSAPKCS1SHA256Signature)
        /// Some signedinfo parameters (canonicalization method, target)
        /// Add unsigned/signed propertes
        /// Get(import) key from NCipher device
        /// Create hash from the whole document
        /// Create unsigned signed Xades signature
        /// Insert "Signature" under the eld Invoice->UBLExtensions->UBLExtension->ExtensionContent
        /// </summary>
        /// <param name="withTimeStamp"></param>
        public void SignDocument(bool withTimeStamp)
        {
            try
            {
                if (PkcsInfo == null)
                {
                    PkcsInfo = new PkcsInfo();
                }

                // A new PKCS#11 API object is created on every call, even when the slot and
                // session below are reused from an earlier call.
                PkcsInfo.Pkcs11Api = new NPkcs11(_signatureSettings.SEAL_LIBRARY);
                if (PkcsInfo.PkcsSlot == null)
                {
                    // SLOTID is cast to uint; a negative setting would wrap to a large slot
                    // number.
                    PkcsInfo.PkcsSlot = Helpers.GetUsableSlot(PkcsInfo.Pkcs11Api, (uint)_signatureSettings.SLOTID.Value);
                }

                if (PkcsInfo.PkcsSlot == null)
                {
                    throw new Exception("Cihaz bilgilerine erişilemedi. Cihazınızın takılı ya da bağlantısının yapılı olduğundan emin olunuz");
                }


                // The session is opened only once per PkcsInfo and is reused for later signings.
                if (PkcsInfo.PkcsSession == null)
                {
                    PkcsInfo.PkcsSession = PkcsInfo.PkcsSlot.OpenSession(false);
                }

                try
                {
                    // A device that reports CKR_USER_ALREADY_LOGGED_IN is treated as logged in, so
                    // a shared session does not fail on a second login. Any other PKCS#11 error
                    // goes to the outer handler.
                    if (!PkcsInfo.LoggedIn)
                    {
                        PkcsInfo.PkcsSession.Login(CKU.CKU_USER, NCipherUtility.Decrypt<AesManaged>(_signatureSettings.SEAL_PASSWORD));
                    }
                }
                catch (Pkcs11Exception ex)
                {
                    if (ex.RV != CKR.CKR_USER_ALREADY_LOGGED_IN)
                    {
                        throw;
                    }
                }

                PkcsInfo.LoggedIn = true;
                List<ObjectAttribute> attrib = new List<ObjectAttribute>();
                attrib.Add(new ObjectAttribute((uint)CKA.CKA_VALUE, (uint)_signatureSettings.PRIVATEKEY_HANDLE.Value));

                PkcsInfo.PkcsSession.FindAllObjects(attrib);

                _xadesSignedXml.PkcsSession = PkcsInfo.PkcsSession;
                _xadesSignedXml.UseConsole = false;

                // The certificate is read from the device only on first use. GetCertificate may
                // leave it null, which the check below turns into an exception.
                if (PkcsInfo.Certificate2 == null)
                {
                    GetCertificate(PkcsInfo.PkcsSession);
                }

                _certificate = PkcsInfo.Certificate2;
                if (_certificate == null)
                {
                    throw new Exception("Sertifika bilgisi bulunamadı");
                }

                // An empty Uri refers to the whole document. The enveloped transform leaves the
                // signature element itself out of the digest.
                var reference = new Reference
                {
                    Uri = "",
                    DigestMethod = DigestMethodSha256
                };
                var env = new XmlDsigEnvelopedSignatureTransform();
                reference.AddTransform(env);

                _xadesSignedXml.AddReference(reference);

                // Revocation is not checked (NoCheck), so Build depends only on the chain itself.
                _chain = new X509Chain
                {
                    ChainPolicy =
                {
                    RevocationFlag = X509RevocationFlag.EntireChain,
                    RevocationMode = X509RevocationMode.NoCheck,
                    UrlRetrievalTimeout = new TimeSpan(0, 0, 30),
                    VerificationFlags = X509VerificationFlags.NoFlag
                }
                };

                // AddCertificateInfoToSignature, which sets SigningKey and KeyInfo, runs only when
                // the chain builds; when Build returns false this class sets neither.
                if (_chain.Build(_certificate))
                    AddCertificateInfoToSignature();

                _xadesSignedXml.Signature.Id = $"Signature_{_signatureValueId}";
                // SignedInfo is canonicalized with inclusive C14N keeping comments, while the
                // SignedProperties reference below uses exclusive C14N.
                _xadesSignedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments";

                var xadesObject = new XadesObject
                {
                    Id = $"XadesObject_{_signatureValueId}",
                    QualifyingProperties = { Target = $"#Signature_{_signatureValueId}" }
                };
                // This id is what the second reference's Uri points at, for example
                // "#SignedPropertiesId_s12345".
                xadesObject.QualifyingProperties.SignedProperties.Id = $"SignedPropertiesId_{_signatureValueId}";

                AddSignedSignatureProperties(xadesObject.QualifyingProperties.SignedProperties.SignedSignatureProperties);

                _xadesSignedXml.AddXadesObject(xadesObject);

                // The last entry in SignedInfo.References is removed before the SignedProperties
                // reference is added, so the final list depends on what AddXadesObject appended.
                _xadesSignedXml.SignedInfo.References.RemoveAt(_xadesSignedXml.SignedInfo.References.Count - 1);

                reference = new Reference
                {
                    DigestMethod = DigestMethodSha256,
                    Type = "http://uri.etsi.org/01903/v1.3.2#SignedProperties",
                    Uri = "#" + xadesObject.QualifyingProperties.SignedProperties.Id
                };
                reference.AddTransform(new XmlDsigExcC14NTransform());
                _xadesSignedXml.AddReference(reference);

                _xadesSignedXml.ComputeSignature();
                _xadesSignedXml.SignatureValueId = _signatureValueId;
                var nsMgr = new XmlNamespaceManager(_envelopedSignatureXmlDocument.NameTable);
                nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
                nsMgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
                // SelectSingleNode returns the first ExtensionContent in document order, so with
                // several UBLExtension entries the signature goes into the first one.
                var extensionElement = (XmlElement)_envelopedSignatureXmlDocument.SelectSingleNode("//ext:ExtensionContent", nsMgr);

                if (extensionElement == null)
                {
                    throw new Exception("ExtensionContent node cannot be found in xml document.");
                }

                // The signature XML is imported into the target document so that it can be
                // appended there as a child.
                extensionElement.AppendChild(_envelopedSignatureXmlDocument.ImportNode(_xadesSignedXml.GetXml(), true));
            }
            catch (Pkcs11Exception ex)
            {

                // Known PKCS#11 return codes are turned into plain exceptions with user-facing
                // messages. Unknown codes, and CKR_FUNCTION_FAILED from any method other than
                // C_GetSlotList, rethrow the original Pkcs11Exception. Non-PKCS#11 exceptions are
                // not caught here.
                switch (ex.RV)
                {
                    case CKR.CKR_PIN_INCORRECT:
                        throw new Exception("Hatalı pin");
                    case CKR.CKR_PIN_INVALID:
                        throw new Exception("Pin geçersiz karakterler içermektedir.");
                    case CKR.CKR_PIN_LOCKED:
                        throw new Exception("Pin kilitlendi");
                    case CKR.CKR_PIN_EXPIRED:
                        throw new Exception("Pin süresi doldu");
                    case CKR.CKR_DEVICE_ERROR:
                    case CKR.CKR_DEVICE_REMOVED:
                        throw new Exception("Cihaz hatası. Lütfen cihaza bağlantınız olduğunu kontrol ediniz");
                    case CKR.CKR_OBJECT_HANDLE_INVALID:
                        throw new Exception("Cihaz içerisinde erişilmek istenilen nesne bulunamadı. Ayarlarınızı kontrol ediniz");
                    case CKR.CKR_FUNCTION_FAILED:
                        if (ex.Method == "C_GetSlotList")
                        {
                            throw new Exception("Cihaz üzerindeki slot listesi alınamadı. Cihaz ayarlarının düzgün yapıldığını kontrol ediniz");
                        }
                        throw;
                    default:
                        throw;

                }
            }
        }
        

        /// <summary>
        /// Adding unsigned signed properties
        /// </summary>
        /// <param name="signedSignatureProperties">SignedSignatureProperties holder</param>
        private void AddSignedSignatureProperties(SignedSignatureProperties signedSignatureProperties)
        {
            var xmlDocument = new XmlDocument();
            // Fills the XAdES SigningCertificate with issuer name, decimal serial number and a
            // SHA-256 digest of the certificate's DER bytes.
            var cert = new Cert { IssuerSerial = { X509IssuerName = _certificate.IssuerName.Name } };
            // The certificate's hex serial is parsed as base 16: "0A1B" becomes 2587. A serial
            // longer than 16 hex digits does not fit in a ulong and throws OverflowException.
            cert.IssuerSerial.X509SerialNumber = Convert.ToUInt64(_certificate.SerialNumber, 16).ToString();
            cert.CertDigest.DigestMethod.Algorithm = DigestMethodSha256;
            SHA256 sha = new SHA256Managed();
            cert.CertDigest.DigestValue = sha.ComputeHash(_certificate.RawData);
            signedSignatureProperties.SigningCertificate.CertCollection.Add(cert);
            // SigningTime is local machine time, not UTC.
            signedSignatureProperties.SigningTime = DateTime.Now;
            signedSignatureProperties.SignaturePolicyIdentifier.SignaturePolicyImplied = false;
            var role = new ClaimedRole();
            // A claimed signer role with the fixed element Role holding "supplier" is added; its
            // first child is the loaded element.
            xmlDocument.LoadXml("<Role>supplier</Role>");
            role.AnyXmlElement = (XmlElement)xmlDocument.FirstChild;
            signedSignatureProperties.SignerRole.ClaimedRoles.ClaimedRoleCollection.Add(role);
        }

        /// <summary>
        /// Adding key info
        /// </summary>
        private void AddCertificateInfoToSignature()
        {
            // A null Modulus means the public key has not yet been read for this PkcsInfo, so the
            // device is queried once and the result is cached.
            if (PkcsInfo.RSAParams.Modulus == null)
            {
                var publicKeyHandle = new ObjectHandle((uint)_signatureSettings.PUBLICKEY_HANDLE.Value);
                // here the id and label of key is already known
                List<CKA> querylist = new List<CKA>();
                querylist.Add(CKA.CKA_MODULUS);
                querylist.Add(CKA.CKA_PUBLIC_EXPONENT);
                querylist.Add(CKA.CKA_LABEL);
                var rsaparameters = new List<ObjectAttribute>();
                
                // The attributes come back in query order, so index 0 is the modulus and index 1
                // the public exponent; the label is requested but not used.
                rsaparameters = PkcsInfo.PkcsSession.GetAttributeValue(publicKeyHandle, querylist);
                if (rsaparameters == null)
                {
                    throw new Exception("Özel anahtar bilgisine erişilemedi");
                }

                var rsaParam = new RSAParameters
                {
                    Modulus = rsaparameters[0].GetValueAsByteArray(),
                    Exponent = rsaparameters[1].GetValueAsByteArray()
                };
                PkcsInfo.RSAParams = rsaParam;
            }

            var rsa1 = new RSACryptoServiceProvider();
            // The provider holds only the modulus and exponent read from the device. It serves as
            // SigningKey and supplies the RSAKeyValue clause.
            rsa1.ImportParameters(PkcsInfo.RSAParams);
            
            _xadesSignedXml.SigningKey = rsa1;

            // KeyInfo carries three clauses: the issuer name as a KeyName, the RSA public key, and
            // the X509 data with the certificate and its subject name.
            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoName(_certificate.IssuerName.Name));
            keyInfo.AddClause(new RSAKeyValue(rsa1));

            var keyInfoData = new KeyInfoX509Data(_certificate);
            keyInfoData.AddSubjectName(_certificate.SubjectName.Name);

            keyInfo.AddClause(keyInfoData);
            _xadesSignedXml.KeyInfo = keyInfo;
        }

        /// <summary>
        /// Load certificate from device by certificate handle and then
        /// create an object that represents the certificate
        /// </summary>
        /// <param name="session">The locked session that is created by NCIPHER device</param>
        private void GetCertificate(Session session)
        {
            // The certificate is read by the configured handle; CKA_VALUE, the first queried
            // attribute, holds the certificate's DER bytes.
            var certificateHandle = new ObjectHandle((uint)_signatureSettings.CERTIFICATE_HANDLE.Value);
            List<CKA> querylist = new List<CKA>();
            querylist.Add(CKA.CKA_VALUE);
            querylist.Add(CKA.CKA_LABEL);
            var certificateAttributes = new List<ObjectAttribute>();
            certificateAttributes = session.GetAttributeValue(certificateHandle, querylist);
            // An empty result leaves PkcsInfo.Certificate2 unset, and SignDocument then throws its
            // certificate-not-found exception.
            if (certificateAttributes.Count == 0)
            {
                return;
            }

            PkcsInfo.Certificate2 = new X509Certificate2(certificateAttributes[0].GetValueAsByteArray());
        }

        /// <summary>
        /// Sets the filename attribute of the first cbc:EmbeddedDocumentBinaryObject to the
        /// unprefixed id plus ".xslt", for example "12345.xslt". It does nothing when the element
        /// or the attribute is absent.
        /// </summary>
        private void UpdateXsltFileName()
        {
            var nsMgr = new XmlNamespaceManager(_envelopedSignatureXmlDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            nsMgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");

            var node = (XmlElement)_envelopedSignatureXmlDocument.SelectSingleNode("//cbc:EmbeddedDocumentBinaryObject", nsMgr);

            if (node != null)
            {
                var xmlAttribute = node.Attributes["filename"];

                if (xmlAttribute != null)
                {
                    xmlAttribute.Value = $"{_signatureValueIdWithoutPrefix}.xslt";
                }
            }
        }

        /// <summary>
        /// Points every cbc:URI in the document at the signature, for example "#Signature_s12345".
        /// The one URI under
        /// BillingReference/AdditionalDocumentReference/Attachment/ExternalReference is left
        /// unchanged.
        /// </summary>
        private void UpdateExternalReference()
        {
            var nsMgr = new XmlNamespaceManager(_envelopedSignatureXmlDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            nsMgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            nsMgr.AddNamespace("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");

            var uriNodes = _envelopedSignatureXmlDocument.SelectNodes("//cbc:URI", nsMgr);

            if (uriNodes == null)
            {
                return;
            }

            // Only the first URI on this path is excluded; if the path matches more than one node,
            // the others are still rewritten.
            var uriNode = _envelopedSignatureXmlDocument.SelectSingleNode("//cac:BillingReference/cac:AdditionalDocumentReference/cac:Attachment/cac:ExternalReference/cbc:URI", nsMgr);

            foreach (var node in uriNodes)
            {
                var uriAttribute = (XmlElement)node;
                if (uriAttribute != null && !uriAttribute.Equals(uriNode))
                {
                    uriAttribute.InnerText = $"#Signature_{_signatureValueId}";
                }
            }
        }
    }
}
