using System.Xml.Serialization;

namespace Dorlevel.EFatura.Enums
{
    /// <summary>
    /// Gömülü belge (EmbeddedDocumentBinaryObject/@mimeCode) türleri
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:un:unece:uncefact:codelist:specification:IANAMIMEMediaType:2003")]
    public enum BinaryObjectMimeCodeContentType
    {
        [XmlEnum("application/xml")]
        applicationxml,

        [XmlEnum("application/zip")]
        applicationzip,

        [XmlEnum("application/pdf")]
        applicationpdf,

        [XmlEnum("text/xml")]
        textxml,

        [XmlEnum("text/plain")]
        textplain,

        [XmlEnum("image/jpeg")]
        imagejpeg,

        [XmlEnum("image/png")]
        imagepng
    }
}
