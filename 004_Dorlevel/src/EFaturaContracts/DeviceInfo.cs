/*
 * Reads what a PKCS#11 library exposes: its own details, its slots, their tokens and, after a user
 * login, their signature objects. It also signs digests with a token key. The three filling
 * constructors differ in where the library path, slot and password come from: direct arguments, a
 * registry key read through NRegistry, or NSignatureSettings. Each loads the library via NPkcs11,
 * opens a session on every slot it inspects (the first constructor only when given a password),
 * lets NSlot.FindSignatureObjects collect objects, and logs out. Everything is disposed before it
 * returns.
 */
using EFaturaContracts.Exceptions;
using EFaturaContracts.Pkcs;
using EFaturaContracts.Result;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.X509;
using System;
using System.Collections.Generic;
using System.IO;

namespace EFaturaContracts {
    /// <summary>
    /// Bilgisayar ortamından erişilebilecek libraryler, slotlar ve bu slotlara bağlı token adını, markasını, sertifikayı vb bilgileri bulmak ve manipüle etmek için kullanılır.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DeviceInfo {
        /// <summary>
        /// Lists every slot the library reports, except those whose description contains any of
        /// three fixed names (case-insensitive), and records library, slot and token details. A
        /// missing library file throws ProviderDllNotFoundException before anything is loaded.
        /// </summary>
        public DeviceInfo(string libraryPath, string password) {
            Slots = new List<NSlot>();
            if (!File.Exists(libraryPath)) {
                throw new ProviderDllNotFoundException();
            }
            using (var pkcs11 = new NPkcs11(libraryPath)) {
            var libraryInfo = pkcs11.GetInfo();

            // Trim('\0') strips NUL padding from the native fixed-length text fields; the same is
            // done for every string read from the library below.
            var library = new NLibrary() {
                Description = libraryInfo.LibraryDescription.Trim('\0'),
                Manufacturer = libraryInfo.ManufacturerId.Trim('\0'),
                Path = libraryPath,
                Pkcs11Version = libraryInfo.CryptokiVersion.Trim('\0'),
                Version = libraryInfo.LibraryVersion.Trim('\0')
            };
            Library = library;

            var slots = pkcs11.GetSlotList(true);
            foreach (var slot in slots) {
                var slotInfo = slot.GetSlotInfo();

                if (slotInfo.SlotDescription.Trim('\0').IndexOf("Aladdin", StringComparison.InvariantCultureIgnoreCase) > -1
                    || slotInfo.SlotDescription.Trim('\0').IndexOf("Windows Hello", StringComparison.InvariantCultureIgnoreCase) > -1
                    || slotInfo.SlotDescription.Trim('\0').IndexOf("Microsoft UICC ISO", StringComparison.InvariantCultureIgnoreCase) > -1
                    ) {
                    continue;
                }
                var tokenInfo = slot.GetTokenInfo();

                var nSlot = new NSlot() {
                    SlotId = (int) slotInfo.SlotId,
                    SlotDescription = slotInfo.SlotDescription.Trim('\0'),
                    Token = new NToken() {
                        Label = tokenInfo.Label.Trim('\0'),
                        Manufacturer = tokenInfo.ManufacturerId.Trim('\0'),
                        Model = tokenInfo.Model.Trim('\0')
                    }
                };

                // Signature objects are looked up only when a password is given. With null or
                // empty, no login is attempted and the slot keeps just its description and token
                // data.
                if (!string.IsNullOrEmpty(password)) {
                    using (var session = slot.OpenSession(false)) {
                        session.Login(EFaturaContracts.Native.CKU.CKU_USER, password);

                        nSlot.FindSignatureObjects(session);

                        session.Logout();
                    }
                }

                Slots.Add(nSlot);
            }
            }
        }

