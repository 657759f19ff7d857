namespace EFaturaContracts.Result
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum ResultCodes
    {
        Success,
        Error
    }
}
