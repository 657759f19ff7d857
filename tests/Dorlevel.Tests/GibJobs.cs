using System;
using System.Data.SqlClient;
using System.Security.Cryptography;
using EFaturaConsole.Tests;
using EFaturaContracts;
using Microsoft.Win32;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Dorlevel.EFatura;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using EFatura.Utility;
using EnvelopeType = Dorlevel.EFatura.Enums.EnvelopeType;

namespace Dorlevel.Tests
{
    /// <summary>
    /// What the GİB jobs share: envelopes of a signed invoice from the trading partner to this company (or back),
    /// zipped as GİB carries them, the company database (SQL Server stand-in), the GİB stand-in's records and the
    /// hosted web service (./test.sh starts them: stubs/Gib/start.sh, 004_Dorlevel/start-webservice.sh).
    /// </summary>
    internal static class GibJobs
    {
        public const string Company = "urn:mail:defaultpk@dorleveltest.example";
        public const string TradingPartner = "urn:mail:defaultpk@anadolugida.example";
        public const string ConnectionString = "Data Source=127.0.0.1;Initial Catalog=DORLEVELTEST;User ID=sa;Password=Dorlevel.2024";
        public const string WebService = "http://127.0.0.1:8085/EFaturaWebService.asmx";
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", ".."));

        /// <summary>
        /// The ERP client's facade for the company's data DORLEVELTEST, business 0: the installation's registry keys (Mono's registry:
        /// Software\Dorlevel\9.0 with its Ticari database key, and the e-invoice card key EFatura\DORLEVELTEST_0 of the SoftHSM2 token)
        /// are written first, as the ERP's setup and settings window write them.
        /// </summary>
        public static EFaturaFacade ErpClient(int moduleId)
        {
            var token = Token.Instance;
            Environment.SetEnvironmentVariable("SOFTHSM2_CONF", token.Conf);
            var slot = new DeviceInfo(token.Library, token.Pin).Slots.Single(s => s.SlotId == token.Slot);
            var erp = Path.Combine(Root, "out", "erp");
            Directory.CreateDirectory(erp);
            using (var dorlevel = Registry.LocalMachine.CreateSubKey(@"Software\Dorlevel"))
            using (var version = dorlevel.CreateSubKey("9.0"))
            using (var ticari = version.CreateSubKey("Ticari"))
            using (var card = dorlevel.CreateSubKey(@"EFatura\DORLEVELTEST_0"))
            {
                version.SetValue("KokDizin", erp);
                if (version.GetValue("Sso") == null) version.SetValue("Sso", "127.0.0.1:8733/SsoService");
                ticari.SetValue("VeriTabaniTipi", "MSSQL");
                ticari.SetValue("VeriTabaniSunucusu", "127.0.0.1");
                ticari.SetValue("VeriTabaniAdi", "DORLEVEL");
                ticari.SetValue("VeriTabaniKullanicisi", "sa");
                ticari.SetValue("VeriTabaniSifresi", "Dorlevel.2024");
                ticari.SetValue("ProgramDizini", erp);
                card.SetValue("LibraryPath", token.Library);
                card.SetValue("Password", NCipherUtility.Encrypt<AesManaged>(token.Pin));
                card.SetValue("SlotId", slot.SlotId);
                card.SetValue("CertificateHandle", slot.SignerCertificates[0].HandleId);
                card.SetValue("PrivateKeyHandle", slot.SignerPrivateKeys[0].HandleId);
                card.SetValue("PublicKeyHandle", slot.SignerPublicKeys[0].HandleId);
                card.SetValue("Test", 0);
                card.SetValue("SealUsage", 1);
            }
            return new EFaturaFacade { ModuleId = moduleId, RegistryKey = "DORLEVELTEST_0" };
        }

