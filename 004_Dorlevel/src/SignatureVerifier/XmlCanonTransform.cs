/*
 * Transform whose getXmlTransform returns null and whose Initialize accepts any node without
 * calling the base class.
 */
using System.Security.Cryptography;
using System.Xml;
using Org.BouncyCastle;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.X509;

namespace SignatureVerifier
{
    internal class XmlCanonTransform : XmlTransform
    {
        internal XmlCanonTransform()
        {
        }

        public override XmlOutputTransform getXmlTransform(XmlOutputTransform xnl)
        {
            return null;
        }

        protected override bool Initialize(XmlNode xmlNode, XmlReference xmlReference)
        {
            // Unlike XmlBase64Transform, this does not run base.Initialize.
            return true;
        }
    }
}
