/*
 * Gives one static entry point to the compression helpers, returning each algorithm's instance
 * through NSingleton so callers depend only on INCompression.
 */
namespace Dorlevel.Framework.Utils.Compression
{
    using Dorlevel.Framework.Types;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class NCompression
    {
        public static INCompression Deflate
        {
            get
            {
                return NSingleton<NDeflateCompress>.Instance(); 
            }
        }
        public static INCompression GZip
        {
            get
            {
                return NSingleton<NGZipCompress>.Instance();
            }
        }
    }
}
