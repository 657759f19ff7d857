using System.IO;
using Dorlevel.EFatura.Envelope;
using Xunit;

namespace Integrators.Tests
{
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
        }
    }
}
