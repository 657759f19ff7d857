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

        [Fact]
        public void ReceivedEnvelope_IsKeptAnsweredReadRecreatedDownloadedAndPreparedForResend()
        {
            var zip = EnvelopeZip(TradingPartner, Company, out var invoice);
            var id = Path.GetFileNameWithoutExtension(zip);
            var uuid = invoice.UUID.Value;
            var facade = ErpClient(85);

            facade.AddEnvelope(zip, 0, ConnectionString);
            var inckeyno = Convert.ToInt32(Scalar("SELECT INCKEYNO FROM TBLEFATZARF WHERE ZARFID=@p0 AND TIP=2", id));

            Assert.Contains(uuid, facade.GetEnvelopeXmlByZarfId(id));
            Assert.Equal(facade.GetEnvelopeXmlByZarfId(id), facade.GetEnvelopeXmlByZarfInckeyno(inckeyno));
            var invoiceXml = facade.GetInvoiceXmlByZarfIdAndUuid(id, uuid);
            Assert.Equal(invoice.ID.Value, ((InvoiceType)Serialization.DeSerializeObject(invoiceXml, typeof(InvoiceType))).ID.Value);
            Assert.Equal(invoiceXml, facade.GetInvoiceXmlByZarfInckeynoAndUuid(inckeyno, uuid));

            Assert.Equal("ZARF BASARIYLA ALINDI", facade.SendApplicationResponse(inckeyno).msg);
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT YEDEK3 FROM TBLEFATZARF WHERE INCKEYNO=@p0", inckeyno)));

            Scalar("DELETE FROM TBLEFATMAS WHERE UUID=@p0", uuid);
            facade.ReCreateMasAndKalem(inckeyno);
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM TBLEFATMAS WHERE UUID=@p0", uuid)));
            Assert.True(Convert.ToInt32(Scalar("SELECT COUNT(*) FROM TBLEFATKALEM K JOIN TBLEFATMAS M ON K.EFATMASINC=M.INCKEYNO WHERE M.UUID=@p0", uuid)) > 0);

            // The received envelopes go to the folder of TBLEFATPRM when it says so.
            var folder = Path.Combine(Path.GetTempPath(), "gibdownload-" + Guid.NewGuid());
            Scalar("UPDATE TBLEFATPRM SET PATH=@p0, ZARFSAKLA='E' WHERE SUBE_KODU=0", folder);
            facade.AddEnvelopeParams(id, inckeyno, null);
            facade.GetDownloadEnvelopes(0);
            Assert.True(Eventually(() => Directory.Exists(folder) && Directory.GetFiles(folder, id + ".zip", SearchOption.AllDirectories).Any()));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT YEDEK4 FROM TBLEFATZARF WHERE INCKEYNO=@p0", inckeyno)));
            Scalar("UPDATE TBLEFATPRM SET PATH=NULL, ZARFSAKLA='H' WHERE SUBE_KODU=0");

            facade.PrepareResendEnvelope(inckeyno);
            Assert.Equal("R", Scalar("SELECT YEDEK12 FROM TBLEFATURA WHERE UUID=@p0", uuid));
            Assert.Equal(DBNull.Value, Scalar("SELECT ZARFID FROM TBLEFATURA WHERE UUID=@p0", uuid));
        }

        [Fact]
        public void SignXml_SignsOnTheCardOfTheRegistryKeyThroughTheConsole()
        {
            var facade = ErpClient(86);
            SignedInvoice(out var invoice);
            var signed = new System.Xml.XmlDocument { PreserveWhitespace = true };
            signed.LoadXml(facade.SignXml(new EFaturaFacade { Obj = invoice }.SerializeObject(), "4242"));

            using (var verifier = new SignatureVerifier.SignatureVerifier(signed))
            {
                var results = verifier.Verify().ToArray();
                Assert.Equal("Dorlevel Test Signer", results.Single(r => r.Label == "İmza Sertifikası" && r.Status == SignatureVerifier.VerificationStatus.Info).Message);
                Assert.Equal(SignatureVerifier.VerificationStatus.Ok, results.Single(r => r.Label == "İmza Tutarlılığı").Status);
            }
        }

        [Fact]
        public void AddOfflineDocument_KeepsAnInvoiceOnceAsItsOwnEnvelope()
        {
            var xml = Path.Combine(Path.GetTempPath(), "gibjobs", Guid.NewGuid() + ".xml");
            File.WriteAllText(xml, SignedInvoice(out var invoice));
            var zip = Path.ChangeExtension(xml, ".zip");
            var facade = new EFaturaFacade();
            facade.ZipFile(xml, zip);

            facade.AddOfflineDocument(zip, 0, ConnectionString);

            Assert.Equal(1200, Convert.ToInt32(Scalar("SELECT DURUM FROM TBLEFATZARF WHERE ZARFID=@p0 AND TIP=2", invoice.UUID.Value)));
            Assert.Equal(invoice.ID.Value, Scalar("SELECT GIB_FATIRS_NO FROM TBLEFATURA WHERE ZARFID=@p0", invoice.UUID.Value));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM TBLEFATMAS WHERE UUID=@p0", invoice.UUID.Value)));
            Assert.Throws<Dorlevel.EFatura.Service.ExistingEnvelopeIdException>(() => facade.AddOfflineDocument(zip, 0, ConnectionString));
        }

        [Fact]
        public void InternalService_AnswersPingAndItsTimerTakesTheStateOfSentEnvelopesFromGib()
        {
            Assert.Equal("Pong", new InternalService().Ping());

            var zip = EnvelopeZip(TradingPartner, Company, out _);
            var id = Path.GetFileNameWithoutExtension(zip);
            new EFaturaFacade { ModuleId = 86 }.SendDocument(zip);
            Assert.True(Eventually(() => GibStatus(id) == 1300));
            // The sent envelope as the ERP keeps it, not yet answered.
            Scalar("INSERT INTO TBLEFATZARF (SUBE_KODU, ZARFID, TARIH, ZARFTIP, TIP, XMLVERI, DURUM, KAYITTARIHI) VALUES (0, @p0, GETDATE(), 1, 1, ' ', 1000, GETDATE())", id);

            InternalService.Configure();

            Assert.True(Eventually(() => Convert.ToInt32(Scalar("SELECT DURUM FROM TBLEFATZARF WHERE ZARFID=@p0 AND TIP=1", id)) == 1300));
            Assert.NotEqual(DBNull.Value, Scalar("SELECT GUNCELLEMETARIHI FROM TBLEFATZARF WHERE ZARFID=@p0 AND TIP=1", id));
        }

        [Fact]
        public void InternalService_LogsWhyItCannotBeConfigured()
        {
            // A web.config without DBConnectionString, read by a fresh InternalService in an application domain of its own.
            var config = Path.Combine(Path.GetTempPath(), "internalservice-" + Guid.NewGuid() + ".config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"Test\" value=\"0\" /></appSettings></configuration>");
            var domain = AppDomain.CreateDomain("InternalService", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                domain.DoCallBack(ConfigureAndKeepTheTrace);
                Assert.Contains("Sorgulama servisi ayarlari yapilamadi", (string)domain.GetData("trace"));
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }

        private static void ConfigureAndKeepTheTrace()
        {
            var trace = new StringWriter();
            System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(trace));
            InternalService.Configure();
            System.Diagnostics.Trace.Flush();
            AppDomain.CurrentDomain.SetData("trace", trace.ToString());
        }
    }
}
