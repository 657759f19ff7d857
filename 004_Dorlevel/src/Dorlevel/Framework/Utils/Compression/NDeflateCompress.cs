/*
 * Deflate variant of the compression helper: it only says how to wrap a memory stream in a
 * DeflateStream for the chosen direction.
 */
namespace Dorlevel.Framework.Utils.Compression
{
    using System.IO;
    using System.IO.Compression;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class NDeflateCompress : NCompressBase<NDeflateCompress, DeflateStream>
    {
        protected override DeflateStream CreateCompressionStream(MemoryStream memStream, CompressionMode mode)
        {
            // With leaveOpen false, disposing the DeflateStream also disposes memStream.
            return new DeflateStream(memStream, mode, false);
        }
    }
}
