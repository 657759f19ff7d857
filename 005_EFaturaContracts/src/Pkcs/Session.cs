using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using EFaturaContracts.Native;
using Net.Pkcs11Interop.HighLevelAPI;

namespace EFaturaContracts.Pkcs
{
    /// <summary>
    /// A session with the token, over Pkcs11Interop.
    /// </summary>
    [ComVisible(false)]
    public class Session : IDisposable
    {
        private readonly ISession _session;

        internal Session(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Logs in, then finds the token's certificates, public keys, private keys and other objects
        /// in that order. The code keeps object handles from one session to the next (settings,
        /// registry), and SoftHSM numbers an object when a search first finds it, in no fixed order:
        /// this gives each object the same handle in every session.
        /// </summary>
        public void Login(CKU userType, string pin)
        {
            Pkcs11Exception.Call(() => _session.Login((Net.Pkcs11Interop.Common.CKU)userType, pin));
            var classes = new[] { Net.Pkcs11Interop.Common.CKO.CKO_CERTIFICATE, Net.Pkcs11Interop.Common.CKO.CKO_PUBLIC_KEY, Net.Pkcs11Interop.Common.CKO.CKO_PRIVATE_KEY };
            var searches = classes.Select(objectClass => new List<IObjectAttribute> { NPkcs11.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_CLASS, objectClass) });
            foreach (var search in searches.Concat(new[] { new List<IObjectAttribute>() }))
                Pkcs11Exception.Call(() => _session.FindAllObjects(search));
        }

        public void Logout()
        {
            Pkcs11Exception.Call(_session.Logout);
        }

        /// <summary>
        /// Handles of the objects whose attributes match all of the given ones.
        /// </summary>
        public List<ObjectHandle> FindAllObjects(List<ObjectAttribute> attributes)
        {
            var handles = Pkcs11Exception.Call(() => _session.FindAllObjects(attributes.Select(attribute => attribute.Attribute).ToList()));
            return handles.Select(handle => new ObjectHandle(handle)).ToList();
        }

        /// <summary>
        /// The object's attributes in the order of the given types.
        /// </summary>
        public List<ObjectAttribute> GetAttributeValue(ObjectHandle objectHandle, List<CKA> attributes)
        {
            var values = Pkcs11Exception.Call(() => _session.GetAttributeValue(objectHandle.Handle, attributes.Select(type => (Net.Pkcs11Interop.Common.CKA)type).ToList()));
            return values.Select(value => new ObjectAttribute(value)).ToList();
        }

        public byte[] Sign(Mechanism mechanism, ObjectHandle keyHandle, byte[] data)
        {
            using (var interopMechanism = NPkcs11.Factories.MechanismFactory.Create(mechanism.Type))
            {
                return Pkcs11Exception.Call(() => _session.Sign(interopMechanism, keyHandle.Handle, data));
            }
        }

        public void Dispose()
        {
            _session.Dispose();
        }
    }
}
