/*
 * Holds a signer's RSA public key as found in an XML signature: from a certificate, from a base64
 * modulus and exponent, or from both. HasPublicKey accepts either source. GetRsaKey prefers the
 * certificate's key when it is RSA and otherwise builds a key from the modulus and exponent.
 * HasIntegrity checks that the two sources agree when both are present.
 */
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using System.Xml;
using System;
namespace SignatureVerifier
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class XmlSigner
    {

        public X509Certificate Cert;
        public BigInteger RsaExponent { get; private set; }
        public BigInteger RsaModulus { get; private set; }
        public XmlSigner()
        {
        }

        public RsaKeyParameters GetRsaKey()
        {
            if (!HasPublicKey())
                return null;
            else
            {

                // A certificate with a non-RSA key falls through to the key built from the modulus
                // and exponent. A certificate with an RSA key wins even when a different modulus
                // was set.
                if (Cert != null && Cert.GetPublicKey() is RsaKeyParameters)
                    return (RsaKeyParameters)Cert.GetPublicKey();
                else
                    return new RsaKeyParameters(false, RsaModulus, RsaExponent);
            }
        }
        public bool HasIntegrity()
        {
            if (!HasPublicKey())
                return false;
            // With only one RSA source there is nothing to compare, so the check passes.
            if (RsaModulus == null || RsaExponent == null || Cert == null || !(Cert.GetPublicKey() is RsaKeyParameters))
                return true;
            RsaKeyParameters rk = (RsaKeyParameters)Cert.GetPublicKey();
            // A different modulus or a different exponent makes the two sources disagree.
            if (rk.Modulus.CompareTo(RsaModulus) != 0)
                return false;
            return rk.Exponent.CompareTo(RsaExponent) == 0;
        }
        public bool HasPublicKey()
        {
            if (RsaModulus != null && RsaExponent != null)
                return true;
            if (Cert != null && Cert.GetPublicKey() is RsaKeyParameters)
                return true;
            return false;
        }
        internal static X509Certificate ParseCertificate(XmlNode certNode)
        {
            X509CertificateParser parser = new X509CertificateParser();
            // InnerText must be the base64 of an encoded certificate; malformed base64 throws
            // FormatException.
            return parser.ReadCertificate(Convert.FromBase64String(certNode.InnerText));
        }

        public void SetCertificate(String data)
        {
            X509CertificateParser parser = new X509CertificateParser();
            this.Cert = parser.ReadCertificate(Convert.FromBase64String(data));
        }
        public void SetCertificate(X509Certificate cert)
        {
            Cert = cert;
        }
        public void SetExponent(String data)
        {
            SetExponent(Convert.FromBase64String(data));
        }
        public void SetExponent(byte[] data)
        {
            // The bytes are read as an unsigned big-endian magnitude, for example {0x01, 0x00,
            // 0x01} gives 65537.
            this.RsaExponent = new BigInteger(1, data);
        }
        public void SetModulus(String data)
        {
            SetModulus(Convert.FromBase64String(data));
        }
        public void SetModulus(byte[] data)
        {
            // Decoded the same way as the exponent, so a leading zero byte does not change the
            // value.
            this.RsaModulus = new BigInteger(1, data);
        }
    }
}