        /// <summary>
        /// Takes the library path, slot id and password from the registry entry under registryKey
        /// and inspects only that slot. If no listed slot has the stored id,
        /// DeviceNotFoundException is thrown. Token details and Library stay unset here.
        /// </summary>
        public DeviceInfo(string registryKey) {
            var registryInfo = NRegistry.GetEFaturaRegistryInfo(registryKey);
            Slots = new List<NSlot>();
            if (!File.Exists(registryInfo.LibraryPath)) {
                throw new ProviderDllNotFoundException();
            }
            using (var pkcs11 = new NPkcs11(registryInfo.LibraryPath)) {
                var usableSlot = Helpers.GetUsableSlot(pkcs11, (uint) registryInfo.SlotId);
                if (usableSlot == null) {
                    throw new DeviceNotFoundException();
                }

                var slotInfo = usableSlot.GetSlotInfo();
                var nSlot = new NSlot() {
                    SlotId = (int) slotInfo.SlotId,
                    SlotDescription = slotInfo.SlotDescription.Trim('\0')
                };

                using (var session = usableSlot.OpenSession(false)) {
                    session.Login(EFaturaContracts.Native.CKU.CKU_USER, registryInfo.Password);

                    nSlot.FindSignatureObjects(session, registryInfo);
                    session.Logout();
                }

                Slots.Add(nSlot);
            }
        }

        /// <summary>
        /// PKCS11 version :2
        /// </summary>
        public DeviceInfo(NSignatureSettings signatureSettings) {
            // Same flow as the registry constructor, with path, slot id and password taken from
            // signatureSettings, which is also handed to FindSignatureObjects.
            Slots = new List<NSlot>();
            if (!File.Exists(signatureSettings.LibraryPath)) {
                throw new ProviderDllNotFoundException();
            }

            using (var pkcs11 = new NPkcs11(signatureSettings.LibraryPath)) {
            Slot slot;

            slot = Helpers.GetUsableSlot(pkcs11, (uint) signatureSettings.SlotId);
            if (slot == null) {
                throw new DeviceNotFoundException();
            }

            var slotInfo = slot.GetSlotInfo();
            var nSlot = new NSlot() {
                SlotId = (int) slotInfo.SlotId,
                SlotDescription = slotInfo.SlotDescription.Trim('\0')
            };
            using (var session = slot.OpenSession(false)) {
                session.Login(EFaturaContracts.Native.CKU.CKU_USER, signatureSettings.Password);

                nSlot.FindSignatureObjects(session, signatureSettings);
                session.Logout();
            }

            Slots.Add(nSlot);
            }
        }

        /// <summary>
        /// Leaves Library and Slots null; callers filling the object themselves must set both.
        /// </summary>
        public DeviceInfo() {
        }

        /// <summary>
        /// Parametre olarak verilen dll yolundaki yüklenmiş kütüphaneyi kontrol eder, kütüphaneye dair bilgiyi döndürür.
        ///Kütüphanenin yüklü olmadığı durumda null döndürür.
        /// </summary>
        /// <param name="path">Yüklenmiş kütüphaneyi otomatik olarak bulacak algoritmayı ekledikten sonra, parametreyi kaldıracağız.</param>
        public static NLibrary GetLibraryInfo(string path) {
            // Any failure, including a missing file or a load error, returns null instead of
            // throwing, so null means the library could not be read.
            try {
                using (var pkcs11 = new NPkcs11(path)) {
                    var libraryInfo = pkcs11.GetInfo();

                    var library = new NLibrary() {
                        Description = libraryInfo.LibraryDescription.Trim('\0'),
                        Manufacturer = libraryInfo.ManufacturerId.Trim('\0'),
                        Path = path,
                        Pkcs11Version = libraryInfo.CryptokiVersion.Trim('\0'),
                        Version = libraryInfo.LibraryVersion.Trim('\0')
                    };
                    return library;
                }
            } catch (Exception) {
            }
            return null;
        }

