/*
 * Runs XPath transforms, either with the expression in the Transform element's XPath child or with
 * a fixed expression given at construction, as Create does for enveloped signatures. Initialize
 * picks the expression. getXmlTransform passes the input nodes, namespace context and context
 * element to XmlDsigXPathTransformAlt and wraps its output. XPathNodeIteratorNodeList presents an
 * XmlNodeList as an XPathNodeIterator.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using SignatureVerifier;
using System.Xml.XPath;

namespace SignatureVerifier
{
    internal class XmlxPathTransform : XmlTransform
    {

        private String xpath = null;
        private XmlNode xpathNode = null;

        private String xpathoverride = null;
        internal XmlxPathTransform() : base() { }
        /// <summary>
        /// With an override, Initialize uses this expression as-is and does not look for an XPath
        /// child.
        /// </summary>
        internal XmlxPathTransform(String xpathoverride)
            : base()
        {
            this.xpathoverride = xpathoverride;
        }
        /// <summary>
        /// A null input gives null, and an empty list is returned unchanged. xnlPass is the input's
        /// first node, mapped into this transform's document by the base getNodeList.
        /// </summary>
        public override XmlOutputTransform getXmlTransform(XmlOutputTransform xnl)
        {
            if (xnl == null)
                return null;
            if (xnl.getNodeList().Count == 0)
                return xnl;
            XmlNode xnlPass = this.getNodeList(xnl.getNodeList());

            XmlDsigXPathTransformAlt tf = new XmlDsigXPathTransformAlt();
            
            XmlDocument docCheck = XmlUtilities.getXmlDocument(xnlPass);
            if (xpathoverride != null)
            {
                tf.setXpathExpr(xpathoverride);
            }
            // The cast requires the reference's namespace manager to be an XmlDsigContext. Its
            // default list is set from the XPath node, which is the Transform node itself when an
            // override is used.
            XmlDsigContext xnm = (XmlDsigContext)nsMgr;
            xnm.setDefaultList(this.xpathNode.SelectNodes("."));
            tf.setNSMgr(xnm);
            // SelectNodes(".") returns xnlPass alone, so the context is xnlPass when it is an
            // element and null otherwise.
            tf.Context = XmlUtilities.GetFirstElement(xnlPass.SelectNodes("."));
            if (this.xpathNode == null)
                return null;
            XmlNodeList xnlOutput = xnl.getNodeList();
            tf.LoadInput(xnl.getNodeList());
            // Without an override, the XPath element is loaded as inner XML. With an override,
            // xnlOutput stays the input list.
            if (xpathoverride == null)
            {
                xnlOutput = this.xpathNode.SelectNodes(".");
                if (xnlOutput == null)
                {
                    return null;
                }
                tf.LoadInnerXml(xnlOutput);
            }
            // GetOutput is asked for xnlOutput's runtime type, and the result is cast to
            // XmlNodeList.
            return new XmlOutputTransform((XmlNodeList)tf.GetOutput(xnlOutput.GetType()));
        }

        /// <summary>
        /// Returning false when there is no prefixed XPath child makes Create return null.
        /// </summary>
        protected override bool Initialize(XmlNode node, XmlReference reference)
        {
            base.Initialize(node, reference);
            if (this.xpathoverride != null)
            {
                this.xpath = this.xpathoverride;
                this.xpathNode = node;
            }
            else
            {
                this.xpathNode = node.SelectSingleNode("./" + this.prefix + "XPath", this.nsMgr);
                if (this.xpathNode == null)
                    return false;
                this.xpath = this.xpathNode.InnerText;
            }
            return true;
        }
    }
    /*
     * Wraps the result of prior transforms, an XmlNodeList, in an XPathNodeIterator.
    */
    internal class XPathNodeIteratorNodeList : XPathNodeIterator
    {
        private XmlNodeList xnl;
        /// <summary>
        /// Starts at -1, so the iterator sits before the first node until MoveNext is called.
        /// </summary>
        private int position;
        public override XPathNavigator Current
        {
            get
            {
                // Valid only after MoveNext has returned true.
                return xnl[position].CreateNavigator();
            }
        }
        public override int CurrentPosition
        {
            get
            {
                // Converts the zero-based index into XPath's one-based position.
                return position + 1;
            }
        }

        public XPathNodeIteratorNodeList(XmlNodeList xnl)
        {
            this.xnl = xnl;
            this.position = -1;
        }

        public override XPathNodeIterator Clone()
        {
            // The clone shares the same list but moves independently from the copied position.
            return new XPathNodeIteratorNodeList(xnl) { position = position };
        }

        public override bool MoveNext()
        {
            // The index grows even past the end, so each later call keeps returning false.
            position++;
            if (this.position >= xnl.Count)
                return false;
            return true;
        }
    }
}
