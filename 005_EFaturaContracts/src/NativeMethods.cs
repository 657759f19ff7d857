using System;
using System.Runtime.InteropServices;

namespace EFaturaContracts
{
    /// <summary>
    /// Machine field of a PE header.
    /// </summary>
    [ComVisible(false)]
    public enum MachineType : ushort
    {
        IMAGE_FILE_MACHINE_I386 = 0x14c,
        IMAGE_FILE_MACHINE_IA64 = 0x200,
        IMAGE_FILE_MACHINE_AMD64 = 0x8664
    }

    /// <summary>
    /// Windows calls that tell a remote desktop session and its client's name.
    /// </summary>
    [ComVisible(false)]
    internal static class NativeMethods
    {
        internal const int SM_REMOTESESSION = 0x1000;

        internal enum WTS_INFO_CLASS
        {
            WTSClientName = 10
        }

        [DllImport("user32.dll")]
        internal static extern int GetSystemMetrics(int nIndex);

        [DllImport("wtsapi32.dll")]
        internal static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);

        [DllImport("wtsapi32.dll")]
        internal static extern void WTSFreeMemory(IntPtr pMemory);
    }
}
