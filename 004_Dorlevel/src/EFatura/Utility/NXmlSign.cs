/*
 * Signs a UBL XML document in place with an enveloped XAdES signature. The key material comes from
 * a hardware token, read through an external console process. The constructor checks the stored
 * token handles and decrypts the password, then obtains device information and takes the first
 * slot's first certificate. Before any digest is computed, it rewrites the document's XSLT file
 * name and URI references to the signature id. SignDocument then adds the document and
 * SignedProperties references, sets the key info when the certificate chain builds, and computes
 * the signature. It appends the result under ext:ExtensionContent. Both steps work on the same
 * XmlDocument the caller passed in.
 */
#region

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using EFaturaContracts;
using EFaturaContracts.Result;
using Microsoft.Xades;
using Dorlevel.EFatura.DataObjects.Entity;

#endregion

namespace EFatura.Utility
{
    public class NXmlSign
    {
        /// <summary>
        /// SHA-256 algorithm URI, used for both signature references and for the
        /// signing-certificate digest.
        /// </summary>
        private const string DigestMethodSha256 = @"http://www.w3.org/2001/04/xmlenc#sha256";

        private readonly X509Certificate2 _certificate;
        private X509Chain _chain;
        private readonly XmlDocument _envelopedSignatureXmlDocument;

        /// <summary>
        /// Built over the same XmlDocument that the finished signature is appended to.
        /// </summary>
        private readonly XadesSignedXml _xadesSignedXml;

        /// <summary>
        /// The id with an "s" prefix: for "ABC" it is "sABC", which gives ids such as
        /// "Signature_sABC".
        /// </summary>
        private readonly string _signatureValueId;
        /// <summary>
        /// The id as given, used only for the XSLT file name ("ABC.xslt").
        /// </summary>
        private readonly string _signatureValueIdWithoutPrefix;

        private readonly GetDeviceInfoResult _deviceInfoResult;

        /// <summary>
        /// The token settings row passed to the constructor; its handles, library path and
        /// encrypted password feed NSignatureSettings.
        /// </summary>
        public TBLEIMZAREG SignatureSettings;

        public NXmlSign(XmlDocument doc, string signatureValueId, TBLEIMZAREG signatureSettings)
        {
            SignatureSettings = signatureSettings;

            // All four handles must have values; otherwise the constructor throws before any
            // process is started or the document is touched.
            if (!(SignatureSettings.CERTIFICATE_HANDLE.HasValue && SignatureSettings.PRIVATEKEY_HANDLE.HasValue && SignatureSettings.PUBLICKEY_HANDLE.HasValue && SignatureSettings.SLOTID.HasValue))
                throw new Exception("Imza bilgileri tanimlamalari eksik lutfen CERTIFICATE_HANDLE|PRIVATEKEY_HANDLE|PUBLICKEY_HANDLE|SLOTID degerlerini kontrol ediniz");

            _envelopedSignatureXmlDocument = doc;

            var settings = new NSignatureSettings
            {
                CertificateHandle = SignatureSettings.CERTIFICATE_HANDLE.Value,
                LibraryPath = SignatureSettings.SEAL_LIBRARY,
                Password = NCipherUtility.Decrypt<AesManaged>(SignatureSettings.SEAL_PASSWORD),
                PrivateKeyHandle = SignatureSettings.PRIVATEKEY_HANDLE.Value,
                PublicKeyHandle = SignatureSettings.PUBLICKEY_HANDLE.Value,
                SlotId = SignatureSettings.SLOTID.Value
            };

            _xadesSignedXml = new XadesSignedXml(_envelopedSignatureXmlDocument)
            {
                SignatureSettings = settings
            };

            // Device information is fetched through the console process; any error result, or
            // missing device or slot data, aborts construction below.
            _deviceInfoResult = GetDeviceInfo(settings);

            if (_deviceInfoResult.ResultCode == ResultCodes.Error)
                throw new Exception(_deviceInfoResult.ResultMessage);

            if (_deviceInfoResult.DeviceInfo == null)
                throw new Exception("Device info could not be get");

            if (_deviceInfoResult.DeviceInfo.Slots == null)
                throw new Exception("Device info could not be get");

            // Only the first slot is used, and below only its first signer certificate.
            var slot = _deviceInfoResult.DeviceInfo.Slots.First();

            if (slot == null)
                throw new Exception("Slot info could not be get");

            if (slot.SignerCertificates.Count == 0)
                throw new Exception("Certificate info could not be get");

            if (slot.SignerPrivateKeys.Count == 0)
                throw new Exception("Private key info could not be get");

            if (slot.SignerPublicKeys.Count == 0)
                throw new Exception("Public key info could not be get");

            _certificate = slot.SignerCertificates.First().SignerCertificate;

            _signatureValueId = "s" + signatureValueId;
            _signatureValueIdWithoutPrefix = signatureValueId;

            // Both rewrites run before signing: the document reference covers the whole document,
            // so changes made afterwards would not match the digest.
            UpdateXsltFileName();
            UpdateExternalReference();
        }

