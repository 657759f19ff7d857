/*
 * Plain holder pairing an EFModule value with an EFIntegrator value.
 */
using EFaturaContracts.Enums;

namespace EFaturaContracts {
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EFModel {

        public EFModule EFModule { get; set; }

        public EFIntegrator EFIntegrator { get; set; }
    }
}
