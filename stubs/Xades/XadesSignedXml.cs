// Stand-in for the Microsoft.Xades library (not served by NuGet): XAdES-BES signatures over .NET's
// SignedXml, with the members the e-invoice signers (LocalSigner, NXmlSign, TestPfxSigner) call.
// The signature value is computed with the SigningKey (ComputeLocalSignature), on the smart card
// through an open PKCS#11 session (ComputeSignature, UseConsole false), or by the EFaturaConsole
// helper's signdata verb (ComputeSignature, UseConsole true).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using EFaturaContracts;
using EFaturaContracts.Pkcs;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.X509;

namespace Microsoft.Xades
{
    public class XadesSignedXml : SignedXml
    {
        public const string XadesNamespaceUri = "http://uri.etsi.org/01903/v1.3.2#";
        private const string RsaSha256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        private readonly XmlDocument _document;

        public XadesSignedXml(XmlDocument document) : base(document)
        {
            _document = document;
            SignedInfo.SignatureMethod = RsaSha256;
        }

        /// <summary>The card and key handles; with UseConsole the helper signs with them.</summary>
        public NSignatureSettings SignatureSettings { get; set; }

        /// <summary>A logged-in session on the card; used when UseConsole is false.</summary>
        public Session PkcsSession { get; set; }

        public bool UseConsole { get; set; }

        /// <summary>The Id written on the ds:SignatureValue element.</summary>
        public string SignatureValueId { get; set; }

        /// <summary>
        /// Adds the xades:QualifyingProperties object and a reference to its SignedProperties (the last reference).
        /// </summary>
        public void AddXadesObject(XadesObject xadesObject)
        {
            var data = new DataObject { Id = xadesObject.Id };
            var element = xadesObject.GetXml(_document);
            data.Data = element.SelectNodes(".");
            AddObject(data);
            var reference = new Reference("#" + xadesObject.QualifyingProperties.SignedProperties.Id)
            {
                DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256",
                Type = "http://uri.etsi.org/01903/v1.3.2#SignedProperties"
            };
            AddReference(reference);
        }

        /// <summary>
        /// Signs with SigningKey (an RSA key with its private part).
        /// </summary>
        public void ComputeLocalSignature()
        {
            base.ComputeSignature();
        }

        /// <summary>
        /// Signs with the smart card: the digests and the canonical SignedInfo are computed here, the
        /// RSA PKCS#1 v1.5 signature of its SHA-256 by the card.
        /// </summary>
        public new void ComputeSignature()
        {
            // SigningKey holds only the public key: build SignedInfo (digests) with a throwaway signature first.
            var publicKey = SigningKey;
            using (var temporary = new RSACryptoServiceProvider(2048))
            {
                SigningKey = temporary;
                base.ComputeSignature();
            }
            SigningKey = publicKey;

            // The SHA-256 of SignedInfo canonicalized in the document's namespace context, as SignedXml signed it.
            byte[] hash;
            using (var sha = SHA256.Create())
                hash = (byte[])typeof(SignedXml).GetMethod("GetC14NDigest", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { sha });

            var signature = UseConsole ? SignByConsole(hash) : SignBySession(hash);
            Signature.SignatureValue = signature;
        }

        private byte[] SignBySession(byte[] hash)
        {
            if (PkcsSession == null || SignatureSettings == null)
                throw new InvalidOperationException("PkcsSession and SignatureSettings are needed to sign on the card.");
            var digestInfo = new DigestInfo(new AlgorithmIdentifier(NistObjectIdentifiers.IdSha256, DerNull.Instance), hash).GetDerEncoded();
            return PkcsSession.Sign(new Mechanism(EFaturaContracts.Native.CKM.CKM_RSA_PKCS), new ObjectHandle((uint)SignatureSettings.PrivateKeyHandle), digestInfo);
        }

        private byte[] SignByConsole(byte[] hash)
        {
            var console = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath), "EFaturaConsole.exe");
            var arguments = $"signdata {Convert.ToBase64String(hash)} {Convert.ToBase64String(Helpers.ObjectToByteArray(SignatureSettings))}";
            var start = Type.GetType("Mono.Runtime") != null
                ? new ProcessStartInfo("mono", $"\"{console}\" {arguments}")
                : new ProcessStartInfo(console, arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.CreateNoWindow = true;
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                var result = (EFaturaContracts.Result.SignDataResult)Helpers.ByteArrayToObject(Convert.FromBase64String(output));
                if (result.ResultCode != EFaturaContracts.Result.ResultCodes.Success)
                    throw new CryptographicException(result.ResultMessage);
                return result.SignatureBytes;
            }
        }

        public new XmlElement GetXml()
        {
            var xml = base.GetXml();
            if (!string.IsNullOrEmpty(SignatureValueId))
            {
                var value = xml.GetElementsByTagName("SignatureValue", XmlDsigNamespaceUrl).OfType<XmlElement>().FirstOrDefault();
                value?.SetAttribute("Id", SignatureValueId);
            }
            return xml;
        }

        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            var element = base.GetIdElement(document, idValue);
            if (element != null)
                return element;
            foreach (DataObject data in Signature.ObjectList)
            {
                foreach (XmlNode node in data.Data)
                {
                    if (node is XmlElement candidate)
                    {
                        var found = candidate.SelectSingleNode($"descendant-or-self::*[@Id='{idValue}']") as XmlElement;
                        if (found != null)
                            return found;
                    }
                }
            }
            return null;
        }
    }
}
