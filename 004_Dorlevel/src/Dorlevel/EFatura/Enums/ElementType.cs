using System.Xml.Serialization;

namespace Dorlevel.EFatura.Enums
{
    /// <summary>
    /// Zarf paketindeki belge türü (ef:Package/Elements/ElementType)
    /// </summary>
    [System.Serializable]
    public enum ElementType
    {
        [XmlEnum("INVOICE")]
        etInvoice,

        [XmlEnum("APPLICATIONRESPONSE")]
        etApplicationResponse,

        [XmlEnum("PROCESSUSERACCOUNT")]
        etProcessUserAccount,

        [XmlEnum("CANCELUSERACCOUNT")]
        etCancelUserAccount,

        [XmlEnum("DESPATCHADVICE")]
        etDespatchAdvice,

        [XmlEnum("RECEIPTADVICE")]
        etReceiptAdvice
    }
}
