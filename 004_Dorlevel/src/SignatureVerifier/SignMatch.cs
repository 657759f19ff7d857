/*
 * Holds the outcome of matching one signature: an error code, flags for whether the signed
 * attributes, the data and the countersignature matched, the signer's certificate and two digests.
 * It has no logic of its own; callers set its fields and properties and read them back.
 */
using Org.BouncyCastle.X509;
using System.Runtime.InteropServices;

namespace SignatureVerifier
{
    [ComVisible(false)]
    public class SignMatch
    {
        public enum Error
        {
            NONE,
            CERTIFICATE_NOT_FOUND,
            ERROR_DECRYPTING,
            NO_MESSAGEDIGEST,
            CORRUPT_MESSAGEDIGEST
        }

        /// <summary>
        /// Starts as NONE, so a result that no caller marks as failed reads as error-free.
        /// </summary>
        public Error error = Error.NONE;

        private bool _matchAttributes;
        private bool _matchData;
        private bool _matchCounterSign;

        public virtual bool matchAttributes
        {
            get
            {
                return _matchAttributes;
            }
            set
            {
                _matchAttributes = value;
            }
        }
        public virtual bool matchCounterSign
        {
            get
            {
                return _matchCounterSign;
            }
            set
            {
                _matchCounterSign = value;
            }
        }
        public virtual bool matchData
        {
            get
            {
                return _matchData;
            }
            set
            {
                _matchData = value;
            }
        }

        public X509Certificate signerCert;
        public BaseDigest dataDigest; // data digest

        /// <summary>
        /// A second digest kept beside dataDigest; nothing in this class compares the two.
        /// </summary>
        public BaseDigest dataDigestCMP;
    }
}
