using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using EFaturaContracts.Exceptions;
using EFaturaContracts.Native;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;

namespace EFaturaContracts.Pkcs
{
    /// <summary>
    /// A loaded PKCS#11 library (the smart card's driver), over Pkcs11Interop.
    /// </summary>
    [ComVisible(false)]
    public class NPkcs11 : IDisposable
    {
        internal static readonly Pkcs11InteropFactories Factories = new Pkcs11InteropFactories();

        private readonly IPkcs11Library _library;

        /// <summary>
        /// Loads and initializes the library; a file that is not a PKCS#11 library gives
        /// <see cref="InvalidProviderDllException"/>.
        /// </summary>
        public NPkcs11(string libraryPath)
        {
            try
            {
                _library = Factories.Pkcs11LibraryFactory.LoadPkcs11Library(Factories, libraryPath, AppType.MultiThreaded);
            }
            catch (Net.Pkcs11Interop.Common.Pkcs11Exception ex)
            {
                throw new Pkcs11Exception(ex.Method, (Native.CKR)(uint)ex.RV, ex.Message);
            }
            catch (Exception ex)
            {
                throw new InvalidProviderDllException(ex);
            }
        }

        public LibraryInfo GetInfo()
        {
            var info = Pkcs11Exception.Call(_library.GetInfo);
            return new LibraryInfo(new CK_INFO
            {
                CryptokiVersion = ConvertUtils.StringToCkVersion(info.CryptokiVersion),
                ManufacturerId = Encoding.UTF8.GetBytes(info.ManufacturerId),
                Flags = (uint)info.Flags,
                LibraryDescription = Encoding.UTF8.GetBytes(info.LibraryDescription),
                LibraryVersion = ConvertUtils.StringToCkVersion(info.LibraryVersion)
            });
        }

        /// <summary>
        /// With tokenPresent, only slots whose token is initialized: a blank token (SoftHSM keeps one
        /// in a spare slot) can't be opened.
        /// </summary>
        public List<Slot> GetSlotList(bool tokenPresent)
        {
            var slots = Pkcs11Exception.Call(() => _library.GetSlotList(tokenPresent ? SlotsType.WithTokenPresent : SlotsType.WithOrWithoutTokenPresent));
            return slots.Where(slot => !tokenPresent || Pkcs11Exception.Call(slot.GetTokenInfo).TokenFlags.TokenInitialized)
                .Select(slot => new Slot(slot)).ToList();
        }

        public void Dispose()
        {
            _library.Dispose();
        }
    }
}
