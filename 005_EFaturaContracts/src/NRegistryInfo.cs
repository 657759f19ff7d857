namespace EFaturaContracts
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Temelset Kurulum parametrelerini tutan Registry değerlerinin karşılığı olan sınıf
    /// </summary>
    [ComVisible(false)]
    public class NRegistryInfo
    {
        /// <summary>
        /// Yüklenilen Dorlevel Versiyonu
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Dorlevel Dizini
        /// </summary>
        public string RootDirectory { get; set; }

        /// <summary>
        /// Program Dizini
        /// </summary>
        public string ProgramDirectory { get; set; }

        /// <summary>
        /// Vertabanı Adı
        /// </summary>
        public string DatabaseName { get; set; }

        /// <summary>
        /// Vertabanı Kullanıcı
        /// </summary>
        public string DatabaseUser { get; set; }

        /// <summary>
        /// Vertabanı Şifre
        /// </summary>
        public string DatabasePassword { get; set; }

        /// <summary>
        /// Vertabanı Server
        /// </summary>
        public string DatabaseServer { get; set; }

        /// <summary>
        /// Vertabanı Tipi
        /// </summary>
        public string DatabaseType { get; set; }

        /// <summary>
        /// Vertabanı Bağlantı Metin
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Lisans Server Bağlantı Adresi
        /// </summary>
        public string SsoServiceAddr { get; set; }

        /// <summary>
        /// EFatura Registry Bilgileri
        /// </summary>
        public List<NEFaturaRegistryInfo> EFaturaRegistryInfos;
    }
}
