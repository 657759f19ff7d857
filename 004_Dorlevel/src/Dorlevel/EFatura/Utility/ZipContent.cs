/*
 * Holds one extracted archive entry: its path inside the archive, its bytes and its
 * extension-based type.
 */
using System;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.Utility
{
    [ComVisible(false)]
    public class ZipContent
    {
        public string FileName { get; set; }
        public byte[] ContentBytes { get; set; }
        public ZipContentType Type { get; set; }
    }
}
