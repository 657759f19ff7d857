namespace Dorlevel.EFatura.Utility
{
    /// <summary>
    /// Zip arşivindeki dosyanın türü (ZipContent.Type)
    /// </summary>
    public enum ZipContentType
    {
        UnKnown,
        Xml,
        Xslt
    }
}
