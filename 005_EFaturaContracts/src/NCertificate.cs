using System;
using System.Security.Cryptography.X509Certificates;

namespace EFaturaContracts
{
    /// <summary>
    /// A signing certificate found on the token. It is serialized as its DER bytes, since Mono
    /// can't serialize an X509Certificate2 itself.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NCertificate : DeviceObject
    {
        private byte[] _rawData;

        [NonSerialized]
        private X509Certificate2 _signerCertificate;

        public X509Certificate2 SignerCertificate
        {
            get { return _signerCertificate ?? (_rawData == null ? null : _signerCertificate = new X509Certificate2(_rawData)); }
            set
            {
                _signerCertificate = value;
                _rawData = value?.RawData;
            }
        }
    }
}
