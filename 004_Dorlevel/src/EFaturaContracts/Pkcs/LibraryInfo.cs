/*
 * Holds a read-only snapshot of the PKCS#11 library information from a native CK_INFO structure.
 * The internal constructor converts every field once. Version structs become strings through
 * ConvertUtils.CkVersionToString, and the fixed byte arrays become UTF-8 strings through
 * BytesToUtf8String with its second argument true. Flags are copied unchanged. Only code in this
 * assembly can create instances.
 */
using System;
using System.Runtime.InteropServices;

namespace EFaturaContracts.Pkcs
{
    [ComVisible(false)]
    public class LibraryInfo
    {
        private string _cryptokiVersion;
        private string _manufacturerId;
        private uint _flags;
        private string _libraryDescription;
        private string _libraryVersion;

        public string CryptokiVersion { get { return _cryptokiVersion; } }
        public string ManufacturerId { get { return _manufacturerId; } }
        public uint Flags { get { return _flags; } }
        public string LibraryDescription { get { return _libraryDescription; } }
        public string LibraryVersion { get { return _libraryVersion; } }

        internal LibraryInfo(Native.CK_INFO ck_info)
        {
            _cryptokiVersion = ConvertUtils.CkVersionToString(ck_info.CryptokiVersion);
            _manufacturerId = ConvertUtils.BytesToUtf8String(ck_info.ManufacturerId, true);
            _flags = ck_info.Flags;
            _libraryDescription = ConvertUtils.BytesToUtf8String(ck_info.LibraryDescription, true);
            _libraryVersion = ConvertUtils.CkVersionToString(ck_info.LibraryVersion);
        }
    }
}
