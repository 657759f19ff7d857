namespace Dorlevel.Framework.Utils.Compression
{
    /// <summary>
    /// A compression format that <see cref="NCompression"/> hands out.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface INCompression
    {
    }
}