        /// <summary>
        /// Signs with the token key whose handle, slot, library and password are stored under
        /// registryKey.
        /// </summary>
        public static byte[] SignDataBytes(byte[] toBeSignedBytes, string registryKey) {
            var registryInfo = NRegistry.GetEFaturaRegistryInfo(registryKey);

            byte[] signedBytes;
            using (var pkcs11 = new NPkcs11(registryInfo.LibraryPath)) {
                var usableSlot = Helpers.GetUsableSlot(pkcs11, (uint) registryInfo.SlotId);
                if (usableSlot == null) {
                    throw new DeviceNotFoundException();
                }
                using (var session = usableSlot.OpenSession(false)) {
                    session.Login(EFaturaContracts.Native.CKU.CKU_USER, registryInfo.Password);

                    var mechanism = new Mechanism(Native.CKM.CKM_RSA_PKCS);
                    var privateKey = new EFaturaContracts.Pkcs.ObjectHandle((uint) registryInfo.PrivateKeyHandle);
                    // toBeSignedBytes is placed unchanged as the digest inside a DER DigestInfo
                    // tagged SHA-256, so callers must pass an already computed SHA-256 hash.
                    // CKM_RSA_PKCS then pads and signs that structure, giving a PKCS#1 v1.5
                    // signature.
                    var digestInfo = new DigestInfo(new AlgorithmIdentifier(NistObjectIdentifiers.IdSha256, DerNull.Instance), toBeSignedBytes);
                    var digestInfoBytes = digestInfo.GetDerEncoded();
                    // The private key is addressed by its stored handle number directly, without
                    // searching for it.
                    signedBytes = session.Sign(mechanism, privateKey, digestInfoBytes);
                    session.Logout();
                }
            }
            return signedBytes;
        }

        /// <summary>
        /// Same signing as the registry overload, with path, slot, password and key handle read
        /// from signatureSettings.
        /// </summary>
        public static byte[] SignDataBytes(byte[] toBeSignedBytes, NSignatureSettings signatureSettings) {
            using (var pkcs11 = new NPkcs11(signatureSettings.LibraryPath)) {
            var usableSlot = Helpers.GetUsableSlot(pkcs11, (uint) signatureSettings.SlotId);
            if (usableSlot == null) {
                throw new DeviceNotFoundException();
            }
            byte[] signedBytes;
            using (var session = usableSlot.OpenSession(false)) {
                session.Login(EFaturaContracts.Native.CKU.CKU_USER, signatureSettings.Password);

                var searchAttrs = new List<ObjectAttribute>() {
                    new ObjectAttribute(Native.CKA.CKA_VALUE, (uint) signatureSettings.PrivateKeyHandle)
                };

                session.FindAllObjects(searchAttrs);
                var mechanism = new Mechanism(Native.CKM.CKM_RSA_PKCS);
                var privateKey = new ObjectHandle((uint) signatureSettings.PrivateKeyHandle);
                var digestInfo = new DigestInfo(new AlgorithmIdentifier(NistObjectIdentifiers.IdSha256, DerNull.Instance), toBeSignedBytes);
                var digestInfoBytes = digestInfo.GetDerEncoded();
                signedBytes = session.Sign(mechanism, privateKey, digestInfoBytes);
                session.Logout();
            }
            return signedBytes;
            }
        }

        /// <summary>
        /// Logs in to one slot by id and returns its signature objects with only the slot id and
        /// description; token details are not read. DeviceNotFoundException is thrown when the id
        /// is not among the listed slots.
        /// </summary>
        public static NSlot GetSlotInfo(string path, string password, int slotId) {
            using (var pkcs11 = new NPkcs11(path)) {
            var slot = Helpers.GetUsableSlot(pkcs11, (uint) slotId);
            if (slot == null) {
                throw new DeviceNotFoundException();
            }

            var slotInfo = slot.GetSlotInfo();
            var nSlot = new NSlot() {
                SlotId = (int) slotInfo.SlotId,
                SlotDescription = slotInfo.SlotDescription.Trim('\0')
            };
            using (var session = slot.OpenSession(false)) {
                session.Login(EFaturaContracts.Native.CKU.CKU_USER, password);

                nSlot.FindSignatureObjects(session);
                session.Logout();
            }

            return nSlot;
            }
        }

        /// <summary>
        /// Set only by the library-path constructor; the other constructors leave it null.
        /// </summary>
        public NLibrary Library {
            get;
            set;
        }

        /// <summary>
        /// Created by every filling constructor; it holds at most one entry when the slot comes
        /// from the registry or settings.
        /// </summary>
        public List<NSlot> Slots {
            get;
            set;
        }
    }
}