        /// <summary>The hand-written invoice (Data/invoice.xml) as a new one, signed with the test certificate.</summary>
        public static string SignedInvoice(out InvoiceType invoice)
        {
            invoice = (InvoiceType)Serialization.DeSerializeObject(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "invoice.xml")), typeof(InvoiceType));
            invoice.UBLExtensions = ModelTests.Invoice().UBLExtensions;
            invoice.UUID.Value = Guid.NewGuid().ToString().ToUpperInvariant();
            invoice.IssueDate.Value = DateTime.Today;
            invoice.ID.Value = "GIB2024" + DateTime.Now.Ticks.ToString().Substring(9);
            var signed = new XmlDocument { PreserveWhitespace = true };
            signed.LoadXml(new EFaturaFacade { Obj = invoice }.SerializeObject());
            new TestPfxSigner(signed, "4242").SignDocument();
            return signed.OuterXml;
        }

        /// <summary>A zipped envelope (file named by its id) with one signed invoice; returns the zip's path.</summary>
        public static string EnvelopeZip(string from, string to, out InvoiceType invoice)
        {
            var signed = SignedInvoice(out invoice);
            var envelope = ModelTests.Envelope();
            var header = envelope.StandardBusinessDocumentHeader;
            header.Sender[0].Identifier.Value = from;
            header.Receiver[0].Identifier.Value = to;
            envelope.Package.AddElement(signed, invoice.GetElementType());
            return Zip(envelope);
        }

        public static string Zip(StandardBusinessDocument envelope)
        {
            var facade = new EFaturaFacade { Obj = envelope };
            var dir = Path.Combine(Path.GetTempPath(), "gibjobs");
            Directory.CreateDirectory(dir);
            var xmlPath = Path.Combine(dir, envelope.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier + ".xml");
            File.WriteAllText(xmlPath, facade.SerializeObject(), new UTF8Encoding(false));
            facade.ZipFile(xmlPath, Path.ChangeExtension(xmlPath, ".zip"));
            return Path.ChangeExtension(xmlPath, ".zip");
        }

        public static object Scalar(string sql, params object[] values)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                var command = new SqlCommand(sql, connection);
                for (var i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                return command.ExecuteScalar();
            }
        }

        /// <summary>Waits (up to 30 s) until the condition holds, as the asynchronous deliveries and answers need.</summary>
        public static bool Eventually(Func<bool> condition)
        {
            for (var i = 0; i < 60; i++)
            {
                if (condition()) return true;
                Thread.Sleep(500);
            }
            return false;
        }

        /// <summary>The GİB stand-in's state of an envelope (out/gib/envelopes.json), or 0 when it doesn't hold it.</summary>
        public static int GibStatus(string id)
        {
            var file = Path.Combine(Root, "out", "gib", "envelopes.json");
            var text = File.Exists(file) ? File.ReadAllText(file) : "";
            var at = text.IndexOf("\"Id\":\"" + id + "\"", StringComparison.OrdinalIgnoreCase);
            if (at < 0) return 0;
            var status = text.IndexOf("\"Status\":", at) + 9;
            return int.Parse(new string(text.Skip(status).TakeWhile(char.IsDigit).ToArray()));
        }

        /// <summary>A SOAP 1.1 call of the web service, as GİB makes it; returns the body's first element or the fault.</summary>
        public static XElement Call(string action, XElement request)
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            var body = new XDocument(new XElement(soap + "Envelope", new XElement(soap + "Body", request))).ToString();
            using (var client = new WebClient())
            {
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = "\"" + action + "\"";
                string answer;
                try { answer = client.UploadString(WebService, body); }
                catch (WebException e) when (e.Response != null) { answer = new StreamReader(e.Response.GetResponseStream()).ReadToEnd(); }
                return XDocument.Parse(answer).Root.Element(soap + "Body").Elements().First();
            }
        }

        public static XElement SendDocument(string fileName, byte[] data, string hash)
        {
            XNamespace gib = "http://gib.gov.tr/vedop3/eFatura";
            return Call("http://gib.gov.tr/vedop3/eFatura/sendDocument", new XElement(gib + "documentRequest", new XElement("fileName", fileName),
                new XElement("binaryData", Convert.ToBase64String(data)), new XElement("hash", hash)));
        }
    }
}
