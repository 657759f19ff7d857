using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using EFaturaContracts;
using EFaturaContracts.Result;
using Microsoft.Win32;
using Xunit;
using static EFaturaConsole.Tests.ConsoleProcess;

namespace EFaturaConsole.Tests
{
    /// <summary>
    /// The library's own path to the token (EFaturaContracts in-process): signature settings saved in
    /// the registry with the PIN encrypted, as the installer saves them.
    /// </summary>
    public class RegistrySettingsTests
    {
        [Fact]
        public void DeviceInfoAndSignData_UseTheSettingsSavedInTheRegistryWithTheEncryptedPin()
        {
            var token = Token.Instance;
            var slot = ((GetDeviceInfoResult)Decode(Run("getdeviceinfobypassword", token.Library, token.Pin))).DeviceInfo.Slots.Single();
            Environment.SetEnvironmentVariable("SOFTHSM2_CONF", token.Conf);
            Registry.CurrentUser.CreateSubKey(@"Software\Dorlevel");
            var label = "Test" + Guid.NewGuid().ToString("N");
            var encryptedPin = NCipherUtility.Encrypt<AesManaged>(token.Pin);
            Assert.NotEqual(encryptedPin, NCipherUtility.Encrypt<AesManaged>(token.Pin));

            Assert.Equal(ResultCodes.Success, NRegistry.SaveEFaturaInfo(new NEFaturaRegistryInfo
            {
                Label = label, LibraryPath = token.Library, Password = encryptedPin, SlotId = slot.SlotId,
                CertificateHandle = slot.SignerCertificates[0].HandleId,
                PrivateKeyHandle = slot.SignerPrivateKeys[0].HandleId,
                PublicKeyHandle = slot.SignerPublicKeys[0].HandleId
            }).ResultCode);
            try
            {
                Assert.Equal(token.Pin, NRegistry.GetEFaturaRegistryInfo(label).Password);
                var result = NDevice.GetDeviceInfoUsingRegistry(label);
                Assert.True(ResultCodes.Success == result.ResultCode, result.ResultMessage);
                var certificate = result.DeviceInfo.Slots.Single().SignerCertificates.Single().SignerCertificate;

                var document = new byte[] { 1, 2, 3 };
                var signature = NDevice.SignData(SHA256.Create().ComputeHash(document), label);
                Assert.True(ResultCodes.Success == signature.ResultCode, signature.ResultMessage);
                Assert.True(certificate.GetRSAPublicKey().VerifyData(document, signature.SignatureBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
            finally
            {
                NRegistry.DeleteSetting(label);
            }
        }
    }
}
