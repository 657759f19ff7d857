using System;
using System.IO;
using System.Linq;
using Dorlevel.EFatura;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using Dorlevel.EFatura.WebService.Wcf;
using Xunit;
using static Dorlevel.Tests.GibJobs;

namespace Dorlevel.Tests
{
    /// <summary>
    /// EFaturaFacade's GİB jobs as the ERP client calls them (module GİB), against the GİB stand-in, the hosted web service
    /// and the company database; and InternalService, which queries GİB for the envelopes sent.
    /// </summary>
    public class FacadeGibTests
    {
        public FacadeGibTests()
        {
            // What setting RegistryKey does for the ERP client: the company database.
            BaseRepository.Configure(ConnectionString, "", ProviderType.SystemDataSqlClient);
        }

        [Fact]
        public void SendDocument_GoesThroughGibToTheReceiverWhoseSystemResponseEndsIt()
        {
            var zip = EnvelopeZip(TradingPartner, Company, out var invoice);
            var id = Path.GetFileNameWithoutExtension(zip);
            var facade = new EFaturaFacade { ModuleId = 86 };

            Assert.Equal("ZARF BASARIYLA ALINDI", facade.SendDocument(zip).msg);

            // GİB delivers it to this company's web service, which keeps the invoice and answers with a system response.
            Assert.True(Eventually(() => GibStatus(id) == 1300));
            Assert.Equal(invoice.ID.Value, Scalar("SELECT GIB_FATIRS_NO FROM TBLEFATURA WHERE ZARFID=@p0", id));
            string code = null, description = null;
            facade.GetApplicationResponseEnvelope(id, 0, false, ref code, ref description);
            Assert.Equal(("1300", "BASARIYLA TAMAMLANDI"), (code, description));
            var system = (StandardBusinessDocument)Serialization.DeSerializeObject(facade.GetApplicationResponse(id).applicationResponse, typeof(StandardBusinessDocument));
            Assert.Equal(id, ((ApplicationResponseType)system.Package.ParseElements().Single()).GetReferenceId());
            Assert.ThrowsAny<Exception>(() => facade.GetApplicationResponse(Guid.NewGuid().ToString()));
        }
    }
}
