/*
 * Exposes token access as static calls that return result objects instead of throwing. Each method
 * creates a GetDeviceInfoResult, SignDataResult or GetSlotInfoResult, runs the device work through
 * DeviceInfo inside a try, and sets ResultCode to Success if that work returns. Exceptions raised
 * inside the try become ResultCodes.Error plus a ResultMessage. PKCS#11 return values and the
 * known provider, device and password exceptions get fixed Turkish texts, and anything else gets
 * the full exception text. GetLibraryInfo differs: it loads the module directly through NPkcs11
 * and returns null on any failure. The class holds no state, so the calls are independent and can
 * be made in any order.
 */
using System;
using EFaturaContracts.Exceptions;
using EFaturaContracts.Pkcs;
using EFaturaContracts.Native;
using EFaturaContracts.Result;


namespace EFaturaContracts
{
    [Serializable]
    public static class NDevice
    {

        /// <summary>
        /// Finds the device through a registry key. All of the device work happens inside the
        /// DeviceInfo constructor, and this method only turns its outcome into a result.
        /// </summary>
        public static GetDeviceInfoResult GetDeviceInfoUsingRegistry(string registryKey)
        {
            // A new result object is made on each call, and it is the value returned on every path
            // through the try and its catches.
            GetDeviceInfoResult returnValue = new GetDeviceInfoResult();
            try
            {
                // DeviceInfo is assigned before ResultCode, so if the constructor throws,
                // DeviceInfo stays unset and only the error fields are filled.
                returnValue.DeviceInfo = new DeviceInfo(registryKey);
                returnValue.ResultCode = ResultCodes.Success;
            }
            catch (Pkcs11Exception ex)
            {
                returnValue.ResultCode = ResultCodes.Error;
                // Turns PKCS#11 return values into user-facing Turkish text. CKR_DEVICE_ERROR and
                // CKR_DEVICE_REMOVED share one message, and any code not listed falls to the
                // exception's own Message.
                switch (ex.RV)
                {
                    case CKR.CKR_PIN_INCORRECT:
                        returnValue.ResultMessage = "Hatalı pin";
                        break;
                    case CKR.CKR_PIN_INVALID:
                        returnValue.ResultMessage = "Pin geçersiz karakterler içermektedir.";
                        break;
                    case CKR.CKR_PIN_LOCKED:
                        returnValue.ResultMessage = "Pin kilitlendi";
                        break;
                    case CKR.CKR_PIN_EXPIRED:
                        returnValue.ResultMessage = "Pin süresi doldu";
                        break;
                    case CKR.CKR_DEVICE_ERROR:
                    case CKR.CKR_DEVICE_REMOVED:
                        returnValue.ResultMessage = "Cihaz hatası. Lütfen cihaza bağlantınız olduğunu kontrol ediniz";
                        break;
                    case CKR.CKR_FUNCTION_FAILED:
                        // Whatever ex.Method holds fills the {0} slot, so if it holds "C_Login"
                        // the message begins "C_Login fonksiyonu".
                        returnValue.ResultMessage = string.Format("{0} fonksiyonu cihaz üzerinde çalıştırılırken hata alındı.", ex.Method);
                        break;
                    default:
                        returnValue.ResultMessage = ex.Message;
                        break;
                }
            }
            catch (ProviderDllNotFoundException) // daha net mesaj dönüyoruz
            {
                // Replaces the exception's text with a fixed message, and the exception object
                // itself is not kept. These specific clauses must stay above the general Exception
                // clause, because C# rejects a catch for a derived type placed after one for its
                // base.
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Erişim için kullanılacak kütüphane dosyası bulunamadı. Lütfen kontrol ediniz";
            }
            catch (InvalidProviderDllException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Erişim için kullanılan kütüphane hatalıdır. Lütfen kontrol ediniz";
            }
            catch (DeviceNotFoundException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Cihaza erişim yapılamadı cihazın takılı ya da erişilebilir olduğundan emin olunuz";
            }
            catch (InvalidPasswordException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Hatalı şifre girişi";
            }
            catch (Exception ex)
            {
                returnValue.ResultCode = ResultCodes.Error;
                // ToString includes the exception type, message, inner exceptions and stack trace,
                // so callers get full diagnostic text rather than a short message.
                returnValue.ResultMessage = ex.ToString();
            }
            // Every path reaches this return with ResultCode set, and this method sets
            // ResultMessage only on the error paths.
            return returnValue;
        }

