/*
 * Holds the fields of one e-archive invoice record: number, issue date, title, taxpayer ID,
 * installation number, send method, and the tax, payable and total amounts with their currency.
 * SendTypes gives the send methods fixed numeric codes.
 */
#region


#endregion

namespace EFatura.Utility.LogoServiceObjects
{
    public class IVDEArchiveDocument
    {
        /// <summary>
        /// Values are set explicitly; Diger is 0, so default(SendTypes) is Diger.
        /// </summary>
        public enum SendTypes
        {
            /// <summary>
            /// Elektronik posta
            /// </summary>
            Elektronik = 1,
            /// <summary>
            /// Kağıt ortamı
            /// </summary>
            Kagit = 2,
            /// <summary>
            /// Diğer
            /// </summary>
            Diger = 0
        }

        public string FaturaNo { get; set; }

        public string DuzenlenmeTarihi { get; set; }

        public string Unvan { get; set; }

        public string MukellefVkn { get; set; }

        public string TesisatNumarasi { get; set; }

        public string GonderimSekli { get; set; }

        public float VergilerTutari { get; set; }

        public float OdenecekTutar { get; set; }

        public float ToplamTutar { get; set; }

        public string ParaBirimi { get; set; }
    }
}
