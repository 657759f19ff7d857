namespace Dorlevel.EFatura.DataObjects.Repository
{
    /// <summary>
    /// GetEFaturaInckeyNo's answer: the invoice's INCKEYNO, -1 when none was found or on error.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetEFaturaInckeyNoDbResult : DbResult
    {
        public int InckeyNo { get; set; }
    }
}
