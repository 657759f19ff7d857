using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using EFaturaContracts;
using EFaturaContracts.Result;
using Xunit;
using static EFaturaConsole.Tests.ConsoleProcess;

namespace EFaturaConsole.Tests
{
    /// <summary>
    /// The smart-card verbs against the SoftHSM2 token.
    /// </summary>
    public class DeviceVerbsTests
    {
        private readonly Token _token = Token.Instance;

        private DeviceInfo ListWithPin()
        {
            var result = (GetDeviceInfoResult)Decode(Run("getdeviceinfobypassword", _token.Library, _token.Pin));
            Assert.True(ResultCodes.Success == result.ResultCode, result.ResultMessage);
            return result.DeviceInfo;
        }

        private string Settings(NSlot slot) => Convert.ToBase64String(Helpers.ObjectToByteArray(new NSignatureSettings
        {
            LibraryPath = _token.Library,
            Password = _token.Pin,
            SlotId = slot.SlotId,
            CertificateHandle = slot.SignerCertificates[0].HandleId,
            PrivateKeyHandle = slot.SignerPrivateKeys[0].HandleId,
            PublicKeyHandle = slot.SignerPublicKeys[0].HandleId
        }));

        [Fact]
        public void GetLibraryInfo_DescribesTheLibrary()
        {
            var library = (NLibrary)Decode(Run("getlibraryinfo", _token.Library));
            Assert.Equal("SoftHSM", library.Manufacturer);
            Assert.Equal("Implementation of PKCS11", library.Description);
            Assert.Equal("2.40", library.Pkcs11Version);
            Assert.Equal(_token.Library, library.Path);
        }

        [Fact]
        public void GetDeviceInfoByPassword_WithTheRightPin_ListsTheTokensCertificateAndKeyPair()
        {
            var slot = ListWithPin().Slots.Single();
            Assert.Equal(_token.Slot, slot.SlotId);
            Assert.Equal("Dorlevel Test", slot.Token.Label);

            var certificate = slot.SignerCertificates.Single().SignerCertificate;
            Assert.Equal("Dorlevel Test Signer", certificate.GetNameInfo(X509NameType.SimpleName, false));
            var modulus = certificate.GetRSAPublicKey().ExportParameters(false).Modulus;
            Assert.Equal(modulus, slot.SignerPrivateKeys.Single().RsaParameters.Modulus);
            Assert.Equal(modulus, slot.SignerPublicKeys.Single().RsaParameters.Modulus);
            Assert.Equal("Dorlevel Test Key", slot.SignerPrivateKeys[0].Label);
        }

        [Fact]
        public void GetDeviceInfoByPassword_RefusesAWrongPinAndWithoutOneListsSlotsOnly()
        {
            var wrong = (GetDeviceInfoResult)Decode(Run("getdeviceinfobypassword", _token.Library, "9999"));
            Assert.Equal(ResultCodes.Error, wrong.ResultCode);
            Assert.Equal("Hatalı pin", wrong.ResultMessage);

            var slot = ((GetDeviceInfoResult)Decode(Run("getdeviceinfobypassword", _token.Library))).DeviceInfo.Slots.Single();
            Assert.Equal("Dorlevel Test", slot.Token.Label);
            Assert.Null(slot.SignerCertificates);
        }

        [Theory]
        [InlineData("/nonexistent/libpkcs11.so", "Erişim için kullanılacak kütüphane dosyası bulunamadı. Lütfen kontrol ediniz")]
        [InlineData("Data/invoice.xml", "Erişim için kullanılan kütüphane hatalıdır. Lütfen kontrol ediniz")]
        public void GetDeviceInfoByPassword_TellsAMissingLibraryFromAnInvalidOne(string library, string message)
        {
            var result = (GetDeviceInfoResult)Decode(Run("getdeviceinfobypassword", library, _token.Pin));
            Assert.Equal(ResultCodes.Error, result.ResultCode);
            Assert.Equal(message, result.ResultMessage);
        }

        [Fact]
        public void GetSlotInfo_ListsTheSlotsObjectsAndRefusesAnUnknownSlot()
        {
            var result = (GetSlotInfoResult)Decode(Run("getslotInfo", _token.Library, _token.Pin, _token.Slot.ToString()));
            Assert.Equal(ResultCodes.Success, result.ResultCode);
            Assert.Equal("Dorlevel Test Certificate", result.Slot.SignerCertificates.Single().Label);
            Assert.Single(result.Slot.SignerPrivateKeys);

            var unknown = (GetSlotInfoResult)Decode(Run("getslotInfo", _token.Library, _token.Pin, "1"));
            Assert.Equal("Cihaza erişim yapılamadı cihazın takılı ya da erişilebilir olduğundan emin olunuz", unknown.ResultMessage);
        }

        [Fact]
        public void GetDeviceInfo_WithTheStoredHandles_FindsTheSameObjectsInANewProcess()
        {
            var listed = ListWithPin().Slots.Single();
            var result = (GetDeviceInfoResult)Decode(Run("getdeviceinfo", Settings(listed)));
            Assert.True(ResultCodes.Success == result.ResultCode, result.ResultMessage);
            var slot = result.DeviceInfo.Slots.Single();
            Assert.Equal(listed.SignerCertificates[0].SignerCertificate.Thumbprint, slot.SignerCertificates.Single().SignerCertificate.Thumbprint);
            Assert.Equal(listed.SignerPrivateKeys[0].HandleId, slot.SignerPrivateKeys.Single().HandleId);
        }

        [Fact]
        public void SignData_SignsTheDigestSoThatTheCertificateVerifiesIt()
        {
            var slot = ListWithPin().Slots.Single();
            var document = System.Text.Encoding.UTF8.GetBytes("<Invoice>GIB2024000000001</Invoice>");
            var digest = SHA256.Create().ComputeHash(document);

            var result = (SignDataResult)Decode(Run("signdata", Convert.ToBase64String(digest), Settings(slot)));
            Assert.True(ResultCodes.Success == result.ResultCode, result.ResultMessage);
            var publicKey = slot.SignerCertificates[0].SignerCertificate.GetRSAPublicKey();
            Assert.True(publicKey.VerifyData(document, result.SignatureBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            document[0] ^= 1;
            Assert.False(publicKey.VerifyData(document, result.SignatureBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }
    }
}