        public void SignDocument(bool withTimeStamp)
        {
            // An empty Uri references the whole document; the enveloped transform leaves the
            // signature element itself out of that digest.
            var reference = new Reference
            {
                Uri = "",
                DigestMethod = DigestMethodSha256
            };
            var env = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);

            _xadesSignedXml.AddReference(reference);
            _xadesSignedXml.UseConsole = true;

            // Revocation checking is off (NoCheck), so Build does not look up revocation lists.
            // Only a successful build sets the signing key and KeyInfo.
            _chain = new X509Chain
            {
                ChainPolicy =
                {
                    RevocationFlag = X509RevocationFlag.EntireChain,
                    RevocationMode = X509RevocationMode.NoCheck,
                    UrlRetrievalTimeout = new System.TimeSpan(0, 0, 30),
                    VerificationFlags = X509VerificationFlags.NoFlag
                }
            };

            if (_chain.Build(_certificate))
                AddCertificateInfoToSignature();

            // This id is the target of QualifyingProperties and of every cbc:URI rewritten in the
            // constructor.
            _xadesSignedXml.Signature.Id = string.Format("Signature_{0}", _signatureValueId);

            // SignedInfo is canonicalized with inclusive C14N, with comments kept.
            _xadesSignedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NWithCommentsTransformUrl;

            var xadesObject = new XadesObject
            {
                Id = string.Format("XadesObject_{0}", _signatureValueId),
                QualifyingProperties = {Target = string.Format("#Signature_{0}", _signatureValueId)}
            };
            xadesObject.QualifyingProperties.SignedProperties.Id = string.Format("SignedPropertiesId_{0}", _signatureValueId);

            AddSignedSignatureProperties(xadesObject.QualifyingProperties.SignedProperties.SignedSignatureProperties);

            _xadesSignedXml.AddXadesObject(xadesObject);

            // Drops the last entry in SignedInfo.References, so the SignedProperties reference
            // added next takes the end position.
            _xadesSignedXml.SignedInfo.References.RemoveAt(_xadesSignedXml.SignedInfo.References.Count - 1);

            // The Type URI marks this as the XAdES 1.3.2 SignedProperties reference; it points at
            // the SignedProperties element by its id and is digested with exclusive C14N.
            reference = new Reference
            {
                DigestMethod = DigestMethodSha256,
                Type = @"http://uri.etsi.org/01903/v1.3.2#SignedProperties",
                Uri = "#" + xadesObject.QualifyingProperties.SignedProperties.Id
            };
            reference.AddTransform(new XmlDsigExcC14NTransform());

            _xadesSignedXml.AddReference(reference);

            _xadesSignedXml.ComputeSignature();
            _xadesSignedXml.SignatureValueId = _signatureValueId;

            var nm = new XmlNamespaceManager(_envelopedSignatureXmlDocument.NameTable);
            nm.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            nm.AddNamespace("ext", @"urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");

            // The signature goes into the first ext:ExtensionContent in document order. If there
            // is none, the method throws after computing, and the document is left unchanged.
            var node = (XmlElement)_envelopedSignatureXmlDocument.SelectSingleNode(@"//ext:ExtensionContent", nm);
            if (node == null)
                throw new Exception("ExtensionContent node cannot be found in xml document.");

            // GetXml's element belongs to another document, so it is deep-imported before
            // AppendChild; appending it directly would throw.
            node.AppendChild(_envelopedSignatureXmlDocument.ImportNode(_xadesSignedXml.GetXml(), true));
        }

