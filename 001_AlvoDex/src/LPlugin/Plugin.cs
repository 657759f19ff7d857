/*
 * Declares the COM contracts between a host and a plugin: ILogoPlugin is what the plugin exposes
 * and ILogoPluginHost is what the host exposes back. ComImport with TypeIdentifier makes these
 * local interfaces type-equivalent to the COM types that carry the same GUIDs. Every string
 * crosses the boundary as a BSTR. The host object is passed in through SetHost, and most plugin
 * methods take and return a single string.
 */
using System;
using System.Runtime.InteropServices;

namespace LPlugin
{
    [ComImport, Guid("658F501B-157F-4A24-B73F-1852393917C5"), TypeIdentifier]
    public interface ILogoPlugin
    {
        [DispId(201)]
        void SetHost([In, MarshalAs(UnmanagedType.Interface)] LogoPluginHost host);

        [DispId(202)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ExecuteAction([In, MarshalAs(UnmanagedType.BStr)] string request);

        [DispId(203)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetConfig([In, MarshalAs(UnmanagedType.BStr)] string request);

        [DispId(204)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDescription();

        [DispId(205)]
        int GetVersion();

        [DispId(206)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetExtension([In, MarshalAs(UnmanagedType.BStr)] string request);

        [DispId(207)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetApiKey([In, MarshalAs(UnmanagedType.BStr)] string request);

        [DispId(208)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string OnEvent([In, MarshalAs(UnmanagedType.BStr)] string request);

        [DispId(209)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetWidgets();

        [DispId(210)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ShowWidget([In, MarshalAs(UnmanagedType.BStr)] string request);
    }

    [ComImport, Guid("573006E4-A4C6-4F24-B0D4-481F2FDF1D48"), TypeIdentifier]
    public interface ILogoPluginHost
    {
        /// <summary>
        /// These dispatch ids must match the COM side; here GetConfig is 204, while the plugin's
        /// own GetConfig is 203.
        /// </summary>
        [DispId(201)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ExecuteAction([In, MarshalAs(UnmanagedType.BStr)] string request);

        [DispId(204)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetConfig([In, MarshalAs(UnmanagedType.BStr)] string request);
    }

    /// <summary>
    /// An empty interface used as the parameter type of SetHost; it adds nothing to
    /// ILogoPluginHost.
    /// </summary>
    public interface LogoPluginHost : ILogoPluginHost { }
}
