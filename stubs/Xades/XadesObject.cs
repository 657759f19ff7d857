// Stand-in for the Microsoft.Xades library: the XAdES qualifying properties written into the signature.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Microsoft.Xades
{
    public class XadesObject
    {
        public string Id { get; set; }
        public QualifyingProperties QualifyingProperties { get; set; } = new QualifyingProperties();

        internal XmlElement GetXml(XmlDocument document)
        {
            var ns = XadesSignedXml.XadesNamespaceUri;
            var qualifying = document.CreateElement("xades", "QualifyingProperties", ns);
            qualifying.SetAttribute("Target", QualifyingProperties.Target);
            var signed = Add(qualifying, "SignedProperties");
            signed.SetAttribute("Id", QualifyingProperties.SignedProperties.Id);
            var ssp = QualifyingProperties.SignedProperties.SignedSignatureProperties;
            var properties = Add(signed, "SignedSignatureProperties");
            Add(properties, "SigningTime").InnerText = ssp.SigningTime.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", CultureInfo.InvariantCulture);
            var certificates = Add(properties, "SigningCertificate");
            foreach (var cert in ssp.SigningCertificate.CertCollection)
            {
                var c = Add(certificates, "Cert");
                var digest = Add(c, "CertDigest");
                var method = document.CreateElement("ds", "DigestMethod", XadesSignedXmlNamespaces.Dsig);
                method.SetAttribute("Algorithm", cert.CertDigest.DigestMethod.Algorithm);
                digest.AppendChild(method);
                var value = document.CreateElement("ds", "DigestValue", XadesSignedXmlNamespaces.Dsig);
                value.InnerText = Convert.ToBase64String(cert.CertDigest.DigestValue);
                digest.AppendChild(value);
                var serial = Add(c, "IssuerSerial");
                var name = document.CreateElement("ds", "X509IssuerName", XadesSignedXmlNamespaces.Dsig);
                name.InnerText = cert.IssuerSerial.X509IssuerName;
                serial.AppendChild(name);
                var number = document.CreateElement("ds", "X509SerialNumber", XadesSignedXmlNamespaces.Dsig);
                number.InnerText = cert.IssuerSerial.X509SerialNumber;
                serial.AppendChild(number);
            }
            if (ssp.SignaturePolicyIdentifier.SignaturePolicyImplied)
                Add(Add(properties, "SignaturePolicyIdentifier"), "SignaturePolicyImplied");
            if (ssp.SignerRole.ClaimedRoles.ClaimedRoleCollection.Count > 0)
            {
                var roles = Add(Add(properties, "SignerRole"), "ClaimedRoles");
                foreach (var role in ssp.SignerRole.ClaimedRoles.ClaimedRoleCollection)
                {
                    var claimed = Add(roles, "ClaimedRole");
                    if (role.AnyXmlElement != null)
                        claimed.InnerText = role.AnyXmlElement.InnerText;
                }
            }
            return qualifying;
        }

        private static XmlElement Add(XmlElement parent, string name)
        {
            var child = parent.OwnerDocument.CreateElement("xades", name, XadesSignedXml.XadesNamespaceUri);
            parent.AppendChild(child);
            return child;
        }
    }

    internal static class XadesSignedXmlNamespaces
    {
        public const string Dsig = "http://www.w3.org/2000/09/xmldsig#";
    }

    public class QualifyingProperties
    {
        public string Target { get; set; }
        public SignedProperties SignedProperties { get; set; } = new SignedProperties();
    }

    public class SignedProperties
    {
        public string Id { get; set; }
        public SignedSignatureProperties SignedSignatureProperties { get; set; } = new SignedSignatureProperties();
    }

    public class SignedSignatureProperties
    {
        public DateTime SigningTime { get; set; }
        public SigningCertificate SigningCertificate { get; set; } = new SigningCertificate();
        public SignaturePolicyIdentifier SignaturePolicyIdentifier { get; set; } = new SignaturePolicyIdentifier();
        public SignerRole SignerRole { get; set; } = new SignerRole();
    }

    public class SigningCertificate
    {
        public List<Cert> CertCollection { get; } = new List<Cert>();
    }

    public class Cert
    {
        public CertDigest CertDigest { get; } = new CertDigest();
        public IssuerSerial IssuerSerial { get; } = new IssuerSerial();
    }

    public class CertDigest
    {
        public DigestMethod DigestMethod { get; } = new DigestMethod();
        public byte[] DigestValue { get; set; }
    }

    public class DigestMethod
    {
        public string Algorithm { get; set; }
    }

    public class IssuerSerial
    {
        public string X509IssuerName { get; set; }
        public string X509SerialNumber { get; set; }
    }

    public class SignaturePolicyIdentifier
    {
        public bool SignaturePolicyImplied { get; set; }
    }

    public class SignerRole
    {
        public ClaimedRoles ClaimedRoles { get; } = new ClaimedRoles();
    }

    public class ClaimedRoles
    {
        public List<ClaimedRole> ClaimedRoleCollection { get; } = new List<ClaimedRole>();
    }

    public class ClaimedRole
    {
        public XmlElement AnyXmlElement { get; set; }
    }
}
