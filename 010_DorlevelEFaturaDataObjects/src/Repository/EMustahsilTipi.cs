namespace Dorlevel.EFatura.DataObjects.Repository
{
    /// <summary>
    /// TBLEMUSTAHSIL.TIP: a sale, or its return.
    /// </summary>
    public enum EMustahsilTipi : byte
    {
        Satis = 1,
        Iade = 2
    }
}
