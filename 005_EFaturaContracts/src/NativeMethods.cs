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

        // Off Windows there is no user32 and no remote desktop session: every metric asked here is 0.
        internal static int GetSystemMetrics(int nIndex) =>
            Environment.OSVersion.Platform == PlatformID.Win32NT ? GetSystemMetricsUser32(nIndex) : 0;

        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        private static extern int GetSystemMetricsUser32(int nIndex);

        [DllImport("wtsapi32.dll")]
        internal static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);

        [DllImport("wtsapi32.dll")]
        internal static extern void WTSFreeMemory(IntPtr pMemory);
    }
}
