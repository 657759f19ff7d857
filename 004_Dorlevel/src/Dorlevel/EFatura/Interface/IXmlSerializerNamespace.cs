using System.Xml.Serialization;

namespace Dorlevel.EFatura.Interface
{
    /// <summary>
    /// Serialization.SerializeObject ile yazılan belgelerin önek/namespace listesi
    /// </summary>
    public interface IXmlSerializerNamespace
    {
        XmlSerializerNamespaces GetNamespaces();
    }
}
