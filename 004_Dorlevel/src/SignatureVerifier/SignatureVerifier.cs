/*
 * Verifies XML digital signatures, including XAdES signed and unsigned properties, in a loaded
 * XmlDocument and turns the outcome into a flat list of VerificationResult entries. Verify finds
 * the Signature elements in each known signature namespace and runs a fixed sequence for each one:
 * collect and classify the References, read the XAdES properties, pick the signing certificate and
 * public key, check the RSA signature value against the canonicalized SignedInfo, fold the
 * reference statuses into match flags, and emit results. These private methods share per-signature
 * state through instance fields, so they must run in that order. A signature that lacks
 * SignedInfo, SignatureValue or a usable public key stops processing of any later signatures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Tsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using InvalidOperationException = System.InvalidOperationException;
using SignatureType = Dorlevel.EFatura.Enums.SignatureType;

namespace SignatureVerifier
{
    /// <summary>
    /// Keeps the class hidden from COM clients even if the assembly itself is exposed to COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SignatureVerifier : IDisposable
    {
        /// <summary>
        /// Set by the constructor and read only by Verify; Dispose(true) sets it to null, so Verify
        /// must not be called after disposal.
        /// </summary>
        private XmlDocument _document;
        /// <summary>
        /// Every Reference of the current SignedInfo, already processed, in document order;
        /// GetXadesInfo matches SignedProperties against their start pointers.
        /// </summary>
        private readonly List<XmlReference> _references = new List<XmlReference>();
        private readonly List<VerificationResult> _verificationResults = new List<VerificationResult>();
        private readonly NameSpacesUtil _nameSpaceUtil = new NameSpacesUtil();
        /// <summary>
        /// Namespace declarations found in the document; GetPrefix uses them to map a namespace URI
        /// back to its prefix.
        /// </summary>
        private List<NameSpacesUtil.NameSpaceInfo> _nsList = new List<NameSpacesUtil.NameSpaceInfo>();
        /// <summary>
        /// GetObjectReference splits the current references into three lists by internal type:
        /// external objects here, internal objects in _internalSigned, and anything else in
        /// _otherReferences.
        /// </summary>
        readonly List<XmlReference> _outReferences = new List<XmlReference>();
        readonly List<XmlReference> _otherReferences = new List<XmlReference>();
        readonly List<XmlReference> _internalSigned = new List<XmlReference>();
        /// <summary>
        /// Signature-namespace prefix of the current signature, with the colon already appended, so
        /// XPath steps are built as _prefix + "SignedInfo".
        /// </summary>
        private string _prefix;
        private XmlDsigContext _xmlDsigContext;
        private XmlNode _signatureNode;
        private XmlNode _signedInfoNode;
        private XmlNode _signatureValueNode;
        private readonly List<X509Certificate> _certificates = new List<X509Certificate>();
        private XmlSigner _xmlSigner;
        /// <summary>
        /// Certificate digest taken from XAdES SigningCertificate/Cert/CertDigest; GetPublicKey
        /// prefers the certificate whose encoding hashes to this value.
        /// </summary>
        private Digest _xadesCertDigest;
        private XmlNode _xadEsSignedProperties;
        private XmlNode _xadEsUnsignedProperties;
        private SignatureType _signatureType;

        /// <summary>
        /// Returns the live list rather than a copy; it is cleared at the start of each signature,
        /// so after Verify it holds only the candidates of the last signature processed.
        /// </summary>
        public List<X509Certificate> Certificates { get { return _certificates; } }
        /// <summary>
        /// XAdES SigningTime of the current signature; it stays null when that element is absent or
        /// fails to parse, and BuildResults then leaves out the signing-time entry.
        /// </summary>
        private DateTime? _signinTimeDateTime = null;
        private Canonicalization _canonicalization;
        private SignatureMethod _signatureMethod;
        private XadesSigner _xadesSigner;
        private XadesMatch _xadesMatch;

        private string _hashOfSign;
        private string _hashOfFile;
        /// <summary>
        /// Set when CheckSignedInfoIntegrity throws; UpdateInformation then forces matchAttributes
        /// to false, so the structure result becomes Nok.
        /// </summary>
        private bool _otherIntegrityFailures;

        private bool _isTs = false;
        private TstInfo _tstInfo;

        /// <summary>
        /// Only stores the document; all parsing happens in Verify.
        /// </summary>
        public SignatureVerifier(XmlDocument doc)
        {
            _document = doc;
        }

        /// <summary>
        /// Verify signature in the given xml file
        /// </summary>
        public List<VerificationResult> Verify()
        {
            // Namespaces must be collected first, because both the XPath context and every prefix
            // used later are derived from them.
            _nsList = _nameSpaceUtil.searchNameSpaces(_document);
            // The context shares the document's name table so that prefixes registered on it
            // resolve in the SelectNodes calls below.
            _xmlDsigContext = new XmlDsigContext((NameTable)_document.NameTable, null);

            // Registers an empty prefix when the document declares no default namespace, so
            // unprefixed path steps still resolve on the context.
            if (_nsList.Any(nameSpaceInfo => nameSpaceInfo.name == "") == false)
                _xmlDsigContext.AddNamespace(string.Empty, "");

            _nameSpaceUtil.AddDsNameSpaces(_xmlDsigContext, _nsList);

            var signatures = new List<XmlNode>();

            foreach (var nameSpaceInfo in _nameSpaceUtil.signatureNS)
            {
                // Builds the XPath prefix for one signature namespace: a name of "ds" gives
                // "//ds:Signature", while an empty name gives "//Signature".
                string prf = nameSpaceInfo.name + (nameSpaceInfo.name != "" ? ":" : "");
                XmlNodeList lList = _document.SelectNodes("//" + prf + "Signature", _xmlDsigContext);

                if (lList != null && lList.Count > 0)
                {
                    foreach (XmlNode lNode in lList)
                    {
                        // The same element can match under more than one namespace entry; XmlNode
                        // equality here is by reference, so each element is kept once.
                        if (signatures.Contains(lNode))
                            continue;
                        signatures.Add(lNode);
                    }
                }
            }

            // With no signatures the loop below does not run, and the returned list holds only
            // this one Nok entry.
            if (signatures.Count == 0)
                _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Nok, Message = "No Signature Found" });

            foreach (XmlNode signature in signatures)
            {
                // Each signature may use its own prefix, so _prefix is recomputed from that
                // signature's namespace URI before any child lookup.
                _prefix = XmlUtilities.GetPrefix(_nsList, signature.NamespaceURI) + ":";
                _signatureNode = signature;

                // The "./" makes the path relative to the signature, so only its direct SignedInfo
                // child is found and a nested signature's child is not.
                var signedInfos = _signatureNode.SelectNodes("./" + _prefix + "SignedInfo", _xmlDsigContext);
                if (signedInfos == null || signedInfos.Count == 0)
                {
                    _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Nok, Message = "SignedInfo not found" });
                    // Break rather than continue: every signature after this one is left
                    // unverified, and the results gathered so far are returned.
                    break;
                }
                var signatureValues = _signatureNode.SelectNodes("./" + _prefix + "SignatureValue", _xmlDsigContext);
                if (signatureValues == null || signatureValues.Count == 0)
                {
                    _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Nok, Message = "SignatureValue not found" });
                    break;
                }
                _signedInfoNode = signedInfos[0];
                _signatureValueNode = signatureValues[0];

                // Signer objects, the certificate list, the XAdES certificate digest and the
                // signing time are reset here so that one signature's values cannot leak into the
                // next.
                _xmlSigner = new XmlSigner();
                _xadesSigner = new XadesSigner();
                _certificates.Clear();
                _xadesCertDigest = null;
                _signinTimeDateTime = null;
                
                // Must precede GetXadesInfo, which accepts a SignedProperties element only if one
                // of the references just collected points at it.
                GetObjectReference(_signedInfoNode);
                // Must precede GetPublicKey, because it sets _xadesCertDigest and adds
                // CertificateValues certificates that the certificate choice depends on.
                GetXadesInfo();
                
                // The signature counts as usable only when a certificate or key was found and the
                // signer reports integrity; otherwise a Nok result is added and the loop stops.
                bool getPubKey = GetPublicKey();

                if (getPubKey)
                {
                    // Shares the chosen certificate with the XAdES signer; BuildResults reads the
                    // subject and validity period from that copy.
                    _xadesSigner.Cert = _xmlSigner.Cert;
                    CheckSignedInfoIntegrity();

                    UpdateInformation();

                    BuildResults();
                }
                else
                {
                    _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Nok, Message = "PublicKey not found" });
                    break;
                }
            }
            // The list is never cleared, so calling Verify again on the same instance appends new
            // results after the earlier ones.
            return _verificationResults;
        }

        /// <summary>
        /// Processes each Reference of SignedInfo and sorts it into one of the three classification
        /// lists that UpdateInformation later folds into match flags.
        /// </summary>
        private void GetObjectReference(XmlNode signedInfo)
        {
            // Without "./", this relative path still selects only the direct Reference children of
            // SignedInfo.
            var lReferences = signedInfo.SelectNodes(_prefix + "Reference", _xmlDsigContext);

            if (lReferences == null || lReferences.Count == 0)
            {
                _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Nok, Message = "References not found" });
                return;
            }
            // Cleared only once at least one Reference exists, because the empty case returns just
            // above.
            _references.Clear();

            foreach (XmlNode lReference in lReferences)
            {
                var xmlReference = new XmlReference(lReference, _prefix, _xmlDsigContext, _signatureNode, _nameSpaceUtil);
                xmlReference.Process();
                _references.Add(xmlReference);
            }
            _outReferences.Clear();
            _otherReferences.Clear();
            _internalSigned.Clear();

            // Classification example: EXTERNAL_OBJECT goes to _outReferences, INTERNAL_OBJECT goes
            // to _internalSigned, and any other type, such as a properties reference, goes to
            // _otherReferences.
            foreach (var reference in _references)
            {
                if (reference.internalType == XmlReference.Type.EXTERNAL_OBJECT)
                    _outReferences.Add(reference);
                else if (reference.internalType != XmlReference.Type.INTERNAL_OBJECT)
                    _otherReferences.Add(reference);
                else
                    _internalSigned.Add(reference);
            }

            // Fallback when nothing is classified as internal or external: references flagged
            // isData are promoted to signed data. They also stay in _otherReferences, so they are
            // counted in both places.
            if (_internalSigned.Count == 0 && _outReferences.Count == 0 && _otherReferences.Count > 0)
            {
                foreach (var xmlReference in _otherReferences)
                {
                    if (!xmlReference.isData)
                        continue;
                    _internalSigned.Add(xmlReference);
                }
            }
        }

        /// <summary>
        /// Collects candidate certificates from KeyInfo, picks one as the signing certificate, and
        /// reports whether the signer ended up with a key it can use.
        /// </summary>
        private bool GetPublicKey()
        {
            // RSAKeyValue Modulus and Exponent are loaded first, so a bare key can serve on its
            // own and can also pick among several certificates further down.
            var lSignatureValResult = _signatureNode.SelectNodes("./" + _prefix + "KeyInfo/" + _prefix + "KeyValue/" + _prefix + "RSAKeyValue/" + _prefix + "Modulus", _xmlDsigContext);
            if (lSignatureValResult != null && lSignatureValResult.Count > 0)
                _xmlSigner.SetModulus(lSignatureValResult[0].InnerText);

            lSignatureValResult = _signatureNode.SelectNodes("./" + _prefix + "KeyInfo/" + _prefix + "KeyValue/" + _prefix + "RSAKeyValue/" + _prefix + "Exponent", _xmlDsigContext);

            if (lSignatureValResult != null && lSignatureValResult.Count > 0)
                _xmlSigner.SetExponent(lSignatureValResult[0].InnerText);

            // Certificates embedded directly in X509Data take priority; the WS-Security token path
            // is tried only when there are none.
            lSignatureValResult = _signatureNode.SelectNodes("./" + _prefix + "KeyInfo/" + _prefix + "X509Data/" + _prefix + "X509Certificate", _xmlDsigContext);

            if(lSignatureValResult == null || lSignatureValResult.Count == 0)
            {
                // Looks up whatever prefix the document uses for the WS-Security secext namespace,
                // because the token reference lives in that namespace.
                var prf = XmlUtilities.GetPrefix(_nsList, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");

                lSignatureValResult = _signatureNode.SelectNodes(
                    "./" + _prefix +
                    "KeyInfo/" + prf + ":SecurityTokenReference" +
                    "/" + prf + ":Reference",
                    _xmlDsigContext);

                if (lSignatureValResult != null && lSignatureValResult.Count > 0)
                {
                    var reference = lSignatureValResult[0];
                    XmlAttribute xmlAttribute = XmlUtilities.GetGenericAttribute(reference, "uri");

                    XmlUtilities.GetIdFromLocalUri(xmlAttribute.Value);
                    XmlNode node4Uri = XmlUtilities
                            .getNode4Uri(xmlAttribute.Value, reference.OwnerDocument);

                    // A token is used only when the referenced element is in the secext namespace
                    // and its EncodingType is Base64Binary; anything else adds no certificate.
                    if (node4Uri.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")
                    {
                        XmlAttribute atr = XmlUtilities.GetGenericAttribute(node4Uri, "EncodingType", false);
                        if (atr !=null && atr.Value == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary")
                            Certificates.Add(XmlSigner.ParseCertificate(node4Uri));
                    }
                }
            } else {
                // Each X509Certificate is parsed on its own, and a failure is swallowed, so one
                // malformed entry does not stop the others from being added.
                foreach (XmlNode lSignatureVal in lSignatureValResult)
                    try {
                        Certificates.Add(XmlSigner.ParseCertificate(lSignatureVal));
                    }
                    catch { }
            }

            // Selection order: the certificate whose digest matches the XAdES CertDigest, else the
            // only certificate, else the first one whose RSA modulus and exponent equal the
            // KeyValue.
            X509Certificate lCertificate = null;

            // Each candidate is hashed with the digest algorithm named in CertDigest; for example,
            // two candidates under a SHA-256 CertDigest are each hashed with SHA-256, and the
            // first equal hash wins.
            if (_xadesCertDigest != null) {
                foreach (X509Certificate lCert in Certificates) {
                    var digest = new Digest(_xadesCertDigest.digestAlg);
                    digest.updateBlock(lCert.GetEncoded());
                    if (digest.compare(_xadesCertDigest)) {
                        lCertificate = lCert;
                        break;
                    }
                }
            }
            if (lCertificate == null) {
                // With exactly one candidate, it is taken as the signer without any comparison
                // against KeyValue.
                if (Certificates.Count == 1) {
                    lCertificate = Certificates[0];
                }
                else {
                    // With several candidates and no digest match, non-RSA keys are skipped; any
                    // exception, for example when KeyValue was absent, ends the search with no
                    // certificate chosen.
                    if (Certificates.Count > 1) {
                        try {
                            foreach (X509Certificate lCert in Certificates) {
                                var lKey = lCert.GetPublicKey();
                                if (!(lKey is RsaKeyParameters))
                                    continue;
                                var pubKey = (RsaKeyParameters)lKey;
                                // Both modulus and exponent must be equal; a certificate with the
                                // same modulus but a different exponent is rejected.
                                if (pubKey.Modulus.CompareTo(_xmlSigner.RsaModulus) != 0 || pubKey.Exponent.CompareTo(_xmlSigner.RsaExponent) != 0)
                                    continue;
                                lCertificate = lCert;
                                break;
                            }
                        }
                        catch { }
                    }
                }
            }

            if (lCertificate != null)
                _xmlSigner.SetCertificate(lCertificate);

            // A certificate can still be missing here; the result then depends on whether the
            // modulus and exponent alone gave the signer a public key.
            return _xmlSigner.HasPublicKey() && _xmlSigner.HasIntegrity();
        }

        /// <summary>
        /// Reads XAdES data for the current signature: the referenced SignedProperties (signing
        /// time and certificate digest), then the UnsignedProperties (signature timestamp and extra
        /// certificates).
        /// </summary>
        private void GetXadesInfo()
        {
            try
            {
                // Uses the first extension namespace for the XAdES element prefix; an empty
                // namespace name yields an empty prefix rather than a lone ":".
                string prefix = "";
                if (_nameSpaceUtil.extensionNS.Count > 0)
                {
                    prefix = _nameSpaceUtil.extensionNS[0].name + ":";
                    if (prefix == ":")
                        prefix = "";
                }
                // Object is in the signature namespace (_prefix), while QualifyingProperties and
                // its children use the extension prefix.
                XmlNodeList lSignedPropertiesList = _signatureNode.SelectNodes("./" + _prefix + "Object/" + prefix + "QualifyingProperties/" + prefix + "SignedProperties", _xmlDsigContext);

                _xadEsSignedProperties = null;
                if (lSignedPropertiesList != null && lSignedPropertiesList.Count > 0)
                {
                    // Only a SignedProperties element that some Reference points to is accepted,
                    // so an unsigned copy cannot supply the signing time or certificate digest;
                    // the first match wins.
                    var found = false;
                    foreach (XmlNode signedProperty in lSignedPropertiesList)
                    {
                        // Verify if SignedProperties is inside a reference
                        if (!_references.All(reference => signedProperty != reference.startPointer))
                        {
                            _xadEsSignedProperties = signedProperty;
                            _signatureType = SignatureType.XadEs;
                            found = true;
                        }
                        if (found)
                            break;
                    }
                }
                // Without referenced SignedProperties the method returns here, so the unsigned
                // properties below (timestamp and certificates) are never read either.
                if (_xadEsSignedProperties == null)
                    return;
                 
                lSignedPropertiesList = _xadEsSignedProperties.SelectNodes("./" + prefix + "SignedSignatureProperties", _xmlDsigContext);

                if (lSignedPropertiesList != null && lSignedPropertiesList.Count > 0)
                {
                    var xadesSgnProp = lSignedPropertiesList[0];
                    lSignedPropertiesList = xadesSgnProp.SelectNodes("./" + prefix + "SigningTime", _xmlDsigContext);

                    if (lSignedPropertiesList != null && lSignedPropertiesList.Count > 0)
                    {
                        var signingTime = lSignedPropertiesList[0];
                        try
                        {
                            // Surrounding whitespace is trimmed before parsing; RoundtripKind
                            // keeps the time zone kind written in the value, such as a "Z" suffix
                            // giving a UTC time.
                            string lSigTimeStr = signingTime.InnerText.Trim(new[] { ' ', '\t', '\n', '\r' });
                            _signinTimeDateTime = XmlConvert.ToDateTime(lSigTimeStr, XmlDateTimeSerializationMode.RoundtripKind);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Only the first Cert under SigningCertificate is examined, and its CertDigest
                    // becomes the preferred certificate match in GetPublicKey.
                    lSignedPropertiesList = xadesSgnProp.SelectNodes("./" + prefix + "SigningCertificate/" + prefix + "Cert", _xmlDsigContext);
                    if (lSignedPropertiesList != null && lSignedPropertiesList.Count > 0)
                    {
                        var signingCert = lSignedPropertiesList[0];
                        lSignedPropertiesList = signingCert.SelectNodes("./" + prefix + "CertDigest", _xmlDsigContext);

                        if (lSignedPropertiesList != null && lSignedPropertiesList.Count > 0)
                        {
                            var certDigest = lSignedPropertiesList[0];
                            string lDigestAlg = null;
                            string lDigestVal = null;

                            // DigestMethod and DigestValue are signature-namespace elements nested
                            // inside the XAdES CertDigest, hence _prefix rather than the extension
                            // prefix.
                            lSignedPropertiesList = certDigest.SelectNodes("./" + _prefix + "DigestMethod/@Algorithm", _xmlDsigContext);

                            if (lSignedPropertiesList != null && lSignedPropertiesList.Count > 0)
                                lDigestAlg = lSignedPropertiesList[0].Value;

                            lSignedPropertiesList = certDigest.SelectNodes("./" + _prefix + "DigestValue", _xmlDsigContext);

                            if (lSignedPropertiesList != null && lSignedPropertiesList.Count > 0)
                                lDigestVal = lSignedPropertiesList[0].InnerText;

                            // A digest value without an algorithm is still passed on; if
                            // createDigest throws, _xadesCertDigest stays null and certificate
                            // choice falls back to the other rules.
                            if (lDigestVal != null)
                            {
                                try
                                {
                                    _xadesCertDigest = XmlDigest.createDigest(lDigestAlg, lDigestVal);
                                }
                                catch { }
                            }
                        }
                    }
                }
                // unsignedSignatureProperties:
                lSignedPropertiesList = _signatureNode.SelectNodes("./" + _prefix + "Object/" + prefix + "QualifyingProperties/" + prefix + "UnsignedProperties", _xmlDsigContext);

                // Cleared before the lookup, so a signature without UnsignedProperties reports no
                // timestamp from an earlier signature's node.
                _xadEsUnsignedProperties = null;
                XmlNode signatureTsNode = null;
                string canonTS = null;
                byte[] tsToken = null;
                if (lSignedPropertiesList == null || lSignedPropertiesList.Count <= 0)
                    return;
                _xadEsUnsignedProperties = lSignedPropertiesList [0];

                // Basic TS
                lSignedPropertiesList = _xadEsUnsignedProperties.SelectNodes("./" + prefix + "UnsignedSignatureProperties/" + prefix + "SignatureTimeStamp", _xmlDsigContext);
                // Only the first SignatureTimeStamp is used.
                if (lSignedPropertiesList != null && lSignedPropertiesList.Count > 0)
                {
                    signatureTsNode = lSignedPropertiesList[0];
                    try
                    {
                        // The timestamp's own canonicalization method is optional; when it is
                        // absent, inclusive C14N (XML_C14N_20010315) is used below.
                        lSignedPropertiesList = signatureTsNode.SelectNodes("./" + _prefix + "CanonicalizationMethod/@Algorithm", _xmlDsigContext);
                        if (lSignedPropertiesList != null && lSignedPropertiesList.Count > 0)
                            canonTS = lSignedPropertiesList[0].Value;
                    }
                    catch { }

                    lSignedPropertiesList = signatureTsNode.SelectNodes("./" + prefix + "EncapsulatedTimeStamp", _xmlDsigContext);

                    if (lSignedPropertiesList != null && lSignedPropertiesList.Count > 0)
                    {
                        try
                        {
                            // The encapsulated token is base64 CMS SignedData; any decoding or
                            // parsing failure leaves _xadesSigner.ts unset, and BuildResults then
                            // reports that no timestamp exists.
                            tsToken = Convert.FromBase64String(lSignedPropertiesList[0].InnerText);
                            CmsSignedData signedData = new CmsSignedData(tsToken);
                            Canonicalization canon = canonTS == null ? new Canonicalization(Canonicalization.canonType.XML_C14N_20010315) : new Canonicalization(canonTS);
                            // The timestamped data is the canonicalized SignatureValue element,
                            // which Cms receives as the bytes the token's imprint should cover.
                            var targetBytes =
                                canon.DoCanonicalization(
                                    _signatureValueNode.SelectNodes(XmlUtilities.CompletePath(".")));

                            Cms lTS = new Cms(signedData, this, new TimeStampedDataReference(targetBytes));
                            // The TSTInfo structure is decoded from the encapsulated content; if
                            // that fails, the Cms object is still attached below.
                            if (signedData.SignedContent != null)
                            {
                                try
                                {
                                    byte[] originalMessage = (byte[])signedData.SignedContent.GetContent();
                                    _tstInfo =
                                        TstInfo.GetInstance(Asn1Object.FromByteArray(originalMessage));
                                }
                                catch (Exception)
                                { }
                            }
                            // BuildResults reads the generation time, signers and globalMatch from
                            // this object.
                            _xadesSigner.ts = lTS;
                        }
                        catch { }
                    }
                }

                // extraer certificados
                try
                {
                    // Certificates from CertificateValues join the candidate list, so GetPublicKey
                    // can pick one of them by the XAdES digest.
                    lSignedPropertiesList = _xadEsUnsignedProperties.SelectNodes("./" + prefix + "UnsignedSignatureProperties/" + prefix + "CertificateValues/" + prefix + "EncapsulatedX509Certificate", _xmlDsigContext);

                    // Returns rather than skips; this is the last step, so nothing else is lost.
                    if (lSignedPropertiesList == null || lSignedPropertiesList.Count <= 0)
                        return;
                    var cParser = new X509CertificateParser();
                    // The catch sits outside the loop: the first undecodable certificate stops the
                    // rest, while those already added are kept.
                    foreach (var encapsulatedX509Certificate in lSignedPropertiesList.Cast<XmlNode>())
                    {
                        Certificates.Add(cParser.ReadCertificate(Convert.FromBase64String(encapsulatedX509Certificate.InnerText)));
                    }
                }
                catch { }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so an XPath or other error outside the inner catches
                // propagates out of Verify.
                throw;
            }
        }

        private void GetTSInfo()
        {
            try
            {
                string prefix = "";
                if (_nameSpaceUtil.extensionNS.Count > 0 && _nameSpaceUtil.extensionNS[0].name + ":" == ":")
                {
                    prefix = "";
                }

                string prefixoasis = "";
                if (_nameSpaceUtil.oasisNS.Count > 0)
                {
                    prefixoasis = _nameSpaceUtil.oasisNS[0].name + ":";
                    if (prefixoasis == ":")
                        prefixoasis = "";
                }
                var lObject = _signatureNode.SelectSingleNode("./" + _prefix + "Object/" + prefixoasis + "TstInfo", _xmlDsigContext);

                if (lObject != null)
                {
                    XmlUtilities.GetReferenceForNode(lObject.ParentNode, _otherReferences, true);

                    var lTimeNodes = lObject.SelectSingleNode("./" + prefixoasis + "CreationTime", _xmlDsigContext);

                    if (lTimeNodes != null)
                    {
                        string lSigTimeStr = lTimeNodes.InnerText.Trim(new char[] {' ', '\t', '\n', '\r'});

                        DateTime? lDt = null;

                        try {
                                lDt = XmlConvert.ToDateTime(lSigTimeStr, XmlDateTimeSerializationMode.RoundtripKind);
                        } catch {}

                        if (lDt != null) {
                            _signinTimeDateTime = lDt.Value;
                            _isTs = true;
                            _signatureType = SignatureType.Oasis;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Recovers the DigestInfo from the RSA signature value and compares its hash with a fresh
        /// digest of the canonicalized SignedInfo, recording the result in the XAdES match.
        /// </summary>
        private void CheckSignedInfoIntegrity()
        {
            try
            {
                XmlNode lCanonNode = null;

                // Only the first CanonicalizationMethod and SignatureMethod children are read; if
                // either is missing, the field keeps its earlier value or stays null, and a null
                // value makes the later steps throw into the catch.
                var canons = _signedInfoNode.SelectNodes("./" + _prefix + "CanonicalizationMethod", _xmlDsigContext);

                if (canons != null && canons.Count > 0)
                    lCanonNode = canons[0];

                if (lCanonNode != null)
                    _canonicalization = new Canonicalization(lCanonNode);

                XmlNode lSigMetNode = null;

                var sigmets = _signedInfoNode.SelectNodes("./" + _prefix + "SignatureMethod", _xmlDsigContext);

                if (sigmets != null && sigmets.Count > 0)
                    lSigMetNode = sigmets[0];

                if (lSigMetNode != null)
                    _signatureMethod = new SignatureMethod(lSigMetNode);

                // A signature value that is not shown below to match the signed info stays a failure.
                _xadesSigner.SetMatch(false, null, null);
                _xadesSigner.getXmlMatch().signatureCoincidence = XadesMatch.state.Error;

                // SignatureValue text is base64; malformed text throws and is recorded as an
                // integrity failure.
                byte[] lSigBytes = Convert.FromBase64String(_signatureValueNode.InnerText);

                RsaKeyParameters lKey = _xmlSigner.GetRsaKey();

                // RSA with PKCS#1 v1.5 padding; initialised for decryption with the public key, it
                // returns the DER-encoded DigestInfo that the signer wrapped.
                var lCipher = CipherUtilities.GetCipher("RSA//PKCS1Padding");


                lCipher.Init(false, lKey);
                var lSignValSeq = new Asn1InputStream(lCipher.DoFinal(lSigBytes));

                DigestInfo lSignValDigestInfo = null;
                try
                {
                    // A block that does not parse as DigestInfo leaves it null, so the match
                    // remains Error without setting _otherIntegrityFailures.
                    lSignValDigestInfo = DigestInfo.GetInstance(lSignValSeq.ReadObject());
                }
                catch { }
                if (lSignValDigestInfo != null)
                {
                    // The hash algorithm inside the signature must equal the one implied by
                    // SignatureMethod; for example, a DigestInfo naming SHA-1 under a SHA-256
                    // method is never compared and stays Error.
                    if (_signatureMethod != null && lSignValDigestInfo.AlgorithmID.ObjectID.Id == _signatureMethod.digest.Id)
                    {
                        // SignedInfo is canonicalized with its own declared method and hashed with
                        // the SignatureMethod digest, which is the exact byte sequence the signer
                        // hashed.
                        var lCalculatedDigestOfSignedInfo = _canonicalization.DoCanonicalizationDigest(_signedInfoNode, new DigestAlgorithm(_signatureMethod.digest));
                        // A byte-by-byte comparison of the two hash values; a single differing
                        // byte makes the result false.
                        var result = XmlUtilities.CompareArray(lCalculatedDigestOfSignedInfo.getHash(), lSignValDigestInfo.GetDigest());

                        _xadesSigner.SetMatch(result, lCalculatedDigestOfSignedInfo,
                                                           Digest.FromPrecalculatedData(lSignValDigestInfo.AlgorithmID.ObjectID, lSignValDigestInfo.GetDigest()));
                        // Both the computed and the recovered digests are stored, so a mismatch
                        // can show both values.
                        _xadesSigner.getXmlMatch().signatureCoincidence = result ? XadesMatch.state.Ok : XadesMatch.state.Error;

                    }
                }
            }
            catch
            {
                // Any exception, such as a missing key or a failed RSA decryption, is recorded
                // here instead of failing Verify.
                _otherIntegrityFailures = true;
            }
        }

        /// <summary>
        /// Folds the per-reference statuses into the signer's match flags: matchAttributes for
        /// structure, and matchData plus the data digests for content.
        /// </summary>
        private void UpdateInformation()
        {
            var match = _xadesSigner.getXmlMatch();

            Delegates.Proc<FileDigestReference, BaseDigest, object, bool, BaseDigest> prop =
                (fdr, ncms, reference, isOk, cmsCompare) =>
                {
                    var fdrSigner = ((XadesSigner) reference);
                    try {
                       _xadesSigner.SetMatch(isOk, (Digest) ncms, (Digest) cmsCompare);
                        if (isOk) {
                            XadesMatch xmlMatch = fdrSigner.getXmlMatch();
                            xmlMatch.externalFoundObjects = xmlMatch.externalFoundObjects+1;
                            XadesMatch.AddState(ref fdrSigner.getXmlMatch().externalObjects, isOk);
                        }
                    } catch {}
				};

            // match2 is true until a checked reference has status FAILURE; any other status, not
            // only MATCH, keeps it true.
            bool match2 = true;
            match.otherObjects = XadesMatch.state.Unset;
            // Every other reference, such as the SignedProperties reference, counts toward the
            // structure check.
            foreach (var reference in _otherReferences) {
                match2 &= reference.status != XmlReference.StatusCoincidence.FAILURE;
                XadesMatch.AddState(ref match.otherObjects,
                                                   reference.status != XmlReference.StatusCoincidence.FAILURE);
            }

            // Internal references join the structure check only when external references also
            // exist; otherwise they are judged solely as data below.
            if (_outReferences.Count > 0)
            {
                foreach (var reference in _internalSigned)
                {
                    match2 &= reference.status != XmlReference.StatusCoincidence.FAILURE;
                    XadesMatch.AddState(ref match.internalObjects,
                                                       reference.status != XmlReference.StatusCoincidence.FAILURE);
                }
            }
            // Example: all other references pass but CheckSignedInfoIntegrity threw, so
            // matchAttributes is false and the structure result is Nok.
            _xadesSigner.getMatch().matchAttributes = match2 && !_otherIntegrityFailures;
            
            // Only the first internal reference decides matchData and supplies the data digest;
            // unlike the structure check, it requires MATCH exactly.
            if (_internalSigned.Count >= 1)
            {
                match.hasOutReferences = false;
                _xadesSigner.getMatch().matchData = _internalSigned[0].status == XmlReference.StatusCoincidence.MATCH;
                _xadesSigner.getMatch().dataDigest = _internalSigned[0].digest;
                
                // On a mismatch, the comparison digest is the value the reference carried; on a
                // match it is the computed digest itself, so both fields are equal.
                if (!_xadesSigner.getMatch().matchData )
                    _xadesSigner.getMatch().dataDigestCMP = _internalSigned[0].digestCMP;
                else
                    _xadesSigner.getMatch().dataDigestCMP = _xadesSigner.getMatch().dataDigest;
                
                // Every internal reference, not only the first, contributes to the internalObjects
                // state.
                foreach (var reference in _internalSigned)
                {
                    XadesMatch.AddState(ref match.internalObjects,
                                                       reference.status == XmlReference.StatusCoincidence.MATCH);
                }
            }
        }

        /// <summary>
        /// Appends the user-facing results of one signature in a fixed order: signer, validity
        /// period, key usage, structure, consistency, hashes, signing time and timestamp.
        /// </summary>
        private void BuildResults()
        {
            //CERT INFO
            _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Info, Label = "İmza Sertifikası", Message = CryptoUtils.getSimpleName(_xadesSigner.getSignerSubjectDN()) });

            // The validity period is checked against the local clock at verification time, not
            // against the signing time or the timestamp.
            DateTime notBefore = _xadesSigner.Cert.NotBefore;
            DateTime notAfter = _xadesSigner.Cert.NotAfter;
            string certificateValidityPeriod = notBefore + " - " + notAfter;
            DateTime now = DateTime.Now;
            // Both bounds are exclusive: a certificate whose NotAfter equals the current tick is
            // reported Nok.
            var veriRes = new VerificationResult { Status = now.Ticks > notBefore.Ticks && now.Ticks < notAfter.Ticks ? VerificationStatus.Ok : VerificationStatus.Nok, Label = "Sertifika Geçerlilik Tarihi", Message = certificateValidityPeriod };
            _verificationResults.Add(veriRes);
            // Index 0 of the X.509 key usage bits is digitalSignature; a null array skips this
            // check, and a cleared bit adds a Nok entry.
            bool[] lKeyUdages = _xmlSigner.Cert.GetKeyUsage();
            if (lKeyUdages != null && !lKeyUdages[0])
                _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Nok, Label = "İmza Sertifikası", Message = "İmza içeriğinde kullanılan sertifika dijital imza amacı taşımamaktadır" });
            // The structure is Nok when the signer reports an error or when matchAttributes was
            // cleared by a failing reference or an integrity exception.
            if (_xadesSigner.getMatch().error != SignMatch.Error.NONE || !_xadesSigner.getMatch().matchAttributes)
                _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Nok, Label = "İmza Yapısı", Message = "Hatalı imza yapısı" });
            else
                _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Ok, Label = "İmza Yapısı", Message = "Geçerli imza yapısı" });

            // Reflects only the first signed data reference, as set in UpdateInformation.
            if (!_xadesSigner.getMatch().matchData)
                _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Nok, Label = "İmza Tutarlılığı", Message = "İmzalama zamanından sonra imzalanan içerik değişmiştir" });
            else
                _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Ok, Label = "İmza Tutarlılığı", Message = "İmzalama zamanından sonra imzalanan içerik değişmemiştir" });

            // Both digests are shown as hexadecimal strings; the data digest goes into _hashOfSign
            // and the external digest into _hashOfFile.
            _hashOfSign = Utils.ToHex(_xadesSigner.getDataDigest().getHash());
            _hashOfFile = Utils.ToHex(_xadesSigner.getExternalDigest().getHash());
            _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Info, Message = string.Format("Hash of file {0}", _hashOfFile) });
            _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Info, Message = string.Format("Hash of Signature {0}", _hashOfSign) });
            // Added only when SigningTime was found and parsed.
            if (_signinTimeDateTime != null)
            {

                _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Info, Label = "İmza Saati", Message = _signinTimeDateTime.Value.ToString() });

            }

            if (_xadesSigner.ts != null)
            {
                // The timestamp generation time is converted to local time for display.
                DateTime date = _xadesSigner.ts.tinfo.GenTime.ToDateTime();
                var sigInLocalTime = new DateTime?(date.ToLocalTime());
                _verificationResults.Add(new VerificationResult { Status=VerificationStatus.Info,Label="Zaman Damgası", Message = string.Format("İmza zaman damgası içermektedir: {0}", sigInLocalTime) });
                // Only the first timestamp signer is reported; the loop breaks after one entry.
                foreach (var lSigner in _xadesSigner.ts.signers)
                {
                    _verificationResults.Add(new VerificationResult { Status=VerificationStatus.Info,Label="Zaman Damgası Sertifikası", Message = CryptoUtils.getSimpleName(lSigner.match.signerCert.SubjectDN.ToString()) });
                    break;
                }
                // globalMatch, computed by the Cms object, decides whether the timestamp entry is
                // Ok or Nok.
                if (!_xadesSigner.ts.globalMatch)
                    _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Nok, Label = "Zaman Damgası Geçerliliği", Message = "Zaman damgası imzala ile eşleşmemektedir" });
                else
                    _verificationResults.Add(new VerificationResult { Status=VerificationStatus.Ok,Label="Zaman Damgası Geçerliliği", Message = "Zaman damgası imzala ile eşleşmektedir" });

            }
            else
                _verificationResults.Add(new VerificationResult { Status = VerificationStatus.Info,Label="Zaman Damgası", Message = "İmza zaman damgası içermemektedir" });
        }


        /// <summary>
        /// Call the default destructor
        /// </summary>
        ~SignatureVerifier()
        {
            // The finalizer passes false, which releases nothing, because the document is a
            // managed object.
            Dispose(false);
        }

        /// <summary>
        /// Call the Dispose
        /// </summary>
        public void Dispose()
        {
            // Suppressing finalization is safe because Dispose(true) has already done all the
            // cleanup there is.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleanup only drops the reference to the document; derived classes can override this to
        /// release their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                _document = null;
        }
    }
}
