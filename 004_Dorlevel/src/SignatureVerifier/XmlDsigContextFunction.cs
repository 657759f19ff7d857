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
                XPathResultType[] ResultTypex = new XPathResultType[0];
                return ResultTypex;
            }
        }
        public int Maxargs
        {
            get
            {
                int maxArgs = 0;
                return maxArgs;
            }
        }
        public int Minargs
        {
            get
            {
                int minArgs = 0;
                return minArgs;
            }
        }
        public XPathResultType ReturnType
        {
            get
            {
                XPathResultType ResultType = XPathResultType.NodeSet;
                return ResultType;
            }
        }

        public XmlDSigContextFunction(XmlNodeList xnl)
        {
            this.xnl = xnl;
        }
        public object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            Object ret = new XPathNodeIteratorNodeList(xnl);
            return ret;
        }
    }
}
