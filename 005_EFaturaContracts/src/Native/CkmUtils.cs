using System;
using System.Runtime.InteropServices;

namespace EFaturaContracts.Native
{
    public static class CkmUtils
    {
        /// <summary>A mechanism of the given type without parameters.</summary>
        public static CK_MECHANISM CreateMechanism(CKM mechanism)
        {
            return new CK_MECHANISM { Mechanism = (uint)mechanism, Parameter = IntPtr.Zero, ParameterLen = 0 };
        }
    }

    public static class Memory
    {
        /// <summary>Frees unmanaged memory from Marshal.AllocHGlobal and clears the pointer.</summary>
        public static void Free(ref IntPtr memory)
        {
            if (memory == IntPtr.Zero)
                return;
            Marshal.FreeHGlobal(memory);
            memory = IntPtr.Zero;
        }
    }
}
