using System;

namespace EFaturaContracts.Native
{
    /// <summary>A version: major and minor numbers.</summary>
    public struct CK_VERSION
    {
        public byte Major;
        public byte Minor;
    }

    /// <summary>General information about the library (C_GetInfo).</summary>
    public struct CK_INFO
    {
        public CK_VERSION CryptokiVersion;
        public byte[] ManufacturerId;
        public uint Flags;
        public byte[] LibraryDescription;
        public CK_VERSION LibraryVersion;
    }

    /// <summary>A mechanism type with its parameter block.</summary>
    public struct CK_MECHANISM
    {
        public uint Mechanism;
        public IntPtr Parameter;
        public uint ParameterLen;
    }
}
