/*
 * GZip variant of the compression helper: it only says how to wrap a memory stream in a GZipStream
 * for the chosen direction.
 */
namespace Dorlevel.Framework.Utils.Compression
{
    using System.IO;
    using System.IO.Compression;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class NGZipCompress : NCompressBase<NGZipCompress, GZipStream>
    {
        protected override GZipStream CreateCompressionStream(MemoryStream memStream, CompressionMode mode)
        {
            // With leaveOpen false, disposing the GZipStream also disposes memStream.
            return new GZipStream(memStream, mode, false);
        }
    }
}
