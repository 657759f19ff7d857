using System.Xml.Serialization;

namespace EFatura.Enums {

    /// <summary>
    /// Zarf göndericisi/alıcısının iletişim bilgisi türü (sh:ContactTypeIdentifier)
    /// </summary>
    public enum ContactTypeIdentifierType {
        [XmlEnum("UNVAN")]
        itName,

        [XmlEnum("VKN_TCKN")]
        itIdentifier
    }
}
