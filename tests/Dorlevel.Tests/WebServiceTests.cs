using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Dorlevel.EFatura;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using EnvelopeType = Dorlevel.EFatura.Enums.EnvelopeType;
using Xunit;
using static Dorlevel.Tests.GibJobs;

namespace Dorlevel.Tests
{
    /// <summary>
    /// The web service GİB delivers envelopes to (EFaturaWebService.asmx, hosted by nginx and fastcgi-mono-server4), called as GİB calls it.
    /// </summary>
    public class WebServiceTests
    {
        [Fact]
        public void SendDocument_StoresTheEnvelopeAndAnswersGibWithASystemResponse()
        {
            var zip = EnvelopeZip(TradingPartner, Company, out var invoice);
            var id = Path.GetFileNameWithoutExtension(zip);
            var data = File.ReadAllBytes(zip);

            var answer = SendDocument(Path.GetFileName(zip), data, MD5Hash.GetMD5Hash(data));

            Assert.Equal("ZARF BASARIYLA ALINDI", answer.Element("msg")?.Value);
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT TIP FROM TBLEFATZARF WHERE ZARFID=@p0", id)));
            Assert.Equal(invoice.ID.Value, Scalar("SELECT GIB_FATIRS_NO FROM TBLEFATURA WHERE ZARFID=@p0", id));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM TBLEFATMAS WHERE UUID=@p0", invoice.UUID.Value)));
            // Its two lines, with the VAT rate of each line's TaxSubtotal.
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM TBLEFATKALEM K JOIN TBLEFATMAS M ON K.EFATMASINC=M.INCKEYNO WHERE M.UUID=@p0 AND K.KDV=18", invoice.UUID.Value)));
            var received = Path.Combine(Root, "out", "EFaturaWebService", "ReceivedDocuments", DateTime.Now.ToString("yyyyMMdd"), Path.GetFileName(zip));
            Assert.Equal(data, File.ReadAllBytes(received));
            // The system response goes to GİB (the stand-in) and is recorded as sent (YEDEK3 = 1).
            Assert.True(Eventually(() => Convert.ToInt32(Scalar("SELECT ISNULL(YEDEK3, 0) FROM TBLEFATZARF WHERE ZARFID=@p0", id)) == 1));

            var response = Call("getApplicationResponse", new XElement(XName.Get("getAppRespRequest", "http://gib.gov.tr/vedop3/eFatura"),
                new XElement("instanceIdentifier", id)));
            var system = XDocument.Parse(response.Element("applicationResponse").Value);
            Assert.Equal("SYSTEMENVELOPE", system.Descendants().First(e => e.Name.LocalName == "Type").Value);
            Assert.Equal(id, system.Descendants().First(e => e.Name.LocalName == "DocumentReference").Elements().First().Value);
            Assert.Equal(new[] { "S_APR", "1200" }, system.Descendants().Where(e => e.Name.LocalName == "ResponseCode").Select(e => e.Value));
        }

        [Fact]
        public void SendDocument_RefusesAWrongHashANameThatIsNoZipAndAZipThatIsNoEnvelope()
        {
            var zip = EnvelopeZip(TradingPartner, Company, out _);
            var data = File.ReadAllBytes(zip);

            Assert.Contains("2000:", SendDocument(Path.GetFileName(zip), data, MD5Hash.GetMD5Hash(new byte[] { 1 })).Element("faultstring").Value);
            Assert.Contains("2006:", SendDocument(Path.ChangeExtension(Path.GetFileName(zip), ".xml"), data, MD5Hash.GetMD5Hash(data)).Element("faultstring").Value);

            var notEnvelope = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            ZipOperations.ZipContent("<Invoice/>", notEnvelope);
            var bytes = File.ReadAllBytes(notEnvelope);
            var fault = SendDocument(Path.GetFileName(notEnvelope), bytes, MD5Hash.GetMD5Hash(bytes));
            Assert.Equal("soap:Server", fault.Element("faultcode").Value);
            Assert.Contains("Invoice", fault.Element("faultstring").Value);
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM TBLEFATZARF WHERE ZARFID=@p0", Path.GetFileNameWithoutExtension(notEnvelope))));
        }

