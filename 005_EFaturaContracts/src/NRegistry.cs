namespace EFaturaContracts
{
    using EFaturaContracts.Result;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    public class NRegistry
    {
        #region Private Variables

        /// <summary>
        /// Zorunlu Versiyonlar  Sırasına Bakar
        /// </summary>
        private static string[] _versionList = new string[] { "7.0", "8.0", "9.0" };

        private const string DorlevelKey = @"Software\Dorlevel\";
        private const string SqlConStrTemp = @"data source={0};initial catalog={1};user id={2};password={3}";
        private const string OraConStrTemp = @"Data Source={0};User ID={1};Password={2}";

        #endregion

        /// <summary>
        /// Temelset Kurulum parametrelerini tutan Registry değerlerini okuyan fonksiyon
        /// </summary>
        /// <returns>GetTemelsetInfoResult</returns>
        public static GetTemelsetInfoResult GetTemelsetInfo()
        {
            try
            {
                NRegistryInfo registryInfo = new NRegistryInfo();
                //Registry anahtarını Dorlevel'e ait dizin adının Substring'ini barındıran anahtarda arar
                var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem == true ? RegistryView.Registry64 : RegistryView.Default);
                var dorlevelKey = hklm.OpenSubKey(DorlevelKey);

                if (dorlevelKey != null)
                {
                    var versionKeys = dorlevelKey.GetSubKeyNames().Where(t => _versionList.Contains(t)).OrderByDescending(t => t).ToArray();

                    if (!versionKeys.Any())
                        return null;

                    var versionKey = dorlevelKey.OpenSubKey(versionKeys.First());

                    ///Netsise ait bilgiler Registry'de bulundu 
                    if (versionKey != null)
                    {
                        var rootDizin = versionKey.GetValue("KokDizin").ToString();

                        try
                        {
                            if (rootDizin.Length > 2)
                            {
                                if (rootDizin[1] == ':')
                                {
                                    var drive = rootDizin[0];

                                    if ((drive >= 'a' && drive <= 'z') || (drive >= 'A' && drive <= 'Z'))
                                    {
                                        RegistryKey localUserNetworkPaths = Registry.CurrentUser.OpenSubKey("Network");

                                        if (localUserNetworkPaths != null)
                                        {
                                            var driveKeys = localUserNetworkPaths.GetSubKeyNames();
                                            foreach (var sub in driveKeys)
                                            {
                                                var keyPath = localUserNetworkPaths.OpenSubKey(sub);

                                                if (keyPath != null && drive.ToString().Equals(sub, StringComparison.InvariantCultureIgnoreCase))
                                                {
                                                    var remotePath = keyPath.GetValue("RemotePath", string.Empty);
                                                    rootDizin = rootDizin.Replace($"{drive}:", remotePath.ToString());
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // ignored
                        }

                        var ssoAddr = versionKey.GetValue("Sso").ToString();
                        var vtGuvenlikFilePath = string.Format("{0}\\{1}", rootDizin, @"VTGuvenlik\DBSecur.Key");
                        var exits = System.IO.File.Exists(vtGuvenlikFilePath);
                        var ticari = versionKey.OpenSubKey("Ticari");

                        if (ticari == null)
                            return null;
                        //Tüm bilgiler NRegistryInfo classının içine atılıyor
                        registryInfo.Version = versionKeys.First();
                        registryInfo.RootDirectory = rootDizin;
                        registryInfo.SsoServiceAddr = ssoAddr;

                        registryInfo.DatabaseUser = ticari.GetValue("VeriTabaniKullanicisi").ToString();
                        registryInfo.DatabaseType = ticari.GetValue("VeriTabaniTipi").ToString();
                        registryInfo.DatabaseServer = ticari.GetValue("VeriTabaniSunucusu").ToString();
                        registryInfo.DatabaseName = ticari.GetValue("VeriTabaniAdi").ToString();
                        registryInfo.ProgramDirectory = ticari.GetValue("ProgramDizini").ToString();
                        registryInfo.DatabasePassword = exits ? GetPassword(vtGuvenlikFilePath, registryInfo.DatabaseUser, 0) : ticari.GetValue("VeriTabaniSifresi").ToString();

                        registryInfo.ConnectionString = registryInfo.DatabaseType.Equals("MSSQL", StringComparison.InvariantCultureIgnoreCase) ? string.Format(SqlConStrTemp, registryInfo.DatabaseServer, registryInfo.DatabaseName, registryInfo.DatabaseUser, registryInfo.DatabasePassword) : string.Format(OraConStrTemp, registryInfo.DatabaseServer, registryInfo.DatabaseUser, registryInfo.DatabasePassword);

                        registryInfo.EFaturaRegistryInfos = GetEFaturaRegistryInfos(dorlevelKey);
                    }
                    else
                        return null;
                }

                return new GetTemelsetInfoResult
                {
                    ResultCode = ResultCodes.Success,
                    RegistryInfo = registryInfo
                };
            }
            catch (Exception ex)
            {
                return new GetTemelsetInfoResult
                {
                    ResultCode = ResultCodes.Error,
                    ResultMessage = ex.ToString()
                };
            }
        }

        /// <summary>
        /// EFatura Bilgilerine ait Registry değerlerini save eden fonksiyon.
        /// CurrentUser ve LocalMachine kısımlarına save eder.Biri save edemezse diğerine save eder.
        /// Save edildiğinde 0 Döndürür.
        /// </summary>
        /// <param name="registryInfo">NEFaturaRegistryInfo save edilecek bilgileri NEFaturaRegistryInfo tipinden parametre olarak alır.</param>
        /// <returns>BaseResult Save edilip edilmediğini bildiren fonksiyon. ResultCode Success</returns>
        public static BaseResult SaveEFaturaInfo(NEFaturaRegistryInfo registryInfo)
        {
            var resultLocalMachine = SaveRegistry(registryInfo, RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem == true ? RegistryView.Registry64 : RegistryView.Default));
            var resultCurrentUser = SaveRegistry(registryInfo, Registry.CurrentUser);

            if (resultLocalMachine.ResultCode == ResultCodes.Success || resultCurrentUser.ResultCode == ResultCodes.Success)
                return new BaseResult { ResultCode = ResultCodes.Success };

            return resultLocalMachine;
        }

        /// <summary>
        /// EFatura Bilgilerine ait Registry değerlerinde save edecek kısmı belirleyip değerleri save eder. 
        /// </summary>
        /// <param name="registryInfo">NEFaturaRegistryInfo Save Edilecek bilgileri NEFaturaRegistryInfo tipinden parametre olarak alır</param>
        /// <param name="localKey">RegistryKey CurrentUser ve LocalMachine arasında tercih edilip değer işlemi yapabilmesini sağlamak için eklendi</param>
        /// <returns>BaseResult Save edilip edilmediğini bildiren fonksiyon. ResultCode Success</returns>
        private static BaseResult SaveRegistry(NEFaturaRegistryInfo registryInfo, RegistryKey localKey)
        {
            try
            {
                var dorlevelKey = localKey.OpenSubKey(DorlevelKey, true);

                if (dorlevelKey == null)
                    return new BaseResult { ResultCode = ResultCodes.Error, ResultMessage = "Dorlevel Registry Key bulunamadı" };

                var subKeys = dorlevelKey.GetSubKeyNames().Where(t => t.Equals("EFatura", StringComparison.InvariantCultureIgnoreCase));
                RegistryKey efaturaKey;
                if (!subKeys.Any())
                    efaturaKey = dorlevelKey.CreateSubKey("EFatura", RegistryKeyPermissionCheck.ReadWriteSubTree);//EFatura Registry Key
                else
                    efaturaKey = dorlevelKey.OpenSubKey("EFatura", RegistryKeyPermissionCheck.ReadWriteSubTree);

                if (efaturaKey == null)
                    return new BaseResult { ResultCode = ResultCodes.Error, ResultMessage = "EFatura Registry Key bulunamadı" };

                if (efaturaKey.GetSubKeyNames().Any(t => t.Equals(registryInfo.Label, StringComparison.InvariantCultureIgnoreCase)))
                {
                    var dataIsletme = efaturaKey.OpenSubKey(registryInfo.Label, true);//Data_Isletme Registry Key

                    if (dataIsletme == null)
                        return new BaseResult { ResultCode = ResultCodes.Error, ResultMessage = "Data_Isletme Registry Key bulunamadı" };

                    dataIsletme.SetValue("CertificateHandle", registryInfo.CertificateHandle);
                    dataIsletme.SetValue("PrivateKeyHandle", registryInfo.PrivateKeyHandle);
                    dataIsletme.SetValue("LibraryPath", registryInfo.LibraryPath);
                    dataIsletme.SetValue("Password", registryInfo.Password);
                    dataIsletme.SetValue("SlotId", registryInfo.SlotId);
                    dataIsletme.SetValue("Test", registryInfo.Test ? 1 : 0, RegistryValueKind.DWord);
                    dataIsletme.SetValue("PublicKeyHandle", registryInfo.PublicKeyHandle);
                    dataIsletme.SetValue("IntegratorUser", registryInfo.IntegratorUser ?? string.Empty);
                    dataIsletme.SetValue("IntegratorPassword", registryInfo.IntegratorPassword ?? string.Empty);
                    dataIsletme.SetValue("IntegratorVersion", registryInfo.IntegratorVersion ?? string.Empty);
                    dataIsletme.SetValue("SealUsage", registryInfo.SealUsage ? 1 : 0, RegistryValueKind.DWord);
                }
                else
                {
                    var dataIsletme = efaturaKey.CreateSubKey(registryInfo.Label, RegistryKeyPermissionCheck.ReadWriteSubTree);

                    if (dataIsletme == null)
                        return new BaseResult { ResultCode = ResultCodes.Error, ResultMessage = "Dorlevel Registry Key bulunamadı" };

                    dataIsletme.SetValue("CertificateHandle", registryInfo.CertificateHandle);
                    dataIsletme.SetValue("PrivateKeyHandle", registryInfo.PrivateKeyHandle);
                    dataIsletme.SetValue("LibraryPath", registryInfo.LibraryPath);
                    dataIsletme.SetValue("Password", registryInfo.Password);
                    dataIsletme.SetValue("SlotId", registryInfo.SlotId);
                    dataIsletme.SetValue("Test", registryInfo.Test ? 1 : 0, RegistryValueKind.DWord);
                    dataIsletme.SetValue("PublicKeyHandle", registryInfo.PublicKeyHandle);
                    dataIsletme.SetValue("IntegratorUser", registryInfo.IntegratorUser ?? string.Empty);
                    dataIsletme.SetValue("IntegratorPassword", registryInfo.IntegratorPassword ?? string.Empty);
                    dataIsletme.SetValue("IntegratorVersion", registryInfo.IntegratorVersion ?? string.Empty);
                    dataIsletme.SetValue("SealUsage", registryInfo.SealUsage ? 1 : 0, RegistryValueKind.DWord);
                }

                return new BaseResult { ResultCode = ResultCodes.Success };
            }
            catch (Exception ex)
            {
                return new BaseResult { ResultCode = ResultCodes.Error, ResultMessage = ex.ToString() };
            }
        }

        /// <summary>
        /// EFatura infolarını tutan registry datalarını okur.
        /// </summary>
        /// <param name="dorlevelRootKey">RegistryKey Daha sonra LocalMachine veya currentUser kısmını seçip geriye bu koda gelebilmek için Dorlevel Key'ini tutan değişken</param>
        /// <returns>NEFaturaRegistryInfo Registry'de bulunup döndürülmek için hazırlanmış liste</returns>
        public static List<NEFaturaRegistryInfo> GetEFaturaRegistryInfos(RegistryKey dorlevelRootKey)
        {
            var infos = new List<NEFaturaRegistryInfo>();

            var eFaturaKeys = dorlevelRootKey.GetSubKeyNames().Where(t => t.Equals("EFatura", StringComparison.InvariantCultureIgnoreCase));

            if (!eFaturaKeys.Any())
                return infos;

            var efatura = dorlevelRootKey.OpenSubKey("EFatura");
            if (efatura == null)
                return infos;

            foreach (var sub in efatura.GetSubKeyNames())
            {
                var key = efatura.OpenSubKey(sub);

                if (key == null)
                    continue;

                int.TryParse(key.GetValue("CertificateHandle", "0").ToString(), out int certificateHandle);
                int.TryParse(key.GetValue("PrivateKeyHandle", "0").ToString(), out int privateKeyHandle);
                int.TryParse(key.GetValue("PublicKeyHandle", "0").ToString(), out int publicKeyHandle);
                int.TryParse(key.GetValue("Test", "0").ToString(), out int isTest);
                int.TryParse(key.GetValue("SlotId", "0").ToString(), out int slotId);
                int.TryParse(key.GetValue("SealUsage", "1").ToString(), out int withSealUsage);

                var info = new NEFaturaRegistryInfo
                {
                    CertificateHandle = certificateHandle,
                    PrivateKeyHandle = privateKeyHandle,
                    PublicKeyHandle = publicKeyHandle,
                    Test = isTest == 1,
                    Label = sub,
                    SlotId = slotId,
                    Password = NCipherUtility.Decrypt<AesManaged>(key.GetValue("Password", null).ToString()),
                    LibraryPath = key.GetValue("LibraryPath", "0").ToString(),
                    IntegratorPassword = key.GetValue("IntegratorPassword", null) == null ? string.Empty : NCipherUtility.Decrypt<AesManaged>(key.GetValue("IntegratorPassword", null).ToString()),
                    IntegratorUser = key.GetValue("IntegratorUser", string.Empty).ToString(),
                    IntegratorVersion = key.GetValue("IntegratorVersion", string.Empty).ToString(),
                    SealUsage = withSealUsage == 1
                };

                infos.Add(info);
            }

            return infos;
        }

        /// <summary>
        /// EFatura infolarını tutan registry datalarını okur.
        /// </summary>
        /// <param name="efaturaSettingsKey">RegistryKey Bulunacak EFatura keyini tutan String</param>
        /// <returns>NEFaturaRegistryInfo LocalMachine Registry'sinde EFatura Registry'den birincisini alıp döndürür.</returns>
        public static NEFaturaRegistryInfo GetEFaturaRegistryInfo(string efaturaSettingsKey)
        {
            try
            {
                return GetRegistryInfo(efaturaSettingsKey, RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem == true ? RegistryView.Registry64 : RegistryView.Default));
            }
            catch
            {
                return GetRegistryInfo(efaturaSettingsKey, Registry.CurrentUser);
            }
        }

        /// <summary>
        /// EFatura infolarını tutan registry datalarını okur.
        /// </summary>
        /// <param name="efaturaSettingsKey">String Bulunacak EFatura keyini tutan String</param>
        /// <param name="localKey">RegistryKey CurrentUser veya LocalMachine registry key'ini tutan değişken</param>
        /// <returns>NEFaturaRegistryInfo EFatura Registry'den gelen ilk değeri geri döndürür.</returns>
        private static NEFaturaRegistryInfo GetRegistryInfo(string efaturaSettingsKey, RegistryKey localKey)
        {
            List<NEFaturaRegistryInfo> infos = new List<NEFaturaRegistryInfo>();

            var dorlevelRootKey = localKey.OpenSubKey(DorlevelKey);

            if (dorlevelRootKey == null)
                throw new Exception("Dorlevel Registry Key bulunamadı");

            var subKeys = dorlevelRootKey.GetSubKeyNames().Where(t => t.Equals("EFatura", StringComparison.InvariantCultureIgnoreCase));
            if (!subKeys.Any())
                throw new Exception("Dorlevel EFatura Registry Key bulunamadı");

            var eFatura = dorlevelRootKey.OpenSubKey("EFatura");

            if (eFatura == null)
                throw new Exception("Dorlevel EFatura Data_Isletme Registry Key bulunamadı");

            foreach (var efaturaKeyName in eFatura.GetSubKeyNames().Where(t => t.Equals(efaturaSettingsKey, StringComparison.InvariantCultureIgnoreCase)))
            {
                var key = eFatura.OpenSubKey(efaturaKeyName);

                if (key == null)
                    continue;

                int.TryParse(key.GetValue("CertificateHandle", "0").ToString(), out int certificateHandle);
                int.TryParse(key.GetValue("PrivateKeyHandle", "0").ToString(), out int privateKeyHandle);
                int.TryParse(key.GetValue("SlotId", "0").ToString(), out int slotId);
                int.TryParse(key.GetValue("PublicKeyHandle", "0").ToString(), out int publicKeyHandle);
                int.TryParse(key.GetValue("Test", "0").ToString(), out int isTest);
                int.TryParse(key.GetValue("SealUsage", "1").ToString(), out int withSealUsage);

                var info = new NEFaturaRegistryInfo
                {
                    CertificateHandle = certificateHandle,
                    PrivateKeyHandle = privateKeyHandle,
                    PublicKeyHandle = publicKeyHandle,
                    Test = isTest == 1,
                    Label = efaturaKeyName,
                    SlotId = slotId,
                    Password = NCipherUtility.Decrypt<AesManaged>(key.GetValue("Password", null).ToString()),
                    LibraryPath = key.GetValue("LibraryPath", "0").ToString(),
                    IntegratorPassword = key.GetValue("IntegratorPassword", null) == null ? string.Empty : NCipherUtility.Decrypt<AesManaged>(key.GetValue("IntegratorPassword", null).ToString()),
                    IntegratorUser = key.GetValue("IntegratorUser", string.Empty).ToString(),
                    IntegratorVersion = key.GetValue("IntegratorVersion", string.Empty).ToString(),
                    SealUsage = withSealUsage == 1
                };

                infos.Add(info);
            }

            return infos.Count == 0 ? null : infos.First();
        }

        /// <summary>
        /// EFatura registrylerini silen fonksiyon
        /// </summary>
        /// <param name="efaturaSettingsKey">String Bulunacak EFatura keyini tutan String</param>
        /// <returns>BaseResult Registry'yi Silip silmediğini belirten fonksiyon ResultCode Success olursa silmiştir</returns>
        public static BaseResult DeleteSetting(string efaturaSettingsKey)
        {
            try
            {
                DeleteRegistrySetting(efaturaSettingsKey, RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem == true ? RegistryView.Registry64 : RegistryView.Default));
            }
            catch
            {
                //ignored
            }

            return DeleteRegistrySetting(efaturaSettingsKey, Registry.CurrentUser);
        }

        /// <summary>
        /// EFatura registrylerinde silecek kısmı belirleyip silen fonkisyon
        /// </summary>
        /// <param name="efaturaSettingsKey">String Bulunacak EFatura keyini tutan String</param>
        /// <param name="localKey">RegistryKey CurrentUser veya LocalMachine registry key'ini tutan değişken</param>
        /// <returns>BaseResult Registry'yi Silip silmediğini belirten fonksiyon ResultCode Success olursa silmiştir</returns>
        private static BaseResult DeleteRegistrySetting(string efaturaSettingsKey, RegistryKey localKey)
        {
            try
            {
                var dorlevelKey = localKey.OpenSubKey(DorlevelKey, true);

                if (dorlevelKey == null)
                    return new BaseResult { ResultCode = ResultCodes.Error, ResultMessage = "Dorlevel Registry Key bulunamadı" };

                var subKeys = dorlevelKey.GetSubKeyNames().Where(t => t.Equals("EFatura", StringComparison.InvariantCultureIgnoreCase));
                var efaturaKey = dorlevelKey.OpenSubKey("EFatura", RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (efaturaKey == null)
                {
                    return new BaseResult { ResultCode = ResultCodes.Error, ResultMessage = "EFatura Registry Key bulunamadı" };
                }

                if (efaturaKey.GetSubKeyNames().Any(t => t.Equals(efaturaSettingsKey, StringComparison.InvariantCultureIgnoreCase)))
                    efaturaKey.DeleteSubKey(efaturaSettingsKey);
                else
                    return new BaseResult { ResultCode = ResultCodes.Error, ResultMessage = $"{efaturaSettingsKey} Registry Key bulunamadı" };

                return new BaseResult { ResultCode = ResultCodes.Success };
            }
            catch (Exception ex)
            {
                return new BaseResult { ResultCode = ResultCodes.Error, ResultMessage = ex.ToString() };
            }
        }

        /// <summary>
        /// vtGuvenlikFilePath parametresine göre dosyayı okuyup password'ü geri döndüren fonksiyon
        /// </summary>
        /// <param name="vtGuvenlikFilePath">String VTGuvenlik bilgilerini tutan dosya yolu</param>
        /// <param name="dbUser">String Veritabanı kullanıcı adı</param>
        /// <param name="vtGuvenlikIndex">int Default olarak 0 gönderilir.</param>
        /// <returns>String Dosyada bulunan şifre</returns>
        private static string GetPassword(string vtGuvenlikFilePath, string dbUser, int vtGuvenlikIndex)
        {
            var data = System.IO.File.ReadAllText(vtGuvenlikFilePath);
            var startIndex = 39 * vtGuvenlikIndex;
            var encPassword = data.Substring(startIndex, 39).Replace("&", "");
            MD5 md5 = MD5.Create();
            string dbPassword = string.Format("{0}_DBLoginSec_{1}", dbUser, encPassword);
            dbPassword = dbPassword.ToUpper(CultureInfo.InvariantCulture);

            byte[] hashArray = md5.ComputeHash(Encoding.ASCII.GetBytes(dbPassword));

            StringBuilder hash = new StringBuilder();
            for (int i = 0; i < hashArray.Length; i++)
            {
                hash.Append(hashArray[i].ToString("X2"));
            }

            string result = hash.ToString();

            StringBuilder stringResult = new StringBuilder();
            int tmpIndex;

            if (int.TryParse(result[0].ToString(), out tmpIndex))
            {
                result = result.Remove(0, 1);
                char[] newChars = Encoding.ASCII.GetChars(new byte[] { Convert.ToByte(tmpIndex + 65) });

                result = result.Insert(0, newChars[0].ToString());
            }

            for (int i = 0; i < result.Length / 2; i++)
            {
                stringResult.Append(i % 2 == 0 ? result[i] : result[result.Length - 1 - (i + 1)]);
            }

            return stringResult.ToString();
        }
    }
}