        /// <summary>
        /// Uses the same flow and error mapping as the registry variant, but builds DeviceInfo from
        /// an NSignatureSettings object.
        /// </summary>
        public static GetDeviceInfoResult GetDeviceInfoUsingSignatureSettings(NSignatureSettings signatureSettings)
        {
            GetDeviceInfoResult returnValue = new GetDeviceInfoResult();
            try
            {
                returnValue.DeviceInfo = new DeviceInfo(signatureSettings);
                returnValue.ResultCode = ResultCodes.Success;
            }
            catch (Pkcs11Exception ex)
            {
                returnValue.ResultCode = ResultCodes.Error;
                switch (ex.RV)
                {
                    case CKR.CKR_PIN_INCORRECT:
                        returnValue.ResultMessage = "Hatalı pin";
                        break;
                    case CKR.CKR_PIN_INVALID:
                        returnValue.ResultMessage = "Pin geçersiz karakterler içermektedir.";
                        break;
                    case CKR.CKR_PIN_LOCKED:
                        returnValue.ResultMessage = "Pin kilitlendi";
                        break;
                    case CKR.CKR_PIN_EXPIRED:
                        returnValue.ResultMessage = "Pin süresi doldu";
                        break;
                    case CKR.CKR_DEVICE_ERROR:
                    case CKR.CKR_DEVICE_REMOVED:
                        returnValue.ResultMessage = "Cihaz hatası. Lütfen cihaza bağlantınız olduğunu kontrol ediniz";
                        break;
                    case CKR.CKR_FUNCTION_FAILED:
                        returnValue.ResultMessage = string.Format("{0} fonksiyonu cihaz üzerinde çalıştırılırken hata alındı.", ex.Method);
                        break;
                    default:
                        returnValue.ResultMessage = ex.Message;
                        break;
                }
            }
            catch (ProviderDllNotFoundException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Erişim için kullanılacak kütüphane dosyası bulunamadı. Lütfen kontrol ediniz";
            }
            catch (InvalidProviderDllException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Erişim için kullanılan kütüphane hatalıdır. Lütfen kontrol ediniz";
            }
            catch (DeviceNotFoundException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Cihaza erişim yapılamadı cihazın takılı ya da erişilebilir olduğundan emin olunuz";
            }
            catch (InvalidPasswordException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Hatalı şifre girişi";
            }
            catch (Exception ex)
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Opens the device from a PKCS#11 library path and a password, with the same PKCS#11 and
        /// exception mapping as the other device lookups.
        /// </summary>
        public static GetDeviceInfoResult GetDeviceInfo(string libraryPath, string password)
        {
            GetDeviceInfoResult returnValue = new GetDeviceInfoResult();
            try
            {
                // Success is written before DeviceInfo is constructed. If the constructor throws,
                // each catch overwrites ResultCode with Error, so the returned code still reports
                // the failure.
                returnValue.ResultCode = ResultCodes.Success;
                returnValue.DeviceInfo = new DeviceInfo(libraryPath, password);

            }
            catch (Pkcs11Exception ex)
            {
                returnValue.ResultCode = ResultCodes.Error;
                switch (ex.RV)
                {
                    case CKR.CKR_PIN_INCORRECT:
                        returnValue.ResultMessage = "Hatalı pin";
                        break;
                    case CKR.CKR_PIN_INVALID:
                        returnValue.ResultMessage = "Pin geçersiz karakterler içermektedir.";
                        break;
                    case CKR.CKR_PIN_LOCKED:
                        returnValue.ResultMessage = "Pin kilitlendi";
                        break;
                    case CKR.CKR_PIN_EXPIRED:
                        returnValue.ResultMessage = "Pin süresi doldu";
                        break;
                    case CKR.CKR_DEVICE_ERROR:
                    case CKR.CKR_DEVICE_REMOVED:
                        returnValue.ResultMessage = "Cihaz hatası. Lütfen cihaza bağlantınız olduğunu kontrol ediniz";
                        break;
                    case CKR.CKR_FUNCTION_FAILED:
                        returnValue.ResultMessage = string.Format("{0} fonksiyonu cihaz üzerinde çalıştırılırken hata alındı.", ex.Method);
                        break;
                    default:
                        returnValue.ResultMessage = ex.Message;
                        break;
                }
            }
            catch (ProviderDllNotFoundException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Erişim için kullanılacak kütüphane dosyası bulunamadı. Lütfen kontrol ediniz";
            }
            catch (InvalidProviderDllException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Erişim için kullanılan kütüphane hatalıdır. Lütfen kontrol ediniz";
            }
            catch (DeviceNotFoundException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Cihaza erişim yapılamadı cihazın takılı ya da erişilebilir olduğundan emin olunuz";
            }
            catch (InvalidPasswordException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Hatalı şifre girişi";
            }
            catch (Exception ex)
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = ex.ToString();
            }
            return returnValue;
            
        }

        /// <summary>
        /// Signs the given bytes with the device identified by the registry key. The result holds
        /// either the signature bytes or the error text.
        /// </summary>
        public static SignDataResult SignData(byte[] toBeSignedBytes, string registryKey)
        {
            SignDataResult returnValue = new SignDataResult();
            try
            {
                // SignatureBytes is assigned before Success, so on failure it keeps its default
                // and only the error fields are set.
                returnValue.SignatureBytes= DeviceInfo.SignDataBytes(toBeSignedBytes, registryKey);
                returnValue.ResultCode = ResultCodes.Success;
            }
            catch (Exception ex)
            {
                // This single catch also takes every Pkcs11Exception, so PIN and device errors
                // from signing reach the caller only as raw exception text, without the Turkish
                // messages the lookups use.
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = ex.ToString();
            }

            return returnValue;
        }

