using System;
using System.IO;
using System.ServiceModel;
using Xunit;

namespace Integrators.Tests
{
    /// <summary>
    /// The jobs every integrator module offers, through the facade: 90 Cybersoft, 91 Veriban, 93 Vakıfbank (invoices
    /// only: no seal), 94 Welveto, 95 Isis, and 89 e-Logo for receiving.
    /// </summary>
    public class IntegratorTests : IntegratorFixture
    {
        /// <summary>The envelope sent as the ERP client sends it: kept among its envelopes first; then its state.</summary>
        static string SendAndAskItsState(int module, bool sealUsage, string zip, string expected)
        {
            var facade = Facade(module, sealUsage);
            var envelopeId = facade.AddSelfEnvelope(zip, 1);
            Assert.Equal(expected, facade.SendDocument(zip, PartnerAlias).msg);
            string code = null, description = null;
            var inckeyno = Convert.ToInt32(Scalar("SELECT INCKEYNO FROM TBLEFATZARF WHERE ZARFID=@p0", envelopeId));
            Facade(module, sealUsage).GetApplicationResponseEnvelope(envelopeId, inckeyno, false, ref code, ref description);
            return code;
        }

        [Theory]
        [InlineData(90, true)]
        [InlineData(91, true)]
        [InlineData(94, true)]
        [InlineData(95, true)]
        public void SendDocument_ThenTheEnvelopesSystemResponseGivesItsState(int module, bool sealUsage)
        {
            var zip = EnvelopeZip(Invoice(Vkn, PartnerVkn), Alias, Vkn, PartnerAlias, PartnerVkn);

            Assert.Equal("1300", SendAndAskItsState(module, sealUsage, zip, "ZARF(ENVELOPE) BASARIYLA ALINDI"));
        }

        [Fact]
        public void Vakifbank_SendsInvoicesOnlyAndAnswersTheirState()
        {
            var zip = EnvelopeZip(Invoice(Vkn, PartnerVkn), Alias, Vkn, PartnerAlias, PartnerVkn);
            Assert.Throws<Exception>(() => Facade(93, sealUsage: true).SendDocument(zip));

            Assert.Equal("1300", SendAndAskItsState(93, false, zip, "ZARF(INVOICE) BASARIYLA ALINDI"));
        }

        [Theory]
        [InlineData(90)]
        [InlineData(91)]
        [InlineData(93)]
        [InlineData(94)]
        [InlineData(95)]
        public void WrongPassword_IsRefusedAtLogin(int module)
        {
            var facade = Facade(module, sealUsage: module != 93, password: "yanlis");
            Assert.ThrowsAny<FaultException>(() => facade.SendDocument(EnvelopeZip(Invoice(Vkn, PartnerVkn), Alias, Vkn, PartnerAlias, PartnerVkn), PartnerAlias));
        }

        [Theory]
        [InlineData(89, true)]
        [InlineData(90, true)]
        [InlineData(91, true)]
        [InlineData(93, false)]
        [InlineData(94, true)]
        [InlineData(95, true)]
        public void ADocumentSentToTheCompany_IsReceivedIntoItsEnvelopes(int module, bool sealUsage)
        {
            var zip = EnvelopeZip(Invoice(PartnerVkn, Vkn), PartnerAlias, PartnerVkn, Alias, Vkn);
            Facade(module, sealUsage, PartnerPassword, PartnerUser).SendDocument(zip, Alias);

            var facade = Facade(module, sealUsage);
            string code = null, description = null;
            if (module == 89 || module == 94)
                facade.GetDownloadEnvelopes(0);
            else
                facade.GetApplicationResponseEnvelope("", -1, true, ref code, ref description);

            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM TBLEFATZARF WHERE ZARFID=@p0", Path.GetFileNameWithoutExtension(zip))));
        }
    }
}
