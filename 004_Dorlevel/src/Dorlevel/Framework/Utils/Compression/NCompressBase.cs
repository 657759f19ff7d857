/*
 * Shared base for compression helpers: each concrete class is a singleton of its own type T and
 * names the stream type S it wraps. A subclass supplies only CreateCompressionStream, which builds
 * the stream over a memory buffer in the requested direction.
 */
namespace Dorlevel.Framework.Utils.Compression
{
    using Dorlevel.Framework.Types;
    using System.IO;
    using System.IO.Compression;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public abstract class NCompressBase<T, S> : NSingleton<T>, INCompression
        where T : INCompression, new()
        where S : Stream
    {
        protected NCompressBase()
        {
        }

        protected abstract S CreateCompressionStream(MemoryStream memStream, CompressionMode mode);
    }
}
