/*
 * Turns XML node lists into canonical bytes, or directly into a Digest, using the
 * System.Security.Cryptography.Xml C14N transforms. The canonicalization kind is chosen once: from
 * an algorithm URI, from an element's Algorithm attribute, or from the enum directly. Each Do call
 * then builds a fresh transform for that kind, loads the nodes and reads the transform's output
 * stream. An unrecognised URI leaves canon at UNKNOWN, for which no transform is created.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Security.Cryptography.Xml;
using System.Runtime.InteropServices;

namespace SignatureVerifier
{
    [ComVisible(false)]
    public class Canonicalization
    {
        internal byte[] DoCanonicalization(XmlNodeList xnl)
        {
            SetupTransform();
            transform.LoadInput(xnl);
            Stream stream = (Stream)transform.GetOutput(typeof(Stream));
            // The buffer is sized to the whole canonical output, so memory use grows with the size
            // of the document.
            byte[] resultOctets = new byte[stream.Length];
            stream.Read(resultOctets, 0, resultOctets.Length);
            stream.Close();
            return resultOctets;
        }

        internal Digest DoCanonicalizationDigest(XmlNodeList xnl, DigestAlgorithm digestAlg)
        {
            SetupTransform();
            transform.LoadInput(xnl);
            Digest resultDigest = new Digest(digestAlg);
            Stream stream = (Stream)transform.GetOutput(typeof(Stream));
            // Reads in chunks of at most MAX_BUFFER bytes. For 150000 bytes of output the loop
            // feeds 65536, 65536 and 18928 bytes, then stops when Read returns 0. An empty output
            // gives a zero-length buffer, so the first Read returns 0 and the digest receives no
            // data.
            byte[] resultOctets = new byte[System.Math.Min(stream.Length, MAX_BUFFER)];
            int count = 0;
            do
            {
                count = stream.Read(resultOctets, 0, resultOctets.Length);
                if (count == 0)
                    break;
                resultDigest.updateBlock(resultOctets, 0, count);
            }
            while (true);
            stream.Close();
            return resultDigest;
        }
        internal Digest DoCanonicalizationDigest(XmlNode xmlNode, DigestAlgorithm digestAlg)
        {
            // Canonicalizes the nodes selected by the path that XmlUtilities.CompletePath builds
            // from ".", evaluated relative to this node.
            return DoCanonicalizationDigest(xmlNode.SelectNodes(XmlUtilities.CompletePath(".", true)), digestAlg);
        }


        ////////////////////////////////////////////////////////
        /// Métodos & Código estático
        ////////////////////////////////////////////////////////

        private const int MAX_BUFFER = 65536;
        private const int MAX_TOTAL_OBJECT = 65536000;
        public canonType canon;

        private static string getCanonAlgorithm(XmlNode canonMethod)
        {
            // Takes the first attribute named Algorithm whose prefix matches the element's prefix
            // or is empty. If there is none, the empty string is returned; it is not a key of
            // canonAsoc, so canon stays UNKNOWN.
            foreach (XmlAttribute attr in canonMethod.Attributes)
            {
                if ((attr.LocalName == "Algorithm") &&
                    (attr.Prefix == canonMethod.Prefix || attr.Prefix == "") &&
                    attr.NodeType == XmlNodeType.Attribute)
                {
                    return attr.InnerText;
                }
            }
            return "";
        }


        ////////////////////////////////////////////////////////
        /// Classe
        ////////////////////////////////////////////////////////

        private Transform transform;
        /// <summary>
        /// Maps the four W3C C14N algorithm URIs (inclusive and exclusive, each with and without
        /// comments) to canonType values. Lookups are exact and case-sensitive.
        /// </summary>
        private Dictionary<string, canonType> canonAsoc = new Dictionary<string, canonType>
        {
            {"http://www.w3.org/TR/2001/REC-xml-c14n-20010315", canonType.XML_C14N_20010315},
            {"http://www.w3.org/2001/10/xml-exc-c14n#", canonType.XML_EXCL_C14N_20010315},
            {"http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments", canonType.XML_COMM_C14N_20010315},
            {"http://www.w3.org/2001/10/xml-exc-c14n#WithComments", canonType.XML_EXCL_COMM_C14N_20010315 },
        };
        private Dictionary<canonType, canonDevelop> canonStatus = new Dictionary<canonType, canonDevelop>
        {
            {canonType.XML_C14N_20010315, canonDevelop.CHANGED},
        };

        public Canonicalization(string canonMethod)
        {
            // A URI that is not in the table leaves canon at its default value, UNKNOWN, the first
            // enum member.
            if (canonAsoc.ContainsKey(canonMethod))
            {
                canon = canonAsoc[canonMethod];
            }
        }

        public Canonicalization(canonType canontype)
        {
            canon = canontype;
        }

        public Canonicalization(XmlNode canonMethod) : this(getCanonAlgorithm(canonMethod)) { }

        private void SetupTransform()
        {
            // Each call replaces the transform, so one transform is never reused across inputs.
            // For UNKNOWN no case matches and transform stays null.
            transform = null;
            switch (canon)
            {
                case canonType.XML_C14N_20010315:
                    transform = new XmlDsigC14NTransform();
                    break;

                case canonType.XML_EXCL_C14N_20010315:
                    transform = new XmlDsigExcC14NTransform();
                    break;

                case canonType.XML_COMM_C14N_20010315:
                    transform = new XmlDsigC14NWithCommentsTransform();
                    break;

                case canonType.XML_EXCL_COMM_C14N_20010315:
                    transform = new XmlDsigExcC14NWithCommentsTransform();
                    break;
            }
        }

        public enum canonDevelop
        {
            CHANGED, OK
        }
        public enum canonType
        {
            UNKNOWN,
            XML_C14N_20010315,
            XML_EXCL_C14N_20010315,
            XML_COMM_C14N_20010315,
            XML_EXCL_COMM_C14N_20010315
        }
    }
}
