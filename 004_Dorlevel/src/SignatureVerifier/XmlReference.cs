/*
 * Parses one Reference element completely during construction. It reads the Id and URI, then the
 * digest method and expected value, and builds the listed transforms. It resolves the URI to a
 * node in the same document and applies the transforms. The result is then canonicalized, or used
 * as raw bytes, and digested with the reference's algorithm to set status. A reference with no
 * URI, or one pointing outside the document, is marked EXTERNAL_OBJECT and detached without
 * computing a digest, and a missing DigestMethod or DigestValue stops the parse early. Results are
 * left in public fields for callers.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;
using Org.BouncyCastle;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.X509;

namespace SignatureVerifier
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class XmlReference
    {
        /// <summary>
        /// PENDING is the default value and remains whenever no digest comparison was made.
        /// </summary>
        public enum StatusCoincidence
        {
            PENDING,
            MATCH,
            FAILURE
        }
        public enum Type
        {
            UNDEFINED,
            INTERNAL_OBJECT,
            EXTERNAL_OBJECT,
            SIGN_OBJECT
        }
        /// <summary>
        /// The fields are assigned before Initialize because it reads Prefix, nsMgr, nsUtil and
        /// signatureNode. The transforms it creates receive this instance while construction is
        /// still running.
        /// </summary>
        public XmlReference(XmlNode node, string xmlPrefix, XmlNamespaceManager xmlNsMgr, XmlNode dsSignatureNode, NameSpacesUtil util)
        {
            this.node = node;
            Prefix = xmlPrefix;
            nsMgr = xmlNsMgr;
            nsUtil = util;
            signatureNode = dsSignatureNode;
            Initialize();
        }
        public XmlNode node;
        public XmlNode signatureNode;
        private void Initialize()
        {
            // A null node leaves every field at its default.
            if (node == null)
                return;
            XmlAttribute XAtt = XmlUtilities.GetIDAttribute(node);
            if (XAtt != null)
            {
                id = XAtt.Value;
            }
            XAtt = XmlUtilities.GetGenericAttribute(node, "uri");
            if (XAtt != null && XAtt.Value != null)
            {
                uri = XAtt.Value;
            }
            // Prefix is prepended verbatim, so it must be empty or end in a colon, as in "ds:"
            // giving "ds:DigestMethod/@Algorithm".
            XmlNode XNode = node.SelectSingleNode(Prefix + "DigestMethod/@Algorithm", nsMgr);
            if (XNode == null || XNode.Value == null)
            {
                return;
            }
            XmlNode XNodeDig = node.SelectSingleNode(Prefix + "DigestValue", nsMgr);
            if (XNodeDig == null || XNodeDig.InnerText == null)
            {
                return;
            }
            // The Digest built here carries the expected value decoded from DigestValue.
            digest = XmlDigest.createDigest(XNode.Value, XNodeDig.InnerText);
            List<XmlTransform> LXTran = new List<XmlTransform>();
            XmlNodeList nXTran = node.SelectNodes(Prefix + "Transforms/" + Prefix + "Transform", nsMgr);
            if (nXTran != null && nXTran.Count != 0)
            {
                foreach (XmlNode n in nXTran)
                {
                    // Create can return null; such transforms are left out of the chain.
                    XmlTransform XTran = XmlTransform.Create(n, this);
                    if (XTran == null)
                        continue;
                    LXTran.Add(XTran);
                }
            }

            if (uri == null)
            {
                internalType = Type.EXTERNAL_OBJECT;
                detached = true;
            }
            else
            {
                bool comm = true;
                bool externalNode = false;
                // The local id found in the URI is kept in uriOK. The flags returned alongside it
                // decide whether the target is external and what comment handling to request from
                // canonicalization.
                uriOK = XmlUtilities.GetIdFromLocalUri(uri, out comm, out externalNode);
                if (externalNode)
                {
                    internalType = Type.EXTERNAL_OBJECT;
                    detached = true;
                }
                else
                {
                    // An empty id or xpointer(/) selects the whole document.
                    if (uriOK == "xpointer(/)" || uriOK == "")
                    {
                        startPointer = node.OwnerDocument;
                    }
                    else
                    {
                        // The second lookup, with the flag set, runs only when the first finds
                        // nothing. The first match found is used.
                        XmlNodeList nList = node.OwnerDocument.SelectNodes(XmlUtilities.getIdXPath(uriOK, false));
                        if (nList.Count == 0)
                        {
                            nList = node.OwnerDocument.SelectNodes(XmlUtilities.getIdXPath(uriOK, true));
                        }
                        if (nList.Count > 0)
                        {
                            startPointer = nList[0];
                        }
                    }

                    // An unresolved target leaves internalType UNDEFINED and status PENDING.
                    if (startPointer == null)
                        return;

                    // Targets outside the signature element become INTERNAL_OBJECT. Targets inside
                    // it stay SIGN_OBJECT unless getNodeInObject returns a node that checkInSignNS
                    // rejects, in which case they also become INTERNAL_OBJECT.
                    internalType = Type.SIGN_OBJECT;

                    if (XmlUtilities.XMLisAncestor(signatureNode, startPointer))
                    {
                        XmlNode un = XmlUtilities.getNodeInObject(startPointer);
                        if (un != null && !nsUtil.checkInSignNS(un))
                        {
                            internalType = Type.INTERNAL_OBJECT;
                        }
                    }
                    else
                    {
                        internalType = Type.INTERNAL_OBJECT;
                    }

                    XmlOutputTransform XOT = new XmlOutputTransform(startPointer.SelectNodes(XmlUtilities.CompletePath(".")));
                    String lastCanon = null;
                    if (LXTran.Count > 0)
                    {
                        // Transforms run in order. Those with a canonTransform are not applied;
                        // only the last one's algorithm is kept for the final canonicalization.
                        // Each other transform feeds its output to the next, and a base64 step
                        // marks the data as binary.
                        foreach (XmlTransform xt in LXTran)
                        {
                            if (xt.canonTransform == null)
                            {
                                if (xt is XmlBase64Transform)
                                {
                                    isData = true;
                                }
                                XOT = xt.getXmlTransform(XOT);
                                continue;
                            }
                            lastCanon = xt.canonTransform;
                        }
                    }
                    // Three cases: a remembered canonicalization algorithm is applied to the final
                    // node list; otherwise a node list gets inclusive C14N of 2001-03-15; and a
                    // buffer from a base64 step is hashed as raw bytes.
                    if (lastCanon != null)
                    {
                        data = this.getLastCanonicalization(XOT.getNodeList(), comm, lastCanon);
                        Digest cmsDigest = new Digest(digest.digestAlg);
                        cmsDigest.updateBlock(data);
                        digestCMP = cmsDigest;
                    }
                    else
                    {
                        if (!XOT.isBuffer())
                        {
                            data = this.getLastCanonicalization(XOT.getNodeList(), comm);
                            Digest cmsDigest = new Digest(digest.digestAlg);
                            cmsDigest.updateBlock(data);
                            digestCMP = cmsDigest;
                        }
                        else
                        {
                            data = XOT.getBuffer();
                            Digest cmsDigest = new Digest(digest.digestAlg);
                            cmsDigest.updateBlock(data);
                            digestCMP = cmsDigest;
                        }
                    }
                    // MATCH only when the expected and the recomputed digests agree.
                    status = (digest.compare(digestCMP) ? XmlReference.StatusCoincidence.MATCH : XmlReference.StatusCoincidence.FAILURE);
                }
            }

        }
        /// <summary>
        /// Uses inclusive C14N of 2001-03-15.
        /// </summary>
        private byte[] getLastCanonicalization(XmlNodeList xnl, bool discardComments)
        {
            return new Canonicalization(Canonicalization.canonType.XML_C14N_20010315).DoCanonicalization(xnl);
        }
        private byte[] getLastCanonicalization(XmlNodeList xnl, bool discardComments, string lastCanon)
        {
            return new Canonicalization(lastCanon).DoCanonicalization(xnl);
        }
        /// <summary>
        /// Canonicalizes and digests in one step, taking only the algorithm from the passed Digest.
        /// </summary>
        private Digest getLastCanonicalizationDigest(XmlNodeList xnl, bool discardComments, Digest digest)
        {
            return new Canonicalization(Canonicalization.canonType.XML_C14N_20010315).DoCanonicalizationDigest(xnl, digest.digestAlg);
        }
        private Digest getLastCanonicalizationDigest(XmlNodeList xnl, bool discardComments, Digest digest, string lastCanon)
        {
            return new Canonicalization(lastCanon).DoCanonicalizationDigest(xnl, digest.digestAlg);
        }

        public String id;
        public String Prefix;
        public String uri;
        public String uriOK;
        public Digest digest;
        public Digest digestCMP;
        public bool detached;
        public XmlNode startPointer;
        /// <summary>
        /// The exact bytes that were digested for this reference.
        /// </summary>
        public byte[] data;
        public bool isData;
        public StatusCoincidence status;
        public Type internalType;
        public XmlNamespaceManager nsMgr;
        public NameSpacesUtil nsUtil;

        public byte[] getData()
        {
            return data;
        }
        /// <summary>
        /// Always null.
        /// </summary>
        public string getFileName()
        {
            return null;
        }

        /// <summary>
        /// Reports application/octet-stream only when a base64 transform was applied, and null
        /// otherwise.
        /// </summary>
        public string getMimeType()
        {
            return isData ? "application/octet-stream" : null;
        }
        /// <summary>
        /// Returns at once; all processing happens in the constructor.
        /// </summary>
        internal void Process()
        {
            return;
        }
    }
}
