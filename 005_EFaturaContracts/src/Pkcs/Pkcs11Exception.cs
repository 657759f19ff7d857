using System;
using System.Runtime.InteropServices;
using EFaturaContracts.Native;

namespace EFaturaContracts.Pkcs
{
    /// <summary>
    /// A PKCS#11 function returned an error: its name and return value.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class Pkcs11Exception : Exception
    {
        public string Method { get; }

        public CKR RV { get; }

        public Pkcs11Exception(string method, CKR rv, string message) : base(message)
        {
            Method = method;
            RV = rv;
        }

        /// <summary>
        /// Runs a call into Pkcs11Interop and rethrows its PKCS#11 errors as this exception.
        /// </summary>
        internal static T Call<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (Net.Pkcs11Interop.Common.Pkcs11Exception ex)
            {
                throw new Pkcs11Exception(ex.Method, (CKR)(uint)ex.RV, ex.Message);
            }
        }

        internal static void Call(Action call)
        {
            Call<object>(() => { call(); return null; });
        }
    }
}
