using System.Runtime.InteropServices;
using EFaturaContracts.Native;
using Net.Pkcs11Interop.HighLevelAPI;

namespace EFaturaContracts.Pkcs
{
    /// <summary>
    /// An attribute of a token object: a search criterion or a value read back.
    /// </summary>
    [ComVisible(false)]
    public class ObjectAttribute
    {
        internal IObjectAttribute Attribute { get; }

        public ObjectAttribute(CKA type, uint value) : this((uint)type, value)
        {
        }

        public ObjectAttribute(uint type, uint value)
        {
            Attribute = NPkcs11.Factories.ObjectAttributeFactory.Create((ulong)type, (ulong)value);
        }

        public ObjectAttribute(CKA type, bool value)
        {
            Attribute = NPkcs11.Factories.ObjectAttributeFactory.Create((ulong)type, value);
        }

        internal ObjectAttribute(IObjectAttribute attribute)
        {
            Attribute = attribute;
        }

        public string GetValueAsString()
        {
            return Attribute.GetValueAsString();
        }

        public byte[] GetValueAsByteArray()
        {
            return Attribute.GetValueAsByteArray();
        }
    }
}
