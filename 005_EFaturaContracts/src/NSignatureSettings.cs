using System;

namespace EFaturaContracts
{
    [Serializable]
    public class NSignatureSettings
    {
        public int CertificateHandle { get; set; }

        public int PrivateKeyHandle { get; set; }

        public int PublicKeyHandle { get; set; }

        public int SlotId { get; set; }

        public string LibraryPath { get; set; }

        public string Password { get; set; }

        public int TimeStampServerCustomerNo { get; set; }

        public string TimeStampServerPassword { get; set; }

        public string TimeStampServer { get; set; }

    }
    
}
