/*
 * Serializable holder for the PKCS#11 module details that GetLibraryInfo reads and trims, plus its
 * path.
 */
using System;
namespace EFaturaContracts
{
    [Serializable]
    public class NLibrary
    {
        public string Pkcs11Version { get; set; }
        public string Manufacturer { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }
    }
}
