namespace TalroVia.Models
{
    /// <summary>
    /// Implicit values run from 0 to 9 and match the numbers in the trailing comments. Keep the
    /// order.
    /// </summary>
    public enum DorlevelProgram
    {
        npProf, // '0' Profesyonel
        npDemirbas, // '1'
        npPersonel,// '2'
        npIsletme, // '3' Isletme
        npMuhPaket, // '4' MuhasebePaket
        npNDI, // '5' NDI
        npYedek2, // '6' Yedek2
        npYedek3, // '7' Yedek3
        npYedek4,// '8' Yedek4
        npDorlevel// '9' Dorlevel
    }
}
