using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.MainDoc;
using EFatura.Utility;
using Xunit;
using EnvelopeType = Dorlevel.EFatura.Enums.EnvelopeType;

namespace Integrators.Tests
{
    /// <summary>The facade's e-Fatura jobs through the e-Logo integrator (module 89), and GİB's user lists it gives.</summary>
    public class ElogoTests : IntegratorFixture
    {
        [Fact]
        public void SendDocument_SendsTheEnvelopeAndGetApplicationResponseAnswersItsState()
        {
            var facade = Facade(89, sealUsage: true);
            var zip = EnvelopeZip(Invoice(Vkn, PartnerVkn), Alias, Vkn, PartnerAlias, PartnerVkn);

            Assert.Equal("ZARF(ENVELOPE) BASARIYLA ALINDI", facade.SendDocument(zip).msg);

            var answer = facade.GetApplicationResponse(Path.GetFileNameWithoutExtension(zip)).applicationResponse;
            Assert.Contains("<cbc:ResponseCode>1300</cbc:ResponseCode>", answer);
            Assert.Null(facade.GetApplicationResponse(Guid.NewGuid().ToString()));
        }

        [Fact]
        public void GetApplicationResponseInvoiceByList_WritesTheFaultOfTheStatusCallToTheEnvelope()
        {
            var envelopeId = Facade(89, sealUsage: false).AddSelfEnvelope(EnvelopeZip(Invoice(Vkn, PartnerVkn), Alias, Vkn, PartnerAlias, PartnerVkn), 1);
            var envelope = new EnvelopeParams { InstanceIdentifier = envelopeId, Inckeyno = Convert.ToInt32(Scalar("SELECT INCKEYNO FROM TBLEFATZARF WHERE ZARFID=@p0", envelopeId)) };
            // The e-Logo service of the facade, whose session the integrator no longer knows, so that the status call faults.
            var type = typeof(EnvelopeParams).Assembly.GetType("EFatura.Utility.LogoService");
            var service = Activator.CreateInstance(type, true, 89);
            type.GetProperty("SignatureSettings").SetValue(service, new EImzaRepository().Get(Environment.MachineName, Company, 1, -1));
            type.GetMethod("Logout").Invoke(service, null);

            type.GetMethod("GetApplicationResponseInvoiceByList").Invoke(service, new object[] { new List<EnvelopeParams> { envelope }, false, true });

            Assert.Equal(-1, Convert.ToInt32(Scalar("SELECT DURUM FROM TBLEFATZARF WHERE ZARFID=@p0", envelopeId)));
            Assert.Equal("Oturum bulunamadı, tekrar giriş yapınız", Scalar("SELECT ACIKLAMA FROM TBLEFATZARF WHERE ZARFID=@p0", envelopeId));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void GetApplicationResponseByList_GoesOnPastAnEnvelopeTheIntegratorHasNoAnswerFor(int belgeTip)
        {
            var facade = Facade(89, sealUsage: true);
            var unanswered = facade.AddSelfEnvelope(EnvelopeZip(Invoice(Vkn, PartnerVkn), Alias, Vkn, PartnerAlias, PartnerVkn), 1);
            var zip = EnvelopeZip(Invoice(Vkn, PartnerVkn), Alias, Vkn, PartnerAlias, PartnerVkn);
            var sent = facade.AddSelfEnvelope(zip, 1);
            facade.SendDocument(zip);
            foreach (var id in new[] { unanswered, sent })
                facade.AddEnvelopeParams(id, Convert.ToInt32(Scalar("SELECT INCKEYNO FROM TBLEFATZARF WHERE ZARFID=@p0", id)), null);

            facade.GetApplicationResponseByList(belgeTip, false, true);

            Assert.Equal(1300, Convert.ToInt32(Scalar("SELECT DURUM FROM TBLEFATZARF WHERE ZARFID=@p0", sent)));
        }

        [Fact]
        public void WrongPassword_FailsTheLoginBeforeAnythingIsSent()
        {
            var facade = Facade(89, sealUsage: true, password: "yanlis");
            var zip = EnvelopeZip(Invoice(Vkn, PartnerVkn), Alias, Vkn, PartnerAlias, PartnerVkn);

            var fault = Assert.ThrowsAny<FaultException>(() => facade.SendDocument(zip));
            Assert.Equal("Kullanıcı adı veya şifre hatalı", fault.Message);
        }

        [Fact]
        public void SendIntegratorApplicationResponse_SendsTheAnswerAloneToTheInvoicesSenderWhoStoresIt()
        {
            var facade = Facade(89, sealUsage: false);
            var response = new ApplicationResponseType
            {
                ProfileID = new ProfileIDType("TICARIFATURA"),
                ID = new IDType { Value = Guid.NewGuid().ToString() },
                SenderParty = Party(Vkn, "Dorlevel Test A.Ş."),
                ReceiverParty = Party(PartnerVkn, "Anadolu Gıda A.Ş."),
                DocumentResponse = new[] { new DocumentResponseType { Response = new ResponseType { ResponseCode = new ResponseCodeType { Value = "KABUL" } } } }
            };
            var zip = EnvelopeZip(response, Alias, Vkn, PartnerAlias, PartnerVkn, EnvelopeType.etPostboxEnvelope);

            facade.SendIntegratorApplicationResponse(zip);

            // The integrator keeps the answer (sent without its envelope) under its own UUID.
            Assert.Contains("<cbc:ResponseCode>1300</cbc:ResponseCode>", facade.GetApplicationResponse(response.UUID.Value).applicationResponse);
            // The invoice's sender downloads it, in the integrator's envelope, into its answers.
            Facade(89, sealUsage: false, PartnerPassword, PartnerUser).GetDownloadEnvelopes(0);
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM TBLEFATYANIT WHERE YANITID=@p0", response.UUID.Value)));
        }

        [Fact]
        public void GetUserList_WritesGibsUsersForTheBulkInsert()
        {
            var file = Facade(89, sealUsage: true).GetUserList();

            var users = File.ReadAllText(Path.Combine(file, "GIBUserList_EFat.txt"));
            Assert.Contains(PartnerVkn, users);
            Assert.Contains(PartnerAlias, users);
        }

        [Fact]
        public void UpdateGIBUser_AddsTheRegisteredAliasesOfTheVkn()
        {
            Scalar("DELETE FROM DORLEVEL..TBLEFATCARI WHERE IDENTIFIER=@p0", Vkn);

            Assert.True(Facade(89, sealUsage: true).UpdateGIBUser(true, Vkn, false, false));
            Assert.Equal("E", Scalar("SELECT AKTIF FROM DORLEVEL..TBLEFATCARI WHERE IDENTIFIER=@p0 AND ALIAS=@p1", Vkn, Alias));
        }
    }
}
