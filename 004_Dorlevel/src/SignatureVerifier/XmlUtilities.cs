/*
 * Static helpers for signature checking: byte-array comparison, attribute lookup, and
 * XPath-building. Same-document reference URIs are resolved to nodes through GetIdFromLocalUri,
 * then getIdXPath, then XPathLiteral. GetReferenceForNode finds the reference whose startPointer
 * equals a node, or, when allowed, is its ancestor-or-self, testing ancestry with XMLisAncestor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Globalization;
using System.ServiceModel.Channels;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using System.ServiceModel.Security.Tokens;
using System.ServiceModel;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.Pkcs;
using System.Runtime.InteropServices;

namespace SignatureVerifier
{
    /// <summary>
    /// This class has utility methods to be used for the XML DSIG stuff.
    /// </summary>
    [ComVisibleAttribute(false)]
    public class XmlUtilities
    {
        public XmlUtilities()
        {
        }

        /// <summary>
        /// Returns false if either array is null, including when both are null. Otherwise the
        /// lengths must match, and the bytes are compared in order, stopping at the first
        /// difference.
        /// </summary>
        public static bool CompareArray(Byte[] a, Byte[] b)
        {
            if (a == null || b == null)
                return false;
            if (a.Length != b.Length)
                return false;
            for (int currentIndex = 0; currentIndex < a.Length; currentIndex++)
            {
                if (a[currentIndex] != b[currentIndex])
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Builds an XPath union of the node and its content. With false it covers direct
        /// attributes and children: "/a" gives "/a|/a/@*|/a/node()|/a/text()". With true it uses
        /// "//" to reach every descendant element, attribute and node.
        /// </summary>
        public static String CompletePath(String p, bool descentNodes)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(p).Append('|');//descend the xmlnode itself
            if (!descentNodes)
            {
                sb.Append(p).Append("/@*").Append('|');
                sb.Append(p).Append("/node()").Append('|');
                sb.Append(p).Append("/text()");
            }
            else
            {
                sb.Append(p).Append("//*").Append('|');
                sb.Append(p).Append("//@*").Append('|');
                sb.Append(p).Append("//node()").Append('|');
                sb.Append(p).Append("//text()");
            }
            return sb.ToString();
        }
        public static String CompletePath(String p)
        {
            return CompletePath(p, true);
        }

        /// <summary>
        /// Skips text, comment and other non-element nodes and returns the first element. Returns
        /// null for a null list or one with no elements.
        /// </summary>
        internal static XmlElement GetFirstElement(XmlNodeList xmlNodeList)
        {
            if (xmlNodeList == null)
                return null;
            foreach (XmlNode node in xmlNodeList)
            {
                if (node is XmlElement)
                    return (XmlElement)node;
            }
            return null;
        }
        public static XmlAttribute GetGenericAttribute(XmlNode node, string nameAttribute)
        {
            return GetGenericAttribute(node, nameAttribute, false);
        }
        /// <summary>
        /// Matches on local name only, so a namespace prefix is ignored. Without case sensitivity,
        /// both sides are lowercased with the invariant culture. The first match in attribute order
        /// wins.
        /// </summary>
        public static XmlAttribute GetGenericAttribute(XmlNode node, string nameAttribute, bool caseSensitive)
        {
            if (caseSensitive)
            {
                foreach (XmlAttribute nodeAttribute in node.Attributes)
                {
                    if (nodeAttribute.LocalName != nameAttribute)
                    {
                        continue;
                    }
                    return nodeAttribute;
                }
                return null;
            }
            else
            {
                String nameLow = nameAttribute.ToLower(CultureInfo.InvariantCulture);
                foreach (XmlAttribute nodeAttribute in node.Attributes)
                {
                    if (nodeAttribute.LocalName.ToLower(CultureInfo.InvariantCulture) != nameLow)
                    {
                        continue;
                    }
                    return nodeAttribute;
                }
                return null;
            }
        }
        /// <summary>
        /// Matches id, Id, ID or any other casing by local name and returns the first one found.
        /// </summary>
        public static XmlAttribute GetIDAttribute(XmlNode node)
        {
            foreach (XmlAttribute nodeAttribute in node.Attributes)
            {
                if (nodeAttribute.LocalName.ToLower(CultureInfo.InvariantCulture) != "id")
                {
                    continue;
                }
                return nodeAttribute;
            }
            return null;
        }
        public static String GetIdFromLocalUri(String uri)
        {
            bool actualDiscard = true, actualExternal = false;
            return GetIdFromLocalUri(uri, out actualDiscard, out actualExternal);
        }
        /// <summary>
        /// "#abc" gives "abc" with externalNode false; "abc" without '#' sets externalNode true.
        /// "#xpointer(id('abc'))" gives "abc" with discardComments false. A null uri returns null
        /// and an empty uri returns "". "xpointer(/)" does not match the id( form and passes
        /// through unchanged.
        /// </summary>
        public static String GetIdFromLocalUri(String uri, out bool discardComments, out bool externalNode)
        {
            externalNode = false;
            discardComments = true;
            if (uri == null)
                return null;
            if (uri.Length == 0)
                return uri;
            if (uri[0] == '#')
            {
                //"normal" local id
                uri = uri.Substring(1);
            }
            else
            {
                //not that?? try complete id
                externalNode = true;
            }
            if (uri.StartsWith("xpointer(id(", StringComparison.Ordinal))
            {
                int startId = uri.IndexOf("id(", StringComparison.Ordinal);
                int endId = uri.IndexOf(")", StringComparison.Ordinal);
                // Example "xpointer(id('abc'))": startId is 9 and endId is 17, so Substring(12, 5)
                // is "'abc'", and the quotes are then stripped. The check throws when there is no
                // ')' or when it comes before the "id(" is complete.
                if (endId < 0 || endId < (startId + 3))
                    throw new CryptographicException("Cryptography_Xml_InvalidReference");
                uri = uri.Substring(startId + 3, endId - startId - 3)
                    .Replace("'", "")
                    .Replace("\"", "");
                discardComments = false;
            }
            return uri;
        }
        public static String getIdXPath(String id, bool ignoreNameSpace)
        {
            String literal = XPathLiteral(id);
            if (ignoreNameSpace)
                return "//*" + "[@*" + "[local-name() = 'id']=" + literal + "]" + "|//*" + "[@*" + "[local-name() = 'Id']=" + literal + "]" + "|//*" + "[@*" + "[local-name() = 'ID']=" + literal + "]";
            return "//*" + "[@id=" + literal + "]" + "|//*" + "[@Id=" + literal + "]" + "|//*" + "[@ID=" + literal + "]";
        }

        /// <summary>
        /// XPath 1.0 strings have no escape character. The value is wrapped in single quotes if it
        /// has no apostrophe, otherwise in double quotes if it has none. Otherwise it is split on
        /// apostrophes and rebuilt with concat: a'b"c gives concat('a',"'",'b"c'). A null value
        /// becomes ''.
        /// </summary>
        private static String XPathLiteral(String value)
        {
            if (value == null)
                value = "";
            if (value.IndexOf('\'') < 0)
                return "'" + value + "'";
            if (value.IndexOf('"') < 0)
                return "\"" + value + "\"";
            StringBuilder sb = new StringBuilder("concat(");
            String[] parts = value.Split('\'');
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                    sb.Append(",\"'\",");
                sb.Append('\'').Append(parts[i]).Append('\'');
            }
            sb.Append(')');
            return sb.ToString();
        }

        /// <summary>
        /// An empty id or "xpointer(/)" means the whole document. Otherwise it tries the plain
        /// attribute form first, then the local-name form, and returns the first match in document
        /// order, or null if none.
        /// </summary>
        internal static XmlNode getNode4Uri(String uri, XmlDocument xmldoc)
        {
            String id = XmlUtilities.GetIdFromLocalUri(uri);
            if (id == "xpointer(/)" || id == "")
                return xmldoc;
            XmlNodeList elems = xmldoc.SelectNodes(getIdXPath(id, false));
            if (elems.Count == 0)
                elems = xmldoc.SelectNodes(getIdXPath(id, true));
            if (elems.Count <= 0)
                return null;
            return elems[0];
        }
        /// <summary>
        /// For an Object element, returns its first element child. For a node whose parent is
        /// Object, returns the node itself. Otherwise returns null. An Object element with no
        /// element children falls through to the parent check.
        /// </summary>
        public static XmlNode getNodeInObject(XmlNode node)
        {
            if (node.LocalName == "Object")
            {
                XmlNodeList childNodes = node.SelectNodes("./*");
                if (childNodes != null && childNodes.Count > 0)
                {
                    return childNodes[0];
                }
            }
            if (node.ParentNode == null)
                return null;
            if (node.ParentNode.LocalName == "Object")
            {
                return node;
            }
            return null;
        }
        /// <summary>
        /// Returns the name of the first entry whose URI equals p exactly, or null.
        /// </summary>
        internal static string GetPrefix(List<NameSpacesUtil.NameSpaceInfo> nsList, string p)
        {
            foreach (NameSpacesUtil.NameSpaceInfo nsi in nsList)
            {
                if (nsi.URI != p)
                    continue;
                else
                    return nsi.name;
            }
            return null;
        }
        /// <summary>
        /// With reference4AncestorValid, the recursive call with false first looks for an exact
        /// startPointer match. Only if none is found does it take the first reference in list order
        /// whose startPointer is an ancestor-or-self of node.
        /// </summary>
        public static XmlReference GetReferenceForNode(XmlNode node, List<XmlReference> references, bool reference4AncestorValid)
        {
            if (references == null || references.Count == 0)
                return null;
            if (reference4AncestorValid)
            {
                XmlReference referenceTmp = GetReferenceForNode(node, references, false);
                if (referenceTmp != null)
                    return referenceTmp;
            }
            foreach (XmlReference reference in references)
            {
                if (!reference4AncestorValid)
                {
                    if (!reference.startPointer.Equals(node))
                    {
                        continue;
                    }
                    else
                    {
                        return reference;
                    }
                }
                else
                {
                    if (!XMLisAncestor(reference.startPointer, node))
                    {
                        continue;
                    }
                    else
                    {
                        return reference;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// A document's OwnerDocument is null, so a document is returned as itself.
        /// </summary>
        public static XmlDocument getXmlDocument(XmlNode node)
        {
            if (node == null)

                return null;
            if (node is XmlDocument)
                return (XmlDocument)node;
            return node.OwnerDocument;
        }
        public static bool isEmpty(String p)
        {
            if (p != null && p.Length != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A node counts as its own ancestor. nodeCheck is dereferenced before the loop test, so it
        /// must be non-null unless ancestor is also null. The self-parent check stops the walk from
        /// looping forever.
        /// </summary>
        public static bool XMLisAncestor(XmlNode ancestor, XmlNode nodeCheck)
        {
            // Walk up the nodes to the root of the document - at the top node's parent is null, so exit.
            do
            {
                // If the two nodes are the same, the ancestor parameter is an ancestor
                if (nodeCheck == ancestor)
                    return true;
                // Check for the strange situation where there is no root node.
                if (nodeCheck == nodeCheck.ParentNode)
                    return false;
                // Move on the next node. 
                nodeCheck = nodeCheck.ParentNode;
            }
            while (nodeCheck != null);
            return false;
        }



    }
}
