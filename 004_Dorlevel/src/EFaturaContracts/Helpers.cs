/*
 * Groups independent, stateless helpers. They pick a PKCS#11 slot from NPkcs11 and
 * binary-serialize and deserialize objects, with a binder that maps type names written by
 * EFaturaConsole onto this assembly. Others get the client machine name in remote sessions,
 * convert raw UTF-16 bytes, and read a DLL's machine type to tell 32-bit from 64-bit.
 */
using EFaturaContracts.Pkcs;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography.X509Certificates;

namespace EFaturaContracts {
    [ComVisible(false)]
    public static class Helpers {

        /// <summary>
        /// Returns the first slot the library lists, or null when it lists none.
        /// </summary>
        public static Slot GetUsableSlot(NPkcs11 pkcs11) {
            var slots = pkcs11.GetSlotList(true);
            if (slots.Count == 0) {
                return null;
            }
            return slots[0];
        }

        /// <summary>
        /// Returns the slot whose id equals slotId, or null when none matches; DeviceInfo turns
        /// that null into DeviceNotFoundException.
        /// </summary>
        public static Slot GetUsableSlot(NPkcs11 pkcs11, uint slotId) {
            var slots = pkcs11.GetSlotList(true);
            if (slots.Count == 0) {
                return null;
            }
            foreach (var slot in slots) {
                if (slot.SlotId == slotId) {
                    return slot;
                }
            }
            return null;
        }

        public static object ByteArrayToObject(byte[] buffer) {
            var binaryFormatter = new BinaryFormatter();
            // The binder lets bytes produced by EFaturaConsole.exe, such as the BaseResult read by
            // CheckModulDetail, deserialize into types of this process.
            binaryFormatter.Binder = new EFaturaDeserializationBinder();
            var memStream = new MemoryStream(buffer);
            var obj = binaryFormatter.Deserialize(memStream);
            memStream.Close();
            return obj;
        }

        /// <summary>
        /// Null gives null rather than an empty array.
        /// </summary>
        public static byte[] ObjectToByteArray(object obj) {
            if (obj == null) {
                return null;
            }

            var bf = new BinaryFormatter();
            var ms = new MemoryStream();
            bf.Serialize(ms, obj);
            return ms.ToArray();
        }

        public static string GetComputerName() {
            try {
                // Outside a remote session the local machine name is returned; inside one, the
                // name of the connecting client is asked for instead.
                if (NativeMethods.GetSystemMetrics(NativeMethods.SM_REMOTESESSION) == 0) {
                    return Environment.MachineName;
                }
                else {
                    var wtsSessionInfo = IntPtr.Zero;
                    var ppSessionInfo = IntPtr.Zero;
                    uint count = 0;
                    var data = string.Empty;

                    // IntPtr.Zero and -1 select the current server and current session; the
                    // returned buffer is freed whenever one was handed back, even if no name was
                    // read.
                    if (NativeMethods.WTSQuerySessionInformation(wtsSessionInfo, -1, NativeMethods.WTS_INFO_CLASS.WTSClientName, out ppSessionInfo, out count)) {
                        data = Marshal.PtrToStringAnsi(ppSessionInfo);
                    }
                    if (ppSessionInfo != IntPtr.Zero) {
                        NativeMethods.WTSFreeMemory(ppSessionInfo);
                    }
                    // An empty client name, or any exception, falls back to
                    // Environment.MachineName.
                    return string.IsNullOrEmpty(data) ? Environment.MachineName : data;
                }
            } catch (Exception) {
                return Environment.MachineName;
            }
        }

        public static bool IsRemoteSession() {
            return NativeMethods.GetSystemMetrics(NativeMethods.SM_REMOTESESSION) != 0;
        }

        /// <summary>
        /// Copies the string's UTF-16 code units as raw bytes, two per char, with no encoding step;
        /// GetString reverses it. For example, "A" becomes 41 00 on a little-endian machine.
        /// </summary>
        public static byte[] GetBytes(string str) {
            var bytes = new byte[str.Length * sizeof(char)];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static string GetString(byte[] bytes) {
            var chars = new char[bytes.Length / sizeof(char)];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        /// <summary>
        /// Verilen pkcs11 dll'inin 64bit olup olmadigini kontrol eder.
        /// </summary>
        [ComVisible(false)]
        public static bool? UnmanagedDllIs64Bit(string dllPath) {
            // AMD64 and IA64 count as 64-bit, I386 as 32-bit; any other machine type gives null.
            switch (GetDllMachineType(dllPath)) {
                case MachineType.IMAGE_FILE_MACHINE_AMD64:
                case MachineType.IMAGE_FILE_MACHINE_IA64:
                    return true;

                case MachineType.IMAGE_FILE_MACHINE_I386:
                    return false;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Verilen dll'in PE basligindan makine tipini okur.
        /// </summary>
        [ComVisible(false)]
        private static MachineType GetDllMachineType(string dllPath) {
            using (var fs = new FileStream(dllPath, FileMode.Open, FileAccess.Read))
            using (var br = new BinaryReader(fs)) {
            // Reads the 32-bit offset stored at 0x3c, jumps there and requires the PE header
            // signature, else throws; the 16-bit machine field follows it.
            fs.Seek(0x3c, SeekOrigin.Begin);
            var peOffset = br.ReadInt32();
            fs.Seek(peOffset, SeekOrigin.Begin);
            var peHead = br.ReadUInt32();

            if (peHead != 0x00004550)
                throw new Exception("Can't find PE header");

            MachineType machineType = (MachineType) br.ReadUInt16();

            br.Close();
            fs.Close();
            return machineType;
            }
        }
    }

    internal sealed class EFaturaDeserializationBinder : SerializationBinder {

        /// <summary>
        /// Rewrites "EFaturaConsole" in the type name to this assembly's name, e.g. with assembly
        /// EFaturaContracts, EFaturaConsole.Result.X becomes EFaturaContracts.Result.X. Names
        /// containing EFatura are then resolved without an assembly name, and others with the
        /// assembly given in the stream.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName) {
            typeName = typeName.Replace("EFaturaConsole", Assembly.GetExecutingAssembly().GetName().Name);
            if (!typeName.Contains("EFatura")) {
                return Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
            }
            return Type.GetType(typeName);
        }
    }
}
