/*
 * Carries a login call's encrypted Auth text, language, company and device, and decrypts Auth into
 * an AuthInfo the first time the AuthInfo property is read. The result is cached in _authInfo, so
 * later reads return it unchanged even if Auth, Company or Lang are set again; with no Auth text
 * the getter returns null and caches nothing.
 */
using TalroVia.Helpers;

#nullable disable

namespace TalroVia.Models
{
    using System;
    using System.Text.Json.Serialization;

    public class LoginRequest
    {
        AuthInfo _authInfo;

        public string Auth { get; set; }

        /// <summary>
        /// Uygulamanın dili
        /// </summary>
        public string Lang { get; set; }

        /// <summary>
        /// Uygulamaya bağlanılacak firma bilgisi
        /// </summary>
        public Company Company { get; set; }

        public DeviceInfo DeviceInfo { get; set; }


        internal AuthInfo AuthInfo
        {
            get
            {
                if (_authInfo.isAssigned())
                    return _authInfo;

                if (Auth.isAssigned())
                {
                    bool ok = LogoCrypt.DecryptKey(Auth, LogoCrypt.MobileErpLoginInfoSecretKey, out string decryptedKey);

                    // A failed decryption and a failed deserialization each throw a plain
                    // Exception with its own fixed message.
                    if (ok)
                    {
                        try
                        {
                            _authInfo = NtMblJSonSerializer<AuthInfo>.DeSerialize(decryptedKey);
                            // The request's Company replaces the decrypted one only when set,
                            // while Lang is always copied, even when null.
                            if (this.Company.isAssigned())
                                _authInfo.Company = this.Company;
                            _authInfo.Lang = Lang;
                            return _authInfo;
                        }
                        catch (Exception)
                        {
                            throw new Exception("Kullanıcı Adı-Şifre bilgi formatı hatası");
                        }
                    }
                    else
                    {
                        throw new Exception("İstek güvenilir bir uygulamadan gelmiyor");
                    }
                }
                return null;
            }
        }
    }
}
