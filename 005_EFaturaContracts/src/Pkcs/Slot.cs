using System.Runtime.InteropServices;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;

namespace EFaturaContracts.Pkcs
{
    /// <summary>
    /// A reader slot of the library, over Pkcs11Interop.
    /// </summary>
    [ComVisible(false)]
    public class Slot
    {
        private readonly ISlot _slot;

        internal Slot(ISlot slot)
        {
            _slot = slot;
        }

        public uint SlotId => (uint)_slot.SlotId;

        public ISlotInfo GetSlotInfo()
        {
            return Pkcs11Exception.Call(_slot.GetSlotInfo);
        }

        public ITokenInfo GetTokenInfo()
        {
            return Pkcs11Exception.Call(_slot.GetTokenInfo);
        }

        public Session OpenSession(bool readOnly)
        {
            return new Session(Pkcs11Exception.Call(() => _slot.OpenSession(readOnly ? SessionType.ReadOnly : SessionType.ReadWrite)));
        }
    }
}
