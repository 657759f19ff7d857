/*
 * Builds transform objects from a Transform element's Algorithm attribute and supplies what they
 * share. Create looks the attribute's URI up in a static table and creates the matching subclass.
 * It copies the reference's prefix and namespace manager into the new object and then calls
 * Initialize. It returns null if any of these steps fails. Subclasses implement getXmlTransform to
 * turn one XmlOutputTransform into the next. getNodeList maps an input list's first node into this
 * transform's document.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace SignatureVerifier
{
    abstract class XmlTransform
    {
        public XmlNode node = null;
        public XmlReference reference = null;

        protected string prefix = "";

        protected XmlNamespaceManager nsMgr = null;

        public string canonTransform;

        /// <summary>
        /// Maps each accepted algorithm URI to a key for the switch in Create; a URI not listed
        /// here makes Create return null. The four canonicalization URIs share one key group and
        /// one class.
        /// </summary>
        static Dictionary<string, string> algAsoc = new Dictionary<string, string>(){{"http://www.w3.org/TR/1999/REC-xpath-19991116","XMLXPathTransform"},
            {"http://www.w3.org/2000/09/xmldsig#enveloped-signature","XMLEnvelopedTransform"},
            {"http://www.w3.org/TR/2001/REC-xml-c14n-20010315","XMLCanon"},
            {"http://www.w3.org/2001/10/xml-exc-c14n#","XMLCanonExc"},
            {"http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments","XMLCanonComm"},
            {"http://www.w3.org/2001/10/xml-exc-c14n#WithComments","XMLCanonExcComm"},
            {"http://www.w3.org/2000/09/xmldsig#base64","XMLbase64Transform"}};

        public abstract XmlOutputTransform getXmlTransform(XmlOutputTransform node);

        public static XmlTransform Create(XmlNode node, XmlReference reference)
        {
            XmlNode alg = node.SelectSingleNode("@Algorithm");
            if (alg == null)
                return null;
            String algorithm = alg.InnerText;
            if (!algAsoc.ContainsKey(algorithm))
            {
                return null;
            }
            String type = algAsoc[algorithm];
            XmlTransform trans = null;
            switch (type)
            {
                case "XMLXPathTransform":
                    trans = new XmlxPathTransform();
                    break;
                case "XMLEnvelopedTransform":
                    // Enveloped-signature becomes an XPath filter on the reference's prefixed
                    // Signature name. The union count exceeds the plain count only when the
                    // Signature nearest here() is not already an ancestor-or-self of the node, so
                    // nodes inside that Signature are dropped.
                    trans = new XmlxPathTransform("count(ancestor-or-self::" + reference.Prefix + "Signature | here()/ancestor::" + reference.Prefix + "Signature[1]) > count(ancestor-or-self::" + reference.Prefix + "Signature)");
                    break;
                case "XMLCanon":
                case "XMLCanonExc":
                case "XMLCanonComm":
                case "XMLCanonExcComm":
                    // The exact URI is stored because four different algorithms reach this one
                    // class.
                    trans = new XmlCanonTransform()
                    {
                        canonTransform = algorithm
                    };
                    break;
                case "XMLbase64Transform":
                    trans = new XmlBase64Transform();
                    break;
                default:
                    break;
            }
            if (trans == null)
            {
                return null;
            }
            // These must be set before Initialize, because XmlxPathTransform.Initialize uses
            // prefix and nsMgr to find its XPath child.
            trans.prefix = reference.Prefix;
            trans.nsMgr = reference.nsMgr;
            if (!trans.Initialize(node, reference))
            {
                return null;
            }
            return trans;
        }


        /// <summary>
        /// Returns null for a null or empty list. Returns the first node when it is in the same
        /// document as this transform's node; otherwise it re-finds that node by reference.uriOK in
        /// the other document.
        /// </summary>
        protected XmlNode getNodeList(XmlNodeList xnl)
        {
            if (xnl == null)
                return null;
            else if (xnl.Count == 0)
                return null;
            else if (XmlUtilities.getXmlDocument(xnl[0]) == XmlUtilities.getXmlDocument(node))
                return xnl[0];
            // We only have to do this again if there is another XmlDocument in the mix
            if (reference.uriOK == null)
                return null;
            // Uses the plain id/Id/ID attribute form only, not the local-name form.
            return XmlUtilities.getXmlDocument(xnl[0]).SelectSingleNode(XmlUtilities.getIdXPath(reference.uriOK, false));

        }
        protected virtual bool Initialize(XmlNode xmlNode, XmlReference xmlReference)
        {
            node = xmlNode;
            reference = xmlReference;
            return true;
        }
    }

}