        [Fact]
        public void ARejectionOfAnInvoiceThisCompanySent_IsMailed()
        {
            // The invoice as this company sent it (its envelope kept as sent), and the partner's commercial answer: RED.
            var zip = EnvelopeZip(Company, TradingPartner, out var invoice);
            BaseRepository.Configure(ConnectionString, "", ProviderType.SystemDataSqlClient);
            new EFaturaFacade().AddSelfEnvelope(zip, 0);
            var rejection = new ApplicationResponseType { ProfileID = new ProfileIDType("TICARIFATURA") };
            rejection.AddDocumentResponse(new DocumentResponseType
            {
                Response = new ResponseType { ReferenceID = new ReferenceIDType { Value = invoice.UUID.Value }, ResponseCode = new ResponseCodeType { Value = "RED" } },
                DocumentReference = new DocumentReferenceType { ID = new IDType { Value = invoice.UUID.Value } }
            });
            var envelope = ModelTests.Envelope(rejection);
            envelope.StandardBusinessDocumentHeader.DocumentIdentification.Type = EnvelopeType.etPostboxEnvelope;
            envelope.StandardBusinessDocumentHeader.Sender[0].Identifier.Value = TradingPartner;
            envelope.StandardBusinessDocumentHeader.Receiver[0].Identifier.Value = Company;
            var data = File.ReadAllBytes(Zip(envelope));
            var mails = Path.Combine(Root, "out", "gib", "mail");
            var before = Directory.GetFiles(mails).Length;

            var id = envelope.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier;
            Assert.Equal("ZARF BASARIYLA ALINDI", SendDocument(id + ".zip", data, MD5Hash.GetMD5Hash(data)).Element("msg")?.Value);

            Assert.True(Eventually(() => Directory.GetFiles(mails).Length > before));
            var mail = File.ReadAllText(Directory.GetFiles(mails).OrderBy(f => f).Last());
            Assert.Contains("To: muhasebe@dorleveltest.example", mail);
            Assert.Contains($"Subject: =?utf-8?Q?{invoice.ID.Value}=20numaral=C4=B1=20fatura=20red=20yan=C4=B1t=C4=B1?=", mail);
        }

        [Fact]
        public void ServiceInstaller_WritesTheDatabaseConnectionIntoTheSitesWebConfig()
        {
            // The site as setup lays it out; the installer runs in its ASP.NET application, as IIS gives it one.
            var site = Path.Combine(Path.GetTempPath(), "efaturasite-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            File.Copy(Path.Combine(Root, "004_Dorlevel", "src", "Dorlevel", "EFatura", "WebService", "Web.config"), Path.Combine(site, "Web.config"));
            foreach (var dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(dll, Path.Combine(site, "bin", Path.GetFileName(dll)));
            var installer = (InstallerRunner)System.Web.Hosting.ApplicationHost.CreateApplicationHost(typeof(InstallerRunner), "/", site);

            // (Mono's InstallContext lowercases what it is given.)
            installer.Install("Server=db.example", "DBName=dorlevel2025", "User=efatura", "Password=gizli.1", "TargetSite=1", "TargetVDir=");

            var added = XDocument.Load(Path.Combine(site, "Web.config")).Root.Element("connectionStrings").Elements("add").Single();
            Assert.Equal("DBConnectionString", added.Attribute("name").Value);
            Assert.Equal("Data Source=db.example;Initial Catalog=dorlevel2025;User ID=efatura;Password=gizli.1", added.Attribute("connectionString").Value);

            // A password with a semicolon stays one value.
            installer.Install("Server=db.example", "DBName=dorlevel2025", "User=efatura", "Password=gizli;1", "TargetSite=1", "TargetVDir=");
            added = XDocument.Load(Path.Combine(site, "Web.config")).Root.Element("connectionStrings").Elements("add").Single();
            Assert.Equal("gizli;1", new System.Data.SqlClient.SqlConnectionStringBuilder(added.Attribute("connectionString").Value).Password);
        }
    }

    public class InstallerRunner : MarshalByRefObject
    {
        public void Install(params string[] parameters)
        {
            var installer = new Dorlevel.EFatura.WebService.ServiceInstaller { Context = new System.Configuration.Install.InstallContext(null, parameters) };
            installer.Install(new System.Collections.Hashtable());
        }
    }
}
