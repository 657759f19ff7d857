/*
 * XPath filtering transform for XML Signature. LoadInnerXml reads the expression and its namespace
 * declarations from an XPath element, and setXpathExpr and setNSMgr can supply them directly
 * instead. LoadInput takes either a node list or a document. GetOutput compiles the expression
 * wrapped in boolean(...) and keeps each candidate node for which it is true. With node-list input
 * only those nodes are tested, in their given order. With document input the whole tree is walked,
 * attributes included.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Permissions;
using System.Xml;
using System.Xml.XPath;

namespace SignatureVerifier
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
    [HostProtectionAttribute(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
    public class XmlDsigXPathTransformAlt : Transform
    {
        /// <summary>
        /// Stream is listed here, but LoadInput stores only node lists and documents, and any other
        /// object leaves the state as it was.
        /// </summary>
        Type[] _inputTypes = { typeof(Stream), typeof(XmlNodeList), typeof(XmlDocument) };
        Type[] _outputTypes = { typeof(XmlNodeList) };
        /// <summary>
        /// Input node set, null when the input was a whole document. The recursive walk also uses
        /// it to skip nodes outside the set.
        /// </summary>
        CanonicalXmlNodeListAlt xml;
        XmlDocument _document;
        XmlNamespaceManager _nsm;
        string _xpathexpr;

        public override Type[] InputTypes
        {
            get { return _inputTypes; }
        }

        public override Type[] OutputTypes
        {
            get { return _outputTypes; }
        }

        public XmlDsigXPathTransformAlt()
        {
            Algorithm = "http://www.w3.org/TR/1999/REC-xpath-19991116";
        }

        /// <summary>
        /// A node that is not in the input set is skipped together with its whole subtree.
        /// Attributes are visited before child nodes, so the output keeps document order with each
        /// element's attributes ahead of its children.
        /// </summary>
        void EvaluateExpressionRecursive(XmlNode node, XPathExpression expr, CanonicalXmlNodeListAlt list)
        {
            if (xml != null && !xml.Contains(node))
            {
                // xpath said don't go here
                return;
            }

            XPathNavigator nav = node.CreateNavigator();
            // The cast is valid because GetOutput compiles the expression inside boolean(...).
            if (nav != null && (bool)nav.Evaluate(expr))
            {
                list.Add(node);
            }

            if (node.Attributes != null)
            {
                foreach (XmlNode attrNode in node.Attributes)
                {
                    EvaluateExpressionRecursive(attrNode, expr, list);
                }
            }
            if (node.HasChildNodes)
            {
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    EvaluateExpressionRecursive(childNode, expr, list);
                }
            }
        }

        /// <summary>
        /// Rebuilds the XPath element in the XML Signature namespace and declares each recorded
        /// prefix except xml, xmlns and the empty default.
        /// </summary>
        protected override XmlNodeList GetInnerXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement xpathElement = doc.CreateElement(null, "XPath", "http://www.w3.org/2000/09/xmldsig#");
            // XML Output
            if (_nsm != null)
            {
                foreach (string key in _nsm)
                {
                    if (key == "xml" || key == "xmlns" || key == null || key.Length <= 0) continue;
                    xpathElement.SetAttribute("xmlns:" + key, _nsm.LookupNamespace(key));
                }
            }
            // The expression is stored as raw inner XML, so escaped text such as &lt; round-trips
            // unchanged. A literal '<' set through setXpathExpr makes this assignment throw
            // XmlException.
            xpathElement.InnerXml = _xpathexpr;
            doc.AppendChild(xpathElement);
            return doc.ChildNodes;
        }

        /// <summary>
        /// A null or empty expression yields an empty list. When neither a node list nor a document
        /// was loaded, contextNode stays null and CreateNavigator throws.
        /// </summary>
        public override object GetOutput()
        {
            CanonicalXmlNodeListAlt newList = new CanonicalXmlNodeListAlt();

            if (!string.IsNullOrEmpty(_xpathexpr))
            {
                XPathNavigator navigator = null;
                XmlNode contextNode = null;
                if (xml != null && xml.Count > 0)
                {
                    contextNode = xml[0];
                    navigator = contextNode.CreateNavigator(); // Query will use the same subdocument as original xpath query
                }
                if (contextNode == null)
                    contextNode = _document;
                if (navigator == null)
                    navigator = contextNode.CreateNavigator();

                // For example, the expression "ancestor-or-self::dsig:Signature" is compiled as
                // "boolean(ancestor-or-self::dsig:Signature)", so each evaluation yields a bool.
                XPathExpression expr = navigator.Compile("boolean(" + _xpathexpr + ")");
                expr.SetContext(_nsm);

                // Enumerate all nodes in the signature file and evaluate the xpath
                if (xml != null)
                {
                    // Each input node is tested on its own, and the output keeps the input order.
                    foreach (XmlNode node in xml)
                    {
                        XPathNavigator nodeNav = node.CreateNavigator();
                        if (nodeNav != null && (bool)nodeNav.Evaluate(expr))
                            newList.Add(node);
                    }
                }
                else
                {
                    EvaluateExpressionRecursive(_document, expr, newList);
                }
            }
            return newList;
        }

        public override object GetOutput(Type type)
        {
            // XmlNodeList and its subclasses are accepted; any other type throws
            // ArgumentException.
            if (type != typeof(XmlNodeList) && !type.IsSubclassOf(typeof(XmlNodeList)))
            {
                throw new ArgumentException("Cryptography_Xml_TransformIncorrectInputType", "type");
            }
            return (XmlNodeList)GetOutput();
        }

        /// <summary>
        /// Elements that are not named XPath are ignored. When several XPath elements are present
        /// the last expression wins, while their namespace declarations all collect in one manager.
        /// </summary>
        public override void LoadInnerXml(XmlNodeList nodeList)
        {
            if (nodeList == null)
            {
                throw new CryptographicException("Cryptography_Xml_UnknownTransform");
            }
            foreach (XmlNode node in nodeList)
            {
                string elementPrefix = null;
                string namespaceURI = null;

                XmlElement element = node as XmlElement;
                if (element == null || element.LocalName != "XPath")
                    continue;
                _xpathexpr = element.InnerXml.Trim();
                // The reader is created only to supply a name table for a new namespace manager.
                XmlNodeReader nr = new XmlNodeReader(element);
                if (_nsm == null)
                {
                    _nsm = new XmlNamespaceManager(nr.NameTable);
                }
                // Record any additional namespaces that may be in force.
                foreach (XmlAttribute attrib in element.Attributes)
                {
                    // Only prefixed declarations such as xmlns:dsig are recorded. A plain xmlns
                    // attribute has the prefix "" and is skipped.
                    if (attrib.Prefix != "xmlns")
                        continue;
                    elementPrefix = attrib.LocalName;
                    namespaceURI = attrib.Value;
                    // Default namespace
                    if (elementPrefix == null)
                    {
                        elementPrefix = element.Prefix;
                        namespaceURI = element.NamespaceURI;
                    }
                    _nsm.AddNamespace(elementPrefix, namespaceURI);
                }
            }
        }

        public override void LoadInput(object obj)
        {
            if (obj is XmlNodeList)
                LoadXmlNodeListInput((XmlNodeList)obj);
            else if (obj is XmlDocument)
                LoadXmlDocumentInput((XmlDocument)obj);
        }

        private void LoadXmlDocumentInput(XmlDocument doc)
        {
            _document = doc;
        }

        private void LoadXmlNodeListInput(XmlNodeList nodeList)
        {
            // Each call replaces any earlier input set.
            xml = new CanonicalXmlNodeListAlt();
            foreach (XmlNode node in nodeList)
            {
                xml.Add(node);
            }
            // Expects at least one node. The owner document is kept as the fallback context for
            // GetOutput.
            _document = nodeList[0].OwnerDocument;
        }

        public void setNSMgr(XmlNamespaceManager nsm)
        {
            _nsm = nsm;
        }

        public void setXpathExpr(string expr)
        {
            _xpathexpr = expr;
        }
    }
}
