using System.Runtime.Serialization;

namespace Dorlevel.Framework.Utils.Serialization
{
    /// <summary>
    /// A serializer that <see cref="NSerializer"/> hands out: objects to text and back.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface INSerialization
    {
        string Serialize<TObjectType>(TObjectType objToSerialize);

        string Serialize(object objToSerialize);

        ReturnType Deserialize<ReturnType>(string streamedObj);

        object Deserialize(string streamedObj);

        SerializationBinder DefaultBinder { get; set; }
    }
}
