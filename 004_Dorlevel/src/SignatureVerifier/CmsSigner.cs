/*
 * Wraps one CMS signer entry together with its verification result (match), the Cms that holds it,
 * and any nested CMS or counter-signer children. The digest getters choose between this signer's
 * own digests in match and the holding Cms's global digests, depending on whether that Cms is a
 * timestamp. SetupChain stores the signer certificate that getSignerSubjectDN later reads from
 * match, gathers candidate chain certificates into extracert, and sets timeOfSign.
 */
using System;
using System.Collections.Generic;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Asn1.Tsp;
using Org.BouncyCastle.Asn1.Esf;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace SignatureVerifier
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CmsSigner
    {
        //the signer info
        public SignerInformation sig;
        //the result of verification
        public SignMatch match = new SignMatch();
        /// <summary>
        /// Holds System.Security copies of the certificates SetupChain gathers; it is cleared and
        /// rebuilt on each call.
        /// </summary>
        public X509Certificate2Collection extracert = new X509Certificate2Collection();
        public List<Cms> cmsChilds = new List<Cms>();
        public List<CmsSigner> sinfoChilds = new List<CmsSigner>();
        //the cms holding this signer as is
        public Cms reference;
        public bool isCounterSigner;
        public bool revocationFromCades = false;
        //the time of sign that SetupChain derives
        public DateTime? timeOfSign;
        /// <summary>
        /// Runs the two-argument constructor first and then sets the flag, so signers built with
        /// the other constructor have isCounterSigner false.
        /// </summary>
        public CmsSigner(SignerInformation si, Cms cms, bool isCounterSigner) : this(si, cms)
        {
            this.isCounterSigner = isCounterSigner;

        }
        public CmsSigner(SignerInformation si, Cms cms)
        {
            sig = si;
            reference = cms;
            match = new SignMatch();
        }
        /// <summary>
        /// When the holding Cms is a timestamp token, the digests come from that Cms rather than
        /// from this signer's match.
        /// </summary>
        bool digestFromGlobal() {
            return reference.isTs;
        }

        public BaseDigest getDataDigest()
        {
            return digestFromGlobal() ? reference.GlobalCmsDigest : match.dataDigest;
        }

        public BaseDigest getExternalDigest()
        {
            return digestFromGlobal() ? reference.GlobalCmsDigestCMP : match.dataDigestCMP;
        }

        public Cms getICms() {
            return reference;
        }

        //getters
        public SignMatch getMatch() { return match; }

        public string getSignerSubjectDN()
        {
            return match.signerCert.SubjectDN.ToString();
        }

        public DateTime? getSigningTime()
        {
            // Returns null when there is no signer info or it has no signed attributes, instead of
            // throwing.
            if (sig==null||sig.SignedAttributes == null) { return null; } else {
            return CryptoUtils.getSigningTime(sig.SignedAttributes); }
        }
        public bool IsAttachedRevocation() { return revocationFromCades; }
        public void SetupChain(X509Certificate signerCert, List<X509Certificate> certs)
        {
            match.signerCert = signerCert;
            //figuring out the chain which signed the doc
            List<X509Certificate> tmpcertstore = CryptoUtils.getAllInternalX509(reference.originalCMS, sig);
            if (certs!=null&&certs.Count>0) {
                tmpcertstore.AddRange(certs);
            }
            if (reference.backreference != null)
            {
                tmpcertstore.AddRange(reference.backreference.Certificates);
            }
            extracert.Clear();
            foreach (X509Certificate item in tmpcertstore)
            {
                extracert.Add(CryptoUtils.X509_BC2MS(item));
            }

            //Setting up the time of sign
            DateTime? maxcertexp = null;
            // Sign time takes the first available of three values: the genTime of the first
            // timestamp token in the unsigned attributes, then the holding timestamp's genTime,
            // then the signingTime signed attribute. It may stay null.
            List<CmsSignedData> timeStampTokenDoc = CryptoUtils.getSignedData(sig.UnsignedAttributes, "timeStampToken");
            if (timeStampTokenDoc != null && timeStampTokenDoc.Count > 0)
            {
                try
                {
                    byte[] bytes = (byte[])timeStampTokenDoc[0].SignedContent.GetContent();
                    TstInfo tmpTSP = TstInfo.GetInstance(Asn1Object.FromByteArray(bytes));
                    // Converted to local time; the signingTime fallback below is not converted
                    // here.
                    maxcertexp = tmpTSP.GenTime.ToDateTime().ToLocalTime();
                }
                catch (Exception)
                {
                    maxcertexp = null;
                }
            }

            if ((maxcertexp == null) && reference.isTs)
            {
                maxcertexp = reference.tinfo.GenTime.ToDateTime().ToLocalTime();
            }

            //could be a document signed but not yet timestamped
            if (maxcertexp == null)
            {
                maxcertexp = CryptoUtils.getSigningTime(sig.SignedAttributes);
            }
            timeOfSign = maxcertexp;
        }
    }
}
