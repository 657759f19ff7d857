using System;
using System.IO;
using Dorlevel.EFatura;
using Dorlevel.EFatura.Envelope;
using EFaturaConsole.Tests;
using Xunit;

namespace Dorlevel.Tests
{
    /// <summary>
    /// The Schematron that EFaturaFacade.SerializeObject runs on every document it writes, and the XSD of ValidateXml.
    /// </summary>
    public class ValidationTests
    {
        private static string[] Errors(Action action) =>
            Assert.Throws<Exception>(action).Message.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void Schematron_RefusesABrokenInvoiceWithEachFailedRule()
        {
            var invoice = ModelTests.Invoice();
            invoice.CustomizationID.Value = "TR1.0";
            invoice.ID.Value = "GIB24-42";
            invoice.LineCountNumeric.Value = 2;
            invoice.AccountingCustomerParty.Party.PartyIdentification[0].ID.Value = "98765";

            Assert.Equal(new[]
            {
                "CustomizationID elemanının değeri TR1.2 olmalıdır.",
                "ID elemanının değeri 3 karakterlik seri, 4 haneli yıl ve 9 haneli sıra numarasından oluşmalıdır.",
                "LineCountNumeric elemanının değeri fatura satırı sayısına eşit olmalıdır.",
                "Alıcı için 10 haneli VKN ya da 11 haneli TCKN girilmelidir."
            }, Errors(() => new EFaturaFacade { Obj = invoice }.SerializeObject()));
        }

        [Fact]
        public void Schematron_IsNotRunOnEArchiveInvoices()
        {
            var invoice = ModelTests.Invoice();
            invoice.ProfileID.Value = "EARSIVFATURA";
            invoice.LineCountNumeric.Value = 5;
            Assert.Contains("<cbc:LineCountNumeric>5</cbc:LineCountNumeric>", new EFaturaFacade { Obj = invoice }.SerializeObject());
        }

        [Fact]
        public void Schematron_RefusesADespatchAdviceAndAnEnvelopeThatBreakTheirRules()
        {
            var despatch = ModelTests.Despatch();
            despatch.ProfileID.Value = "TEMELFATURA";
            despatch.UUID.Value = "not-a-uuid";
            Assert.Equal(new[] { "UUID elemanının değeri geçerli bir ETTN (8-4-4-4-12) olmalıdır.", "Geçersiz ProfileID: TEMELFATURA" },
                Errors(() => new EFaturaFacade { Obj = despatch }.SerializeObject()));

            var envelope = ModelTests.Envelope(ModelTests.Invoice());
            envelope.StandardBusinessDocumentHeader.Receiver = new[] { new Partner("") };
            Assert.Equal(new[] { "Zarfın gönderici ve alıcı etiketi girilmelidir." }, Errors(() => new EFaturaFacade { Obj = envelope }.SerializeObject()));
        }

        [Fact]
        public void Xsd_AcceptsTheHandWrittenInvoiceAndReportsEveryErrorOfABrokenOne()
        {
            var xsd = Path.Combine(Path.GetDirectoryName(typeof(EFaturaFacade).Assembly.Location), "xsd", "maindoc", "UBL-Invoice-2.1.xsd");
            var xml = File.ReadAllText(ConsoleProcess.Data("invoice.xml"));
            var facade = new EFaturaFacade();
            facade.ValidateXml(xml, xsd);

            var broken = xml.Replace("<cbc:IssueDate>2024-03-15", "<cbc:IssueDate>2024-02-30")
                .Replace("<cbc:PayableAmount currencyID=\"TRY\">", "<cbc:PayableAmount>")
                .Replace("<cbc:UUID>3f2b8c1e-", "<cbc:UUID>3f2b8c1e");
            var errors = Errors(() => facade.ValidateXml(broken, xsd));
            Assert.Equal(3, errors.Length);
            Assert.Contains("UUID", errors[0]);
            Assert.Contains("IssueDate", errors[1]);
            Assert.Contains("currencyID", errors[2]);
        }
    }
}
