using System.Xml.Serialization;

namespace Dorlevel.EFatura.Enums
{
    /// <summary>
    /// Zarf türü (sh:DocumentIdentification/sh:Type); sayısal değeri TBLEFATZARF.ZARFTIP alanına yazılır
    /// </summary>
    [System.Serializable]
    public enum EnvelopeType : byte
    {
        [XmlEnum("SENDERENVELOPE")]
        etSenderEnvelope = 1,

        [XmlEnum("SYSTEMENVELOPE")]
        etSystemEnvelope = 2,

        [XmlEnum("POSTBOXENVELOPE")]
        etPostboxEnvelope = 3,

        [XmlEnum("USERENVELOPE")]
        etUserEnvelope = 4
    }
}
