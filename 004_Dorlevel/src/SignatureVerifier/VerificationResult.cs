/*
 * Holds one verification's status, message and label for callers to set and read.
 */
using System.Runtime.InteropServices;

namespace SignatureVerifier
{
    [ComVisible(false)]
    public class VerificationResult
    {
        public VerificationStatus Status { get; set; }
        public string Message { get; set; }
        public string Label { get; set; }
    }
}
