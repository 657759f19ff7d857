/*
 * Maps XML Signature digest-method URIs to ASN.1 algorithm identifiers and uses them in three
 * ways. An instance holds an expected digest value that it can compare against, or it hashes data
 * through BouncyCastle. The static createDigest builds a Digest object instead. An unknown URI
 * leaves the instance's algorithm and digest null, while createDigest returns null for it.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Org.BouncyCastle;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Oiw;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.X509;

namespace SignatureVerifier
{
    internal class XmlDigest
    {
        public DerObjectIdentifier algorithm;
        byte[] digest;
        /// <summary>
        /// Keys are matched exactly and case-sensitively, so a URI differing only in case is
        /// treated as unsupported.
        /// </summary>
        static Dictionary<string, DerObjectIdentifier> SigAsoc;
        static XmlDigest()
        {
            SigAsoc = new Dictionary<string, DerObjectIdentifier>()
            { 
                {"http://www.w3.org/2000/09/xmldsig#sha1"         ,OiwObjectIdentifiers.IdSha1},
                {"http://www.w3.org/2001/04/xmlenc#sha256"      ,NistObjectIdentifiers.IdSha256},
                {"http://www.w3.org/2001/04/xmlenc#sha512"      ,NistObjectIdentifiers.IdSha512},
                {"http://www.w3.org/2001/04/xmlenc#ripemd160"   ,TeleTrusTObjectIdentifiers.RipeMD160},
                {"http://www.w3.org/2001/04/xmldsig-more#md5"    ,PkcsObjectIdentifiers.MD5},
                {"http://www.w3.org/2001/04/xmldsig-more#sha224"     ,NistObjectIdentifiers.IdSha224},
                {"http://www.w3.org/2001/04/xmldsig-more#sha384"     ,NistObjectIdentifiers.IdSha384}
            };
        }

        /// <summary>
        /// An unsupported URI leaves both fields null, so compare then returns false and doDigest
        /// returns null. Invalid base64 in value throws FormatException.
        /// </summary>
        public XmlDigest(string algMethod, string value)
        {
            if (SigAsoc.ContainsKey(algMethod))
            {
                algorithm = SigAsoc[algMethod];
                digest = Convert.FromBase64String(value);
            }
        }
        /// <summary>
        /// Returns false when either the input or the stored digest is null, and otherwise defers
        /// to the byte comparison.
        /// </summary>
        public bool compare(byte[] data)
        {
            if (data == null)
            {
                return false;
            }
            else
            {
                if (digest == null)
                {
                    return false;
                }
                return XmlUtilities.CompareArray(data, digest);
            }
        }
        /// <summary>
        /// With a null value the returned Digest is empty and ready to be fed data. With a value it
        /// carries the decoded precomputed hash.
        /// </summary>
        public static Digest createDigest(string algMethod, string value)
        {
            if (!SigAsoc.ContainsKey(algMethod))
                return null;
            DerObjectIdentifier alg = SigAsoc[algMethod];
            if (value == null)
                return new Digest(alg);
            return Digest.FromPrecalculatedData(alg, Convert.FromBase64String(value));
        }
        public static Digest createDigest(string algMethod)
        {
            return createDigest(algMethod, null);
        }

        /// <summary>
        /// A null data array throws at data.Length. The output size follows the algorithm, for
        /// example 32 bytes for SHA-256.
        /// </summary>
        public byte[] doDigest(byte[] data)
        {
            if (algorithm == null)
                return null;

            IDigest digestBC = DigestUtilities.GetDigest(algorithm);

            digestBC.BlockUpdate(data, 0, data.Length);
            byte[] hash1 = new byte[digestBC.GetDigestSize()];
            digestBC.DoFinal(hash1, 0);
            return hash1;
        }
    }
}
