using System.Xml.Serialization;

namespace Dorlevel.EFatura.Common
{
    /// <summary>
    /// Para birimi kodları (ISO 4217, @currencyID)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:un:unece:uncefact:codelist:specification:54217:2001")]
    public enum CurrencyCodeContentType
    {
        TRY,
        USD,
        EUR,
        GBP,
        CHF,
        JPY,
        RUB,
        SAR,
        AUD,
        CAD,
        DKK,
        SEK,
        NOK,
        KWD,
        AZN,
        CNY
    }

    /// <summary>
    /// Ölçü birimi kodları (UN/ECE Recommendation 20, @unitCode)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:un:unece:uncefact:codelist:specification:66411:2001")]
    public enum UnitCodeContentType
    {
        /// <summary>Adet</summary>
        C62,
        /// <summary>Kilogram</summary>
        KGM,
        /// <summary>Gram</summary>
        GRM,
        /// <summary>Ton</summary>
        TNE,
        /// <summary>Metre</summary>
        MTR,
        /// <summary>Metrekare</summary>
        MTK,
        /// <summary>Metreküp</summary>
        MTQ,
        /// <summary>Litre</summary>
        LTR,
        /// <summary>Kilowatt saat</summary>
        KWH,
        /// <summary>Paket</summary>
        PA,
        /// <summary>Kutu</summary>
        BX,
        /// <summary>Set</summary>
        SET,
        /// <summary>Saat</summary>
        HUR,
        /// <summary>Gün</summary>
        DAY,
        /// <summary>Ay</summary>
        MON,
        /// <summary>Yıl</summary>
        ANN
    }
}
