namespace Dorlevel.EFatura.Enums
{
    /// <summary>
    /// Belgedeki imzanın biçimi
    /// </summary>
    public enum SignatureType
    {
        XadEs,
        Oasis
    }
}
