using System.Runtime.InteropServices;
using System.Text;
using EFaturaContracts.Native;

namespace EFaturaContracts.Pkcs
{
    [ComVisible(false)]
    public static class ConvertUtils
    {
        public static string CkVersionToString(CK_VERSION version)
        {
            return string.Format("{0}.{1}", version.Major, version.Minor);
        }

        /// <summary>
        /// Reads "major.minor" as Pkcs11Interop writes it.
        /// </summary>
        public static CK_VERSION StringToCkVersion(string version)
        {
            var parts = version.Split('.');
            return new CK_VERSION { Major = byte.Parse(parts[0]), Minor = byte.Parse(parts[1]) };
        }

        /// <summary>
        /// PKCS#11 pads its text fields with blanks; trim drops them.
        /// </summary>
        public static string BytesToUtf8String(byte[] value, bool trim)
        {
            var text = Encoding.UTF8.GetString(value);
            return trim ? text.Trim() : text;
        }
    }
}
