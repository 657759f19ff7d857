/*
 * Parses a CMS SignedData structure and records, for each signer, whether the signature over the
 * signed attributes and the digest of the content match. The constructor runs every check at once.
 * It first tries to read the encapsulated content as a timestamp TstInfo, then builds a CmsSigner
 * for every SignerInfo and hashes the content against each signer's expected digest. Next it
 * builds child Cms objects for timestamp tokens found in the signers' unsigned attributes, and for
 * timestamps it compares the imprint with the timestamped data. Results stay in the public fields
 * and getters, and any exception from these steps leaves the constructor.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Collections.Generic;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Asn1.Tsp;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Asn = Org.BouncyCastle.Asn1;
using System.Runtime.InteropServices;

namespace SignatureVerifier
{
    [ComVisible(false)]
    public class Cms
    {  
        /// <summary>
        /// Passed on unchanged to every child Cms built from timestamp tokens; it also supplies
        /// extra certificates to getAllInternalX509Recursive.
        /// </summary>
        public SignatureVerifier backreference;
        public CmsSignedData originalCMS;
        public TimeStampedDataReference signerReference;
        /// <summary>
        /// isTs is set only when the signed content parses as a TstInfo, and tinfo then holds that
        /// parsed value.
        /// </summary>
        public bool isPDF = false, isTs;
        public TstInfo tinfo = null;
        public bool globalMatch;

        public BaseDigest GlobalCmsDigest;
        public BaseDigest GlobalCmsDigestCMP;

        public List<CmsSigner> signers = new List<CmsSigner>();
        public List<FileDigestReference> externalFileReferences = new List<FileDigestReference>();

        public Cms(CmsSignedData cms,  SignatureVerifier backreference, TimeStampedDataReference signerReference)
        {
            this.backreference = backreference;
            this.signerReference = signerReference;
            originalCMS = cms;

            // All checks run during construction, so if any step fails, no instance is returned.
            tryProcess();
        }

        private void CheckCounterSignatures()
        {
        }
        private void CheckExternalMatch()
        {
            // One DigestsGroup holds a digest per signer, keyed by the signer and using the
            // algorithm of its expected data digest, so the content is hashed in a single pass for
            // all of them.
            DigestsGroup<CmsSigner> dg = new DigestsGroup<CmsSigner>();
            
            foreach (CmsSigner s in signers)
            {
                dg.addDigest(s, s.match.dataDigest.digestAlg);
            }

            // A detached signature with no encapsulated content raises an exception here rather
            // than reporting a mismatch.
            if (originalCMS.SignedContent == null)
                throw new Exception("SignedContent bulunamadi?");
            dg.updateBlock((byte[])originalCMS.SignedContent.GetContent());


            tryMatches(dg);
        }
        private void CheckExtraMatches()
        {
            globalMatch = false;
            // Only timestamps are handled here. For any other structure this throws, and because
            // tryProcess calls this method, the exception leaves the constructor.
            if (!isTs)
            {
                throw new Exception("No CounterSignature");
            }
            else
            {
                MessageImprint imprint = tinfo.MessageImprint;

                IDigest d = DigestUtilities.GetDigest(imprint.HashAlgorithm.ObjectID);

                // If the hashed message's length differs from the declared algorithm's digest
                // size, no comparison is made and globalMatch stays false.
                if (imprint.GetHashedMessage().Length != d.GetDigestSize())
                {
                }
                else
                {
                    Digest dataDigest = new Digest(imprint.HashAlgorithm.ObjectID);
                    // The timestamped data is hashed with the imprint's algorithm and compared
                    // with the imprint value carried in the token.
                    dataDigest.updateBlock(signerReference.getData());
                    Digest oc = Digest.FromPrecalculatedData(imprint.HashAlgorithm.ObjectID, imprint.GetHashedMessage());
                    globalMatch = oc.compare(dataDigest);   
                }

            }
        }
        private void CheckInternalMatch()
        {
            CheckInternalMatch(originalCMS.GetSignerInfos());
        }
        private void CheckInternalMatch(SignerInformationStore sis)
        {
            // Every SignerInformation yields exactly one CmsSigner in signers, whether or not an
            // error was recorded. Only signers that pass every step get a certificate chain
            // through SetupChain.
            foreach (SignerInformation si in sis.GetSigners())
            {
                CmsSigner signer = new CmsSigner(si, this);                
                SignMatch signerMatch = signer.match;

                X509Certificate cert = FindX509(si);
                if (cert != null)
                {
                    EncryptedDigest encDigest;                    
                    try
                    {
                        // Decrypting the signature value with the found certificate's public key
                        // recovers the digest the signer signed; any failure here marks
                        // ERROR_DECRYPTING.
                        encDigest = EncryptedDigest.CreateFromEncrypted(si.DigestAlgorithmID.ObjectID, cert.GetPublicKey(), si.GetSignature());
                    }
                    catch
                    {
                        signerMatch.error = SignMatch.Error.ERROR_DECRYPTING;      
                        signers.Add(signer); 
                        continue;
                    }

		            // matching attributes
                    if (si.SignedAttributes == null)
                    {
                        // Without signed attributes the signature covers the content directly, so
                        // the decrypted digest is the expected data digest and the attribute check
                        // counts as passed.
                        signerMatch.dataDigest = encDigest;
                        signerMatch.matchAttributes = true;
                    }
                    else
                    {
                        // With signed attributes the signature covers their encoding instead.
                        // Hashing that encoding with the same algorithm and comparing the result
                        // with the decrypted digest gives matchAttributes.
                        Digest calcDigest = new Digest(encDigest.digestAlg);
                        // updates...
                        calcDigest.updateBlock(si.GetEncodedSignedAttributes());

                        signerMatch.matchAttributes = encDigest.compare(calcDigest);

		                // matching data                 
                        byte[] x = null;
                        BaseDigest dataDigest = null;

                        try
                        {
                            // In this case the messageDigest attribute supplies the expected
                            // content digest. A missing attribute sets NO_MESSAGEDIGEST, and a
                            // parse failure sets CORRUPT_MESSAGEDIGEST.
                            x = CryptoUtils.getMessageDigest(si.SignedAttributes);
                            if (x != null) 
                                dataDigest = Digest.FromPrecalculatedData(si.DigestAlgorithmID.ObjectID, x);
                            else
                            {
                                signerMatch.error = SignMatch.Error.NO_MESSAGEDIGEST; 
                                signers.Add(signer); 
                                continue; 
                            }
                        }
                        catch
                        {
                            signerMatch.error = SignMatch.Error.CORRUPT_MESSAGEDIGEST;                            
                            signers.Add(signer);
                            continue;
                        }
                        signerMatch.dataDigest = dataDigest;
                    }
                    signer.SetupChain(cert, null);
                }
                else
                {
                    // The signer is still added, so callers can see the error.
                    signerMatch.error = SignMatch.Error.CERTIFICATE_NOT_FOUND;
                }
                signers.Add(signer);
            }
        }
        private void CheckRecursiveObjects()
        {
            foreach (CmsSigner signer in signers)
            {
                // buscando sellos de tiempo
                List<CmsSignedData> ll = CryptoUtils.getSignedData(signer.sig.UnsignedAttributes, "timeStampToken");
                List<CmsSignedData> lf = new List<CmsSignedData>();
                if (ll != null)
                    lf.AddRange(ll);
                foreach (CmsSignedData cs in lf)
                {
                    // Each timestamp token in a signer's unsigned attributes becomes a child Cms,
                    // built with the same backreference and a reference to that signer. Its
                    // constructor runs all the checks again, so nested tokens are processed
                    // recursively before this loop continues.
                    Cms newCms = new Cms(cs, backreference, new TimeStampedDataReference(signer.sig));
                    signer.cmsChilds.Add(newCms);
                }
            }
        }
        private DigestInfo descifra(byte[] sigvalue, AsymmetricKeyParameter pk)
        {
            DigestInfo drep;
            try
            {
                // RSA decryption with PKCS#1 padding, using the public key, recovers the encoded
                // DigestInfo from the signature value.
                IBufferedCipher cipher = CipherUtilities.GetCipher("RSA//PKCS1Padding");
                cipher.Init(false, pk);
                drep = DigestDecode(cipher.DoFinal(sigvalue));
            }
            catch (Exception e)
            {
                // Failures are written to the console and turned into null, which FindX509 treats
                // as a key that doesn't fit.
                Console.Write(e.Message);
                drep = null;
            }
            return drep;
        }
        private DigestInfo DigestDecode(byte[] encoding)
        {
            // The first byte must be the tag of a constructed SEQUENCE.
            if (encoding[0] != (Asn1Tags.Constructed | Asn1Tags.Sequence))
                throw new IOException("not a digest info object");
            
            DigestInfo res = DigestInfo.GetInstance(Asn1Object.FromByteArray(encoding));
               
            // Re-encoding the parsed DigestInfo must give the same length as the input, which
            // rejects any extra bytes after the structure.
            if (res.GetEncoded().Length != encoding.Length)
                throw new Exception("malformed RSA signature");

            return res;
        }
        /// <summary>
        /// Looks for the signer's certificate among the candidates CryptoUtils collects for it.
        /// Three ways are tried in turn, and the first hit is returned, or null if none succeeds.
        /// </summary>
        private X509Certificate FindX509(SignerInformation si)
        {
            List<X509Certificate> lc = CryptoUtils.getAllInternalX509(originalCMS, si);

            // PARSING MATCHES
            if (si.SignerID != null)
            {
                // First way: the SignerID is matched against an in-memory store of the candidates,
                // and the result is accepted only when exactly one certificate matches.
                IX509Store st_internal = X509StoreFactory.Create(
                        "Certificate/Collection",
                        new X509CollectionStoreParameters(lc));
                ICollection cert_col = st_internal.GetMatches(si.SignerID);
            
                if (cert_col.Count == 1)
                {
                    foreach (X509Certificate cert in cert_col)
                    {
                        return cert;
                    }
                }
            }
            Digest digest = null;
            try
            {
                // Second way: the ESS signing-certificate attribute. Version 1 carries a SHA-1
                // hash; version 2 is tried only when version 1 yields nothing, and it names its
                // own hash algorithm. Either is used only when it lists exactly one certificate,
                // and errors while reading it are ignored.
                SigningCertificate sc = CryptoUtils.getSigningCertificate(si.SignedAttributes);
                if (sc != null && sc.GetCerts() != null && sc.GetCerts().Length == 1)
                    digest = Digest.FromPrecalculatedData(DigestAlgorithm.FromName("SHA1"), sc.GetCerts()[0].GetCertHash());
            }
            catch
            {

            }
            try
            {
                if (digest == null)
                {
                    SigningCertificateV2 sc = CryptoUtils.getSigningCertificateV2(si.SignedAttributes);
                    if (sc != null && sc.GetCerts() != null && sc.GetCerts().Length == 1)
                    {
                        EssCertIDv2 c2 = sc.GetCerts()[0];
                        digest = Digest.FromPrecalculatedData(new DigestAlgorithm(c2.HashAlgorithm.ObjectID, c2.HashAlgorithm.Parameters), c2.GetCertHash());
                    }
                }
            }
            catch
            {

            }
            // caso de thumbprints
            if (digest != null)
            {
                // Each candidate's DER encoding is hashed with the attribute's algorithm and
                // compared with the listed hash.
                foreach (X509Certificate cert in lc)
                {
                    try
                    {
                        if (Digest.FromData(digest.digestAlg, cert.GetEncoded()).compare(digest))
                        {
                            return cert;
                        }
                    }
                    catch (Exception)
                    { }
                }
            }
            // PARSING MATCHES

            // SI NO... TODOS AQUELLOS QUE DESENCRIPTEN BIEN!
            foreach (X509Certificate cert in lc)
            {
                try
                {
                    // Last way: the first candidate whose public key decrypts the signature into a
                    // well-formed DigestInfo is taken.
                    if (descifra(si.GetSignature(), cert.GetPublicKey()) != null)
                    {
                        return cert;
                    }
                }
                catch (Exception)
                {

                }
            }
            return null;
        }

        public List<X509Certificate> getAllInternalX509Recursive()
        {
            // Collects the certificates of every signer of this structure, plus those of the
            // backreference; duplicates are not removed.
            List<X509Certificate> l = new List<X509Certificate>();
            foreach (SignerInformation si in originalCMS.GetSignerInfos().GetSigners())
            {
                List<X509Certificate> lx = CryptoUtils.getAllInternalX509(originalCMS, si);
                if (lx != null && lx.Count > 0)
                {
                    l.AddRange(lx);
                }
            }
            if (backreference != null)
            {
                l.AddRange(backreference.Certificates);
            }
            return l;
        }
        public List<FileDigestReference> getExternalFileReferences()
        {
            return externalFileReferences;
        }
        public string getFileReference()
        {

            // A path is returned only when there is exactly one reference; none or several give
            // null.
            if (externalFileReferences != null && externalFileReferences.Count == 1)
            {
                return externalFileReferences[0].filePath;
            }
            return null;
        }
        public string getFormat()
        {
            return null;
        }
        public BaseDigest getGlobalCmsDigest()
        {
            return GlobalCmsDigest;
        }
        public BaseDigest getGlobalCmsDigestCMP()
        {
            return GlobalCmsDigestCMP;
        }
        public bool getGlobalMatch()
        {
            return globalMatch;
        }
        private int getSignedDataSize(SignerInformation si)
        {
            int size;
            try
            {
                // Reads the first value of a signed attribute whose identifier comes from
                // CryptoUtils.OID. A missing attribute, or a value that isn't a DerInteger, gives
                // -1.
                Asn.Cms.Attribute attr = si.SignedAttributes[CryptoUtils.OID.getDOI("xolidoSignedDataSize")];
                size = ((DerInteger)attr.AttrValues[0]).Value.IntValue;
            }
            catch (Exception)
            {
                size = -1;
            }
            return size;
        }

        public List<CmsSigner> getSigners()
        {
            // Returns a new list, so adding or removing entries in it does not change signers.
            List<CmsSigner> l = new List<CmsSigner>();
            foreach (CmsSigner s in signers)
            {
                l.Add(s);
            }
            return l;
        }
        public TstInfo getTinfo()
        {
            return tinfo;
        }
        public DateTime getTinfoTime()
        {
            // Valid only for timestamps; for other structures tinfo is null.
            return tinfo.GenTime.ToDateTime();
        }
        public bool hasFileReference()
        {
            // Returns true as soon as one reference has its found flag set.
            if (externalFileReferences != null && externalFileReferences.Count > 0)
            {
                foreach (FileDigestReference fi in externalFileReferences)
                {
                    if (fi.found)
                    {
                        return true;
                    }                    
                }
            }
            return false;
        }
        public bool hasFileReference(string s)
        {
            if (externalFileReferences != null)
            {
                foreach (FileDigestReference fi in externalFileReferences)
                {
                    // Paths are compared with string.Equals, so the match is exact and
                    // case-sensitive.
                    if (fi.filePath != null && fi.filePath.Equals(s))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public bool hasPossibleFileReference()
        {
            // isDirectTS can only be true when backreference is null, which isNormalSignDetach
            // already covers, so this reduces to: not a PDF and no backreference.
            if (isPDF)
                return false;
            if (isNormalSignDetach())
                return true;
            if (isDirectTS())
                return true;
            return false;
        }
        public bool isCmsChild()
        {
            // Children built from timestamp tokens receive the parent's backreference, so they
            // give the same answer as their parent.
            if (backreference != null)
                return true;
            return false;
        }
        public bool isDirectTS()
        {
            if (backreference != null)
                return false;
            if (isPDF)
                return false;
            if (isTs)
                return true;
            return false;
        }
        public bool isNormalSignDetach()
        {
            // True whenever no backreference was given, which also makes isSignDetach reduce to
            // this same test.
            if (backreference == null)
                return true;
            return false;
        }
        public bool isSignDetach()
        {
            if (isDirectTS())
                return true;
            if (isNormalSignDetach())
                return true;
            return false;
        }
        public bool isTimeStamp()
        {
            return isTs;
        }
        private bool tryMatches(DigestsGroup<CmsSigner> dg)
        {
            bool b = false;
            foreach (CmsSigner s in signers)
            {
                // Compares each signer's expected data digest with the digest calculated from the
                // content and stores the result in matchData. On a match, the calculated digest is
                // also kept in dataDigestCMP. The method returns true if any signer matched.
                bool match = s.match.dataDigest.compare(dg[s]);
                s.match.matchData = match;
                if (match)
                {
                    s.match.dataDigestCMP = dg[s];
                }
                b |= match;
            }

            return b;
        }
        private void tryProcess()
        {
            try
            {
                if (originalCMS.SignedContent != null)
                {
                    try
                    {
                        byte[] buffer = (byte[])originalCMS.SignedContent.GetContent();
                        // Content that doesn't parse as a TstInfo is treated as ordinary signed
                        // data, and isTs stays false.
                        TstInfo i = TstInfo.GetInstance(Asn1Object.FromByteArray(buffer));
                        isTs = true;
                        tinfo = i;
                    }
                    catch (Exception)
                    {
                        
                    }
                }
                // The order matters: signers must exist before the content is matched against
                // them, and the child timestamps are built from those same signers.
                CheckInternalMatch();
                CheckExternalMatch();
                CheckRecursiveObjects();
                CheckExtraMatches();
                CheckCounterSignatures();
            }
            catch (Exception T)
            {
                throw T;
            }

        }
        private delegate void checkFile(FileInfo fi, bool tryHard);
    }
}
