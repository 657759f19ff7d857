namespace Dorlevel.EFatura.Enums
{
    /// <summary>
    /// EFaturaFacade.ModuleId ile seçilen modül numaraları (entegratör modülleri EFaturaContracts.Enums.EFModule'dedir)
    /// </summary>
    public enum ModulNo
    {
        /// <summary>
        /// e-Kontrol: e-Arşiv belgeleri EArsivHelper'ın verdiği servisle sorgulanır
        /// </summary>
        EKontrol = 110
    }
}
