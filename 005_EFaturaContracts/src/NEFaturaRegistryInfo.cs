namespace EFaturaContracts
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// EFatura Bilgilerine ait Registry değerlerinin karşılığı olan sınıf
    /// </summary>
    [ComVisible(false)]
    public class NEFaturaRegistryInfo
    {
        /// <summary>
        /// İşletme Adı
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Sertifika Handle Bilgisi
        /// </summary>
        public int CertificateHandle { get; set; }

        /// <summary>
        /// Private Anahtar Handle Bilgisi
        /// </summary>
        public int PrivateKeyHandle { get; set; }

        /// <summary>
        /// Public Anahtar Handle Bilgisi
        /// </summary>
        public int PublicKeyHandle { get; set; }

        /// <summary>
        /// Sertifika Slot Bilgisi
        /// </summary>
        public int SlotId { get; set; }
        /// <summary>
        /// Sertifika Kütüphane Yolu
        /// </summary>
        public string LibraryPath { get; set; }
        /// <summary>
        /// Sertifika Şifre Bilgisi
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Test Modu Kontrolü
        /// </summary>
        public bool Test { get; set; }
        /// <summary>
        /// Mühür Kullanım Kontrolü
        /// </summary>
        public bool SealUsage { get; set; }
        /// <summary>
        /// Entegrator Kullanıcı
        /// </summary>
        public string IntegratorUser { get; set; }
        /// <summary>
        /// Entegratör Şifre
        /// </summary>
        public string IntegratorPassword { get; set; }
        /// <summary>
        /// Entegratör Versiyon
        /// </summary>
        public string IntegratorVersion { get; set; }
    }
}
