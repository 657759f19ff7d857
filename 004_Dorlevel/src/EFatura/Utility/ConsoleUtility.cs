using System.Runtime.InteropServices;

namespace EFatura.Utility
{
    [ComVisible(false)]
    public static class ConsoleUtility
    {
        /// <summary>
        /// A path on a mapped network drive (X:\...) as its network path (\\server\share\...), from the
        /// user's Network registry key; other paths unchanged
        /// </summary>
        public static string GetNetworkLocation(string rootFolder)
        {
            return SchematronValidator.GetNetworkLocation(rootFolder);
        }
    }
}
