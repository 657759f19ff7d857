/*
 * Wraps either a CMS signer's information or a raw byte array, and getData returns the signer's
 * signature bytes in the first case and the stored array in the second.
 */
using System.Runtime.InteropServices;
using Org.BouncyCastle.Cms;

namespace SignatureVerifier
{
    [ComVisible(false)]
    public class TimeStampedDataReference
    {
        private SignerInformation info;

        private byte[] data;
        public TimeStampedDataReference(SignerInformation info)
        {
            this.info = info;
        }
        public TimeStampedDataReference(byte[] data)
        {
            this.data = data;
        }
        public byte[] getData()
        {
            // The signer info is checked first; an object built from a null array returns null.
            return (info != null) ? info.GetSignature() : (data != null) ? data : null;
        }
    }
}
