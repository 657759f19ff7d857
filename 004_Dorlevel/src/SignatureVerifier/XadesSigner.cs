/*
 * Keeps one signer's certificate and a match record that is created on the first SetMatch call and
 * reused after that. SetMatch copies the certificate and both digests into the match. The booleans
 * passed in go to XadesMatch setters that store nothing. The getters read from the match, so
 * calling them before SetMatch dereferences a null match.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.X509;
namespace SignatureVerifier
{
    /// <summary>
    /// Clase para guardar la información de los firmantes del documento Xades
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class XadesSigner
    {
        public Cms ts = null;
        private XadesMatch match;
        public XadesSigner()
        {
        }

        public X509Certificate Cert { get; set; }
        public BaseDigest getDataDigest()
        {
            return match.dataDigest;
        }
        public BaseDigest getExternalDigest()
        {
            return match.dataDigestCMP;
        }
        public SignMatch getMatch() {
            return match;
        }
        public string getSignerSubjectDN() {
            // Needs Cert to be set, or a NullReferenceException is thrown.
            return this.Cert.SubjectDN.ToString();
        }
        public XadesMatch getXmlMatch()
        {
            return match;
        }
        public bool IsAttachedRevocation() {
            return false;
        }

        /// <summary>
        /// Same as the four-argument overload, with true passed for the attribute result.
        /// </summary>
        internal void SetMatch(bool signatureOK, Digest digestData, Digest cmsDigest)
        {
            if (match == null) match = new XadesMatch();
            match.signerCert = Cert;
            match.matchAttributes = true;
            match.matchData = signatureOK;
            match.dataDigest = digestData;
            match.dataDigestCMP = cmsDigest;
        }

        internal void SetMatch(bool integrityOK, bool signatureOK, Digest digestData, Digest cmsDigest)
        {
            if (match == null) match = new XadesMatch();
            match.signerCert = Cert;
            match.matchAttributes = integrityOK;
            match.matchData = signatureOK;
            match.dataDigest = digestData;
            match.dataDigestCMP = cmsDigest;
        }
    }
}
