using System;
using System.Data.SqlClient;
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

        /// <summary>A zipped envelope (file named by its id) with one signed invoice; returns the zip's path.</summary>
        public static string EnvelopeZip(string from, string to, out InvoiceType invoice)
        {
            invoice = (InvoiceType)Serialization.DeSerializeObject(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "invoice.xml")), typeof(InvoiceType));
            invoice.UBLExtensions = ModelTests.Invoice().UBLExtensions;
            foreach (var line in invoice.InvoiceLine)
                line.TaxTotal = invoice.TaxTotal[0];
            invoice.UUID.Value = Guid.NewGuid().ToString().ToUpperInvariant();
            invoice.ID.Value = "GIB2024" + DateTime.Now.Ticks.ToString().Substring(9);
            var signed = new XmlDocument { PreserveWhitespace = true };
            signed.LoadXml(new EFaturaFacade { Obj = invoice }.SerializeObject());
            new TestPfxSigner(signed, "4242").SignDocument();

            var envelope = ModelTests.Envelope();
            var header = envelope.StandardBusinessDocumentHeader;
            header.Sender[0].Identifier.Value = from;
            header.Receiver[0].Identifier.Value = to;
            envelope.Package.AddElement(signed.OuterXml, invoice.GetElementType());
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
