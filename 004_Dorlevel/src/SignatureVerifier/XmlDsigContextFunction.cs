/*
 * Zero-argument XPath function that returns the node list given at construction as a node set. The
 * arguments and the document context are ignored.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Security.Cryptography.X509Certificates;

namespace SignatureVerifier
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class XmlDSigContextFunction : IXsltContextFunction
    {
        XmlNodeList xnl;
        public XPathResultType[] ArgTypes
        {
            get
            {
                // A new empty array is returned on each call, matching Minargs and Maxargs of 0.
                return new XPathResultType[0];
            }
        }
        public int Maxargs
        {
            get
            {
                return 0;
            }
        }
        public int Minargs
        {
            get
            {
                return 0;
            }
        }
        public XPathResultType ReturnType
        {
            get
            {
                return XPathResultType.NodeSet;
            }
        }

        public XmlDSigContextFunction(XmlNodeList xnl)
        {
            this.xnl = xnl;
        }
        public object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            // Each call wraps the same list in a fresh iterator.
            return new XPathNodeIteratorNodeList(xnl);
        }
    }
}
