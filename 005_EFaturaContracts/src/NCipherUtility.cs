using System.Security.Cryptography;
using Dorlevel.Framework.SsoService.SsoContracts.Security;

namespace EFaturaContracts
{
    /// <summary>
    /// Encrypts the passwords the e-invoice settings store (token PIN, integrator and mail
    /// passwords) with the suite's <see cref="CipherUtility"/>.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class NCipherUtility
    {
        public static string Encrypt<T>(string value) where T : SymmetricAlgorithm, new()
        {
            return CipherUtility.Encrypt<T>(value);
        }

        public static string Decrypt<T>(string value) where T : SymmetricAlgorithm, new()
        {
            return CipherUtility.Decrypt<T>(value);
        }
    }
}
