namespace EFaturaContracts.Enums
{
    /// <summary>
    /// Who carries the documents to the revenue administration: GİB itself or an integrator.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum EFIntegrator
    {
        Gib,
        Logo,
        Cybersoft,
        Veriban,
        Vakifbank,
        Welveto,
        Isis
    }
}
