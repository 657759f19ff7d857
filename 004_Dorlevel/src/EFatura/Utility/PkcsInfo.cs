/*
 * Bundles a PKCS#11 API object, slot, session, certificate, RSA public parameters and a logged-in
 * flag as plain settable properties with no behaviour.
 */
#region

using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using EFaturaContracts.Pkcs;

#endregion

namespace EFatura.Utility
{
    [ComVisible(false)]
    public class PkcsInfo
    {
        public NPkcs11 Pkcs11Api { get; set; }
        public Slot PkcsSlot { get; set; }
        public Session PkcsSession { get; set; }
        public X509Certificate2 Certificate2 { get; set; }
        public RSAParameters RSAParams { get; set; }
        public bool LoggedIn { get; set; }
    }
}
