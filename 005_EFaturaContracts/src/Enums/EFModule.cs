namespace EFaturaContracts.Enums
{
    /// <summary>
    /// E-invoice modules; each value is the module number the facade switches on.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum EFModule
    {
        GibOffline = 85,
        GibOnline = 86,
        Logo = 89,
        Cybersoft = 90,
        Veriban = 91,
        Vakifbank = 93,
        Welveto = 94,
        Isis = 95
    }
}
