using System.Runtime.InteropServices;
using Net.Pkcs11Interop.HighLevelAPI;

namespace EFaturaContracts.Pkcs
{
    /// <summary>
    /// The handle of an object on the token.
    /// </summary>
    [ComVisible(false)]
    public class ObjectHandle
    {
        internal IObjectHandle Handle { get; }

        public ObjectHandle(uint objectId)
        {
            Handle = NPkcs11.Factories.ObjectHandleFactory.Create(objectId);
        }

        internal ObjectHandle(IObjectHandle handle)
        {
            Handle = handle;
        }

        public uint ObjectId => (uint)Handle.ObjectId;
    }
}
