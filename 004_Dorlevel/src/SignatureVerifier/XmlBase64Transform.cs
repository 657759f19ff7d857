/*
 * Transform that replaces a node list with the bytes decoded from its base64 text.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using Org.BouncyCastle;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.X509;

namespace SignatureVerifier
{
    internal class XmlBase64Transform : XmlTransform
    {
        internal XmlBase64Transform()
        {
        }
        /// <summary>
        /// A null input gives null, and an empty node list passes through unchanged. Otherwise the
        /// node chosen by the base getNodeList has its InnerText decoded, and malformed base64
        /// throws FormatException.
        /// </summary>
        public override XmlOutputTransform getXmlTransform(XmlOutputTransform xnl)
        {
            if (xnl == null)
                return null;
            if (xnl.getNodeList().Count == 0)
                return xnl;
            else
            {
                XmlNode n = getNodeList(xnl.getNodeList());
                return new XmlOutputTransform(Convert.FromBase64String(n.InnerText));
            }
        }
        protected override bool Initialize(System.Xml.XmlNode node, XmlReference reference)
        {
            // The result of the base initialization is discarded, so this transform always reports
            // success.
            base.Initialize(node, reference);
            return true;
        }
    }
}
