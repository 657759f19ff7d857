/*
 * XsltContext that lets XPath expressions call the here() function. A function named "here" under
 * any prefix resolves to an XmlDSigContextFunction bound to the node list held at that moment, and
 * every other function and every variable resolves to null. setDefaultList replaces that list only
 * for functions resolved afterwards.
 */
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Security.Cryptography.X509Certificates;

namespace SignatureVerifier
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class XmlDsigContext : XsltContext
    {
        public override string DefaultNamespace
        {
            get { return base.DefaultNamespace; }
        }
        public override XmlNameTable NameTable
        {
            get { return base.NameTable; }
        }
        public override bool Whitespace
        {
            // Whitespace is reported as significant and preserved for every node.
            get { return true; }
        }

        private XmlNodeList xnl;
        private XmlDsigContext()
            : base()
        {
        }

        private XmlDsigContext(NameTable table)
            : base(table)
        {
        }
        public XmlDsigContext(NameTable table, XmlNodeList xnl) : base(table) {
            this.xnl = xnl;
        }
        public override int CompareDocument(string baseUri, string nextbaseUri)
        {
            // Treats every pair of documents as equal in order.
            return 0;
        }
        public override bool PreserveWhitespace(XPathNavigator node)
        {
            return true;
        }
        public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] ArgTypes)
        {
            // Only the local name is checked, so any prefix resolves to the same function.
            if (name != "here")
                return null;
            return new XmlDSigContextFunction(xnl);
        }
        public override IXsltContextVariable ResolveVariable(string prefix, string name)
        {
            return null;
        }

        internal void setDefaultList(XmlNodeList xmlNodeList)
        {
            xnl = xmlNodeList;
        }
    }
}
