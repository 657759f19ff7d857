using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace SignatureVerifier.c14
{
    /// <summary>
    /// Dispatches canonicalization on a node. This inspects the node to see whether it is <c>NICanonicalizableNode</c>.
    /// If it is, I dispatch canonicalization to the <c>Write</c> method of that object. 
    /// </summary>
    class NCanonicalizationDispatcher
    {
        /// <summary>
        /// Only static members are used, so no instance is ever created.
        /// </summary>
        private NCanonicalizationDispatcher()
        {
        }

        /// <summary>
        /// Dispatches to the canonicalization function of the <c>node</c>, if that node is a 
        /// <c>NICanonicalizableNode</c>. Otherwise, it will use a generic canonicalization.
        /// </summary>
        /// <param name="node">The node to canonicalize.</param>
        /// <param name="strBuilder">The StringBuilder to which the canonical form of the node is appended. Must be non-<c>null</c>.</param>
        /// <param name="docPos">The position of the node in the Xml Document Set.</param>
        /// <param name="anc">The ancestral namespace context.</param>
        public static void Write(XmlNode node, StringBuilder strBuilder, NDocPosition docPos, NAncestralNamespaceContextManager anc)
        {
            // Nodes implementing NICanonicalizableNode write their own canonical form. Any other
            // node contributes only through its children, never through its own value.
            if (node is NICanonicalizableNode)
            {
                ((NICanonicalizableNode)node).Write(strBuilder, docPos, anc);
            }
            else
            {
                WriteGenericNode(node, strBuilder, docPos, anc);
            }
        }

        /// <summary>
        /// A generic canonicalization routine for a node that doesn't define its own canonicalization. This simply
        /// invokes <c>Write</c> on each node in my container and ignores my own node's value.
        /// </summary>
        public static void WriteGenericNode(XmlNode node, StringBuilder strBuilder, NDocPosition docPos, NAncestralNamespaceContextManager anc)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            XmlNodeList childNodes = node.ChildNodes;

            // Children are visited in document order, and the canonical output follows that order.
            foreach (XmlNode childNode in childNodes)
            {
                Write(childNode, strBuilder, docPos, anc);
            }
        }

        /// <summary>
        /// Mirrors Write, but feeds the canonical form to hash instead of a StringBuilder, with the
        /// same dispatch rule.
        /// </summary>
        public static void WriteHash(XmlNode node, HashAlgorithm hash, NDocPosition docPos, NAncestralNamespaceContextManager anc)
        {
            if (node is NICanonicalizableNode)
            {
                ((NICanonicalizableNode)node).WriteHash(hash, docPos, anc);
            }
            else
            {
                WriteHashGenericNode(node, hash, docPos, anc);
            }
        }

        public static void WriteHashGenericNode(XmlNode node, HashAlgorithm hash, NDocPosition docPos, NAncestralNamespaceContextManager anc)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            XmlNodeList childNodes = node.ChildNodes;

            foreach (XmlNode childNode in childNodes)
            {
                WriteHash(childNode, hash, docPos, anc);
            }
        }
    }

    /// <summary>
    /// Orders attributes for canonical output by namespace URI, then local name, both compared
    /// ordinally. Unqualified attributes have an empty namespace URI, so they sort before
    /// namespaced ones.
    /// </summary>
    class NAttributeSortOrder : IComparer
    {
        internal NAttributeSortOrder()
        { }

        public int Compare(Object a, Object b)
        {
            XmlNode aAttr = a as XmlNode;
            XmlNode bAttr = b as XmlNode;

            if (a == null || b == null)
            {
                throw new ArgumentException();
            }

            int nsComp = String.CompareOrdinal(aAttr.NamespaceURI, bAttr.NamespaceURI);

            if (nsComp != 0)
                return nsComp;

            return String.CompareOrdinal(aAttr.LocalName, bAttr.LocalName);
        }

    }

}
