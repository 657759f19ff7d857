namespace Dorlevel.EFatura
{
    /// <summary>
    /// TBLEIRSMAS.PROFILEID değerleri
    /// </summary>
    public enum EirsaliyeProfilId : byte
    {
        TicariIrsaliye = 0,
        HKSIrsaliye = 1
    }

    /// <summary>
    /// TBLEIRSMAS.DURUM değerleri
    /// </summary>
    public enum EirsaliyeDurumu : byte
    {
        Yeni = 0,
        IrsaliyeEntegrasyonTablosunaGonderildi = 1
    }
}