        /// <summary>
        /// Overload that picks the device from NSignatureSettings, with error handling that matches
        /// the registry-key overload.
        /// </summary>
        public static SignDataResult SignData(byte[] toBeSignedBytes, NSignatureSettings signatureSettings)
        {
            SignDataResult returnValue = new SignDataResult();
            try
            {
                returnValue.SignatureBytes= DeviceInfo.SignDataBytes(toBeSignedBytes, signatureSettings);
                returnValue.ResultCode = ResultCodes.Success;
            }
            catch (Exception ex)
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Loads the PKCS#11 module at path only to read its general info. Any exception, such as a
        /// missing file or a failing call, yields null, so callers must check for null instead of
        /// reading a ResultCode.
        /// </summary>
        public static NLibrary GetLibraryInfo(string path)
        {
            try
            {
                // The using block disposes the NPkcs11 wrapper even though the method returns from
                // inside it.
                using (var pkcs11 = new NPkcs11(path))
                {
                    var info=pkcs11.GetInfo();
                    // Trim strips NUL characters from both ends of each field, so "SoftLib\0\0"
                    // becomes "SoftLib". Path is the caller's argument, copied unchanged.
                    return new NLibrary
                    {
                        // tirnak arasindaki degerlerden kurtuluyor verinin sonunda \0 donduruyor
                        Description = info.LibraryDescription.Trim("\0".ToCharArray()),
                        Manufacturer = info.ManufacturerId.Trim("\0".ToCharArray()),
                        Path = path,
                        Pkcs11Version = info.CryptokiVersion.Trim("\0".ToCharArray()),
                        Version = info.LibraryVersion.Trim("\0".ToCharArray()),
                    };
                }

            }
            catch (Exception)
            {
                // Any failure is reported as null with no message, so the cause is lost.
                return null;
            }
        }

        /// <summary>
        /// Passes the library path, password and slot id to DeviceInfo.GetSlotInfo, then wraps the
        /// returned slot or the error in a GetSlotInfoResult.
        /// </summary>
        public static GetSlotInfoResult GetSlotInfo(string path, string password, int slotId)
        {
            GetSlotInfoResult returnValue = new GetSlotInfoResult();
            try
            {
                // Set before the call, as in GetDeviceInfo. A thrown exception lands in a catch
                // that resets ResultCode to Error, and Slot stays unset.
                returnValue.ResultCode = ResultCodes.Success;

                returnValue.Slot = DeviceInfo.GetSlotInfo(path, password, slotId);
            }
            catch (Pkcs11Exception ex)
            {
                returnValue.ResultCode = ResultCodes.Error;
                // This mapping differs from the device lookups. CKR_USER_TYPE_INVALID has its own
                // message, while CKR_FUNCTION_FAILED has none here and falls to the default,
                // giving ex.Message rather than the function name.
                switch (ex.RV)
                {
                    case CKR.CKR_PIN_INCORRECT:
                        returnValue.ResultMessage = "Hatalı pin";
                        break;
                    case CKR.CKR_PIN_INVALID:
                        returnValue.ResultMessage = "Pin geçersiz karakterler içermektedir.";
                        break;
                    case CKR.CKR_PIN_LOCKED:
                        returnValue.ResultMessage = "Pin kilitlendi";
                        break;
                    case CKR.CKR_PIN_EXPIRED:
                        returnValue.ResultMessage = "Pin süresi doldu";
                        break;
                    case CKR.CKR_DEVICE_ERROR:
                    case CKR.CKR_DEVICE_REMOVED:
                        returnValue.ResultMessage = "Cihaz hatası. Lütfen cihaza bağlantınız olduğunu kontrol ediniz";
                        break;
                    case CKR.CKR_USER_TYPE_INVALID:
                        returnValue.ResultMessage = "Geçersiz kullanıcı tipi";
                        break;
                    default:
                        returnValue.ResultMessage = ex.Message;
                        break;
                }
            }
            catch (ProviderDllNotFoundException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Erişim için kullanılacak kütüphane dosyası bulunamadı. Lütfen kontrol ediniz";
            }
            catch (InvalidProviderDllException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Erişim için kullanılan kütüphane hatalıdır. Lütfen kontrol ediniz";
            }
            catch (DeviceNotFoundException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Cihaza erişim yapılamadı cihazın takılı ya da erişilebilir olduğundan emin olunuz";
            }
            catch (InvalidPasswordException) // daha net mesaj dönüyoruz
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = "Hatalı şifre girişi";
            }
            catch (Exception ex)
            {
                returnValue.ResultCode = ResultCodes.Error;
                returnValue.ResultMessage = ex.ToString();
            }
            return returnValue;
        }
    }
}