        /// <summary>
        /// Fills the XAdES signed properties: the signing certificate's issuer, serial and SHA-256
        /// digest, the local signing time, an implied-policy flag and a claimed "supplier" role.
        /// </summary>
        private void AddSignedSignatureProperties(SignedSignatureProperties signedSignatureProperties)
        {
            var doc = new XmlDocument();
            var cert = new Cert
            {
                IssuerSerial =
                {
                    X509IssuerName = _certificate.IssuerName.Name,
                    X509SerialNumber = Convert.ToUInt64(_certificate.SerialNumber, 16).ToString()
                }
            };
            cert.CertDigest.DigestMethod.Algorithm = DigestMethodSha256;

            using (SHA256 sha256 = new SHA256Managed())
            {
                // The digest covers the certificate's raw DER bytes.
                cert.CertDigest.DigestValue = sha256.ComputeHash(_certificate.RawData);
            }

            signedSignatureProperties.SigningCertificate.CertCollection.Add(cert);

            signedSignatureProperties.SigningTime = DateTime.Now;
            signedSignatureProperties.SignaturePolicyIdentifier.SignaturePolicyImplied = false;

            var role = new ClaimedRole();
            doc.LoadXml("<Role>supplier</Role>");
            role.AnyXmlElement = (System.Xml.XmlElement)(doc.FirstChild);

            signedSignatureProperties.SignerRole.ClaimedRoles.ClaimedRoleCollection.Add(role);
        }

        private void AddCertificateInfoToSignature()
        {
            // The RSA provider holds only the public parameters read from the token's first public
            // key; it becomes SigningKey and supplies the RSAKeyValue clause.
            var rsaCSP = new RSACryptoServiceProvider();
            rsaCSP.ImportParameters(_deviceInfoResult.DeviceInfo.Slots.First().SignerPublicKeys.First().RsaParameters);
            _xadesSignedXml.SigningKey = rsaCSP;

            // KeyInfo carries three clauses, in this order: issuer name, RSA key value, and
            // X509Data with the certificate and its subject name.
            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoName(_certificate.IssuerName.Name));
            keyInfo.AddClause(new RSAKeyValue(rsaCSP));

            var info = new KeyInfoX509Data(_certificate);
            info.AddSubjectName(_certificate.SubjectName.Name);
            keyInfo.AddClause(info);

