/*
 * Carries data between transforms as either a node list or a byte buffer. Setting one of them
 * clears the other. isBuf is set only by the byte[] constructor and no setter changes it, so
 * isBuffer tells how the object was constructed, not what it holds now.
 */
using System.Xml;
using Org.BouncyCastle;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.X509;

namespace SignatureVerifier
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class XmlOutputTransform
    {
        private XmlNodeList xnl;
        private byte[] buffer;
        private bool isBuf;

        public XmlOutputTransform()
        {
            buffer = null;
            xnl = null;
            isBuf = false;
        }

        /// <summary>
        /// The base constructor runs first and clears both fields, then the buffer is stored.
        /// </summary>
        public XmlOutputTransform(byte[] buffer) : this()
        {
            isBuf = true;
            SetBuffer(buffer);
        }

        public XmlOutputTransform(XmlNodeList xnl) : this()
        {
            SetXMLNodeList(xnl);
        }
        public byte[] getBuffer()
        {
            return this.buffer;
        }

        public XmlNodeList getNodeList()
        {
            return xnl;
        }

        public bool isBuffer()
        {
            return isBuf;
        }

        public void SetBuffer(byte[] buffer)
        {
            this.buffer = buffer;
            xnl = null;
        }

        public void SetXMLNodeList(XmlNodeList xnl)
        {
            buffer = null;
            this.xnl = xnl;
        }
    }
}