            _xadesSignedXml.KeyInfo = keyInfo;
        }

        private GetDeviceInfoResult GetDeviceInfo(NSignatureSettings nSignatureSettings)
        {
            _xadesSignedXml.UseConsole = true;
            return GetDeviceInfoByConsole(nSignatureSettings);
        }

        private GetDeviceInfoResult GetDeviceInfoByConsole(NSignatureSettings nSignatureSettings)
        {
            // Settings are serialized to bytes and Base64-encoded so they fit in a single
            // command-line argument after "getdeviceinfo".
            string serializedSettings = Convert.ToBase64String(Helpers.ObjectToByteArray(nSignatureSettings));

            // EFaturaConsole.exe is looked up in the folder of the executing assembly, not in the
            // working directory.
            using (var process = Process.Start(new ProcessStartInfo(Path.Combine(
                            Path.GetDirectoryName(
                                new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath),
                            "EFaturaConsole.exe"),
                        $"getdeviceinfo {serializedSettings}")
            {
                ErrorDialog = false,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            }))
            {
                // Standard error is read asynchronously and discarded, so the child cannot block
                // on a full error pipe while stdout is read to its end.
                process.BeginErrorReadLine();
                string output = process.StandardOutput.ReadToEnd();
                process.Close();

                if (string.IsNullOrEmpty(output))
                    throw new Exception("Could not get certificate");

                // The child must print exactly one non-empty line of Base64. For "QUJD\r\n" the
                // split gives ["QUJD"]; any other line count throws.
                var arr = output.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (arr.Length != 1)
                    throw new Exception("Exception on get certificate");

                // "as" yields null if the decoded object is not a GetDeviceInfoResult.
                return Helpers.ByteArrayToObject(Convert.FromBase64String(arr[0])) as GetDeviceInfoResult;
            }
        }

        /// <summary>
        /// Searches the current user's personal store by serial number; the final true limits
        /// matches to certificates that validate.
        /// </summary>
        private static X509Certificate2 OpenStoreAndGetCertificate(string serialNumber)
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);

            try
            {
                // An empty result makes the [0] index throw, which is turned into a plain "not
                // found" exception.
                return store.Certificates.Find(X509FindType.FindBySerialNumber, serialNumber, true)[0];
            }
            catch(ArgumentOutOfRangeException)
            {
                throw new Exception("Certificate cannot be found");
            }
        }

        /// <summary>
        /// Adds an UnsignedProperties block with a SignatureTimeStamp under the signature's
        /// QualifyingProperties and stores arr Base64-encoded in EncapsulatedTimeStamp. The nm
        /// argument must map both the ds and xades prefixes, or the lookups fail.
        /// </summary>
        private void CreateUnsignedProperties(XmlNamespaceManager nm, byte[] arr)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(@"<UnsignedProperties xmlns='http://uri.etsi.org/01903/v1.3.2#'>
                    <UnsignedSignatureProperties>
                        <SignatureTimeStamp Id='SignatureTimeStamp'>
                            <CanonicalizationMethod xmlns='http://www.w3.org/2000/09/xmldsig#' Algorithm='http://www.w3.org/2001/10/xml-exc-c14n#'/>
                            <EncapsulatedTimeStamp></EncapsulatedTimeStamp>
                        </SignatureTimeStamp>
                    </UnsignedSignatureProperties>
                </UnsignedProperties>");

            _envelopedSignatureXmlDocument.SelectSingleNode(@"//ds:Signature/ds:Object/xades:QualifyingProperties",
                nm).AppendChild(_envelopedSignatureXmlDocument.ImportNode(doc.ChildNodes[0], true));

            _envelopedSignatureXmlDocument.SelectSingleNode(
                @"//ds:Signature/ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp/xades:EncapsulatedTimeStamp",
                nm).InnerText = Convert.ToBase64String(arr);
        }

        private byte[] GetCanonical(string xmlData)
        {
            // Exclusive C14N without comments that treats the ds, xades and edefter prefixes as
            // inclusive namespaces.
            var transform = new XmlDsigExcC14NTransform(false, "ds xades edefter");

            using (var xd = new MemoryStream(Encoding.UTF8.GetBytes(xmlData)))
            {
                transform.LoadInput(xd);

                var outputStream = transform.GetOutput() as Stream;
                var arr = new byte[outputStream.Length];
                outputStream.Read(arr, 0, (int)outputStream.Length);
                return arr;
            }
        }

        /// <summary>
        /// Sets the filename attribute of the first cbc:EmbeddedDocumentBinaryObject to
        /// "&lt;id&gt;.xslt". Nothing is changed if that element or attribute is missing, and no
        /// attribute is added.
        /// </summary>
        private void UpdateXsltFileName()
        {
            var nm = new XmlNamespaceManager(_envelopedSignatureXmlDocument.NameTable);
            nm.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            nm.AddNamespace("ext", @"urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            nm.AddNamespace("cbc", @"urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");

            var node =
                (XmlElement)_envelopedSignatureXmlDocument.SelectSingleNode(
                    @"//cbc:EmbeddedDocumentBinaryObject", nm);

            if (node != null)
            {
                var attr = node.Attributes["filename"];

                if (attr != null)
                    attr.Value = string.Format("{0}.xslt", _signatureValueIdWithoutPrefix);
            }
        }

        /// <summary>
        /// Points every cbc:URI at "#Signature_s&lt;id&gt;" except the first one found under
        /// BillingReference/AdditionalDocumentReference/Attachment/ExternalReference.
        /// </summary>
        private void UpdateExternalReference()
        {
            var nm = new XmlNamespaceManager(_envelopedSignatureXmlDocument.NameTable);
            nm.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            nm.AddNamespace("ext", @"urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            nm.AddNamespace("cbc", @"urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            nm.AddNamespace("cac", @"urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");

            var nodeList = _envelopedSignatureXmlDocument.SelectNodes(
                @"//cbc:URI", nm);

            if (nodeList == null)
                return;

            var excludedElement = _envelopedSignatureXmlDocument.SelectSingleNode(
                @"//cac:BillingReference/cac:AdditionalDocumentReference/cac:Attachment/cac:ExternalReference/cbc:URI", nm);

            foreach (XmlElement xmlElement in nodeList)
            {
                // When no excluded element exists, Equals(null) is false and every cbc:URI is
                // rewritten.
                if (xmlElement != null && !xmlElement.Equals(excludedElement))
                    xmlElement.InnerText = string.Format("#Signature_{0}", _signatureValueId);
            }
        }
    }
}
