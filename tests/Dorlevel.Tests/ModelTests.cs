using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Dorlevel.EFatura;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using EFatura.Enums;
using EFatura.Utility;
using EFaturaConsole.Tests;
using Xunit;
using ElementType = Dorlevel.EFatura.Enums.ElementType;
using EnvelopeType = Dorlevel.EFatura.Enums.EnvelopeType;

namespace Dorlevel.Tests
{
    /// <summary>
    /// The UBL-TR document model and the SBDH envelope, written and read as the library does (EFaturaFacade, Serialization, Package).
    /// </summary>
    public class ModelTests
    {
        internal static PartyType Party(string vkn, string name)
        {
            var party = new PartyType { PartyName = new PartyNameType { Name = new NameType1 { Value = name } } };
            party.AddPartyIdentification(new PartyIdentificationType(vkn, "VKN"));
            return party;
        }

        internal static InvoiceType Invoice()
        {
            return new InvoiceType
            {
                ProfileID = new ProfileIDType("TICARIFATURA"),
                ID = new IDType { Value = "GIB2024000000042" },
                CopyIndicator = new CopyIndicatorType { Value = false },
                InvoiceTypeCode = new InvoiceTypeCodeType { Value = "SATIS" },
                DocumentCurrencyCode = new DocumentCurrencyCodeType { Value = "TRY" },
                LineCountNumeric = new LineCountNumericType { Value = 1 },
                AccountingSupplierParty = new SupplierPartyType { Party = Party("1234567890", "Dorlevel Yazılım A.Ş.") },
                AccountingCustomerParty = new CustomerPartyType { Party = Party("9876543210", "Örnek Ticaret Ltd. Şti.") },
                LegalMonetaryTotal = new MonetaryTotalType { PayableAmount = new PayableAmountType { currencyID = "TRY", Value = 118.5 } },
                InvoiceLine = new[]
                {
                    new InvoiceLineType
                    {
                        ID = new IDType { Value = "1" },
                        InvoicedQuantity = new InvoicedQuantityType { unitCode = "C62", Value = 3 },
                        LineExtensionAmount = new LineExtensionAmountType { currencyID = "TRY", Value = 100.5 },
                        Item = new ItemType { Name = new NameType1 { Value = "Kalem Ç" } }
                    }
                }
            };
        }

        internal static XmlDocument Xml(string xml)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(xml);
            return doc;
        }

        [Fact]
        public void Invoice_SerializesToUblTrAndReadsBack()
        {
            var invoice = Invoice();
            var facade = new EFaturaFacade { Obj = invoice };
            var xml = facade.SerializeObject();

            var root = Xml(xml).DocumentElement;
            Assert.Equal("Invoice", root.LocalName);
            Assert.Equal("urn:oasis:names:specification:ubl:schema:xsd:Invoice-2", root.NamespaceURI);
            Assert.Contains("<cbc:ProfileID>TICARIFATURA</cbc:ProfileID>", xml);
            Assert.Contains("<cac:PartyIdentification><cbc:ID schemeID=\"VKN\">1234567890</cbc:ID></cac:PartyIdentification>", xml);
            Assert.Contains("<cbc:InvoicedQuantity unitCode=\"C62\">3</cbc:InvoicedQuantity>", xml);
            Assert.Contains("<ext:UBLExtensions><ext:UBLExtension><ext:ExtensionContent />", xml);

            facade.DeSerializeObject(xml, typeof(InvoiceType));
            var read = (InvoiceType)facade.Obj;
            Assert.Equal(invoice.UUID.Value, read.UUID.Value);
            Assert.Equal(DateTime.Today, read.IssueDate.Value);
            Assert.Equal("Örnek Ticaret Ltd. Şti.", read.AccountingCustomerParty.Party.PartyName.Name.Value);
            Assert.Equal(100.5, read.InvoiceLine.Single().LineExtensionAmount.Value);
            Assert.Equal("Kalem Ç", read.InvoiceLine[0].Item.Name.Value);
        }

        internal static DespatchAdviceType Despatch()
        {
            return new DespatchAdviceType
            {
                ProfileID = new ProfileIDType("TEMELIRSALIYE"),
                ID = new IDType { Value = "IRS2024000000007" },
                DespatchAdviceTypeCode = new DespatchAdviceTypeCodeType { Value = "SEVK" },
                LineCountNumeric = new LineCountNumericType { Value = 1 },
                DespatchSupplierParty = new SupplierPartyType { Party = Party("1234567890", "Dorlevel Yazılım A.Ş.") },
                DeliveryCustomerParty = new CustomerPartyType { Party = Party("9876543210", "Örnek Ticaret Ltd. Şti.") },
                DespatchLine = new[]
                {
                    new DespatchLineType
                    {
                        ID = new IDType { Value = "1" },
                        DeliveredQuantity = new DeliveredQuantityType { unitCode = "KGM", Value = 12.5 },
                        Item = new ItemType { Name = new NameType1 { Value = "Un" } }
                    }
                }
            };
        }

        [Fact]
        public void DespatchAdvice_SerializesToUblTrAndReadsBack()
        {
            var facade = new EFaturaFacade { Obj = Despatch() };
            var xml = facade.SerializeObject();
            Assert.Equal("urn:oasis:names:specification:ubl:schema:xsd:DespatchAdvice-2", Xml(xml).DocumentElement.NamespaceURI);
            Assert.Contains("<cbc:DespatchAdviceTypeCode>SEVK</cbc:DespatchAdviceTypeCode>", xml);

            var read = (DespatchAdviceType)Serialization.DeSerializeObject(xml, typeof(DespatchAdviceType));
            Assert.Equal("IRS2024000000007", read.ID.Value);
            Assert.Equal("KGM", read.DespatchLine[0].DeliveredQuantity.unitCode);
            Assert.Equal(12.5, read.DespatchLine[0].DeliveredQuantity.Value);
            Assert.Equal("9876543210", read.DeliveryCustomerParty.Party.PartyIdentification[0].ID.Value);
        }

        [Fact]
        public void HandWrittenInvoice_ReadsIntoTheModel()
        {
            var facade = new EFaturaFacade();
            facade.DeSerializeObject(File.ReadAllText(ConsoleProcess.Data("invoice.xml")), typeof(InvoiceType));
            var invoice = (InvoiceType)facade.Obj;

            Assert.Equal("GIB2024000000001", invoice.ID.Value);
            Assert.Equal(new DateTime(2024, 3, 15), invoice.IssueDate.Value);
            Assert.Equal("Teslimat depodan yapılacaktır.\nÖdeme 30 gün içindedir.", invoice.Note.Single().Value);
            Assert.Equal("VKN", invoice.AccountingSupplierParty.Party.PartyIdentification[0].ID.schemeID);
            Assert.Equal("Çankaya", invoice.AccountingCustomerParty.Party.PostalAddress.CitySubdivisionName.Value);
            Assert.Equal(18m, invoice.TaxTotal[0].TaxSubtotal[0].Percent.Value);
            Assert.Equal("0015", invoice.TaxTotal[0].TaxSubtotal[0].TaxCategory.TaxScheme.TaxTypeCode.Value);
            Assert.Equal(236.0, invoice.LegalMonetaryTotal.PayableAmount.Value);
            Assert.Equal(new[] { "Kalem A", "Kalem B" }, invoice.InvoiceLine.Select(l => l.Item.Name.Value));
            Assert.Equal(new[] { 2.0, 1.0 }, invoice.InvoiceLine.Select(l => l.InvoicedQuantity.Value));
        }

        internal static StandardBusinessDocument Envelope(params BaseElement[] documents)
        {
            var envelope = new StandardBusinessDocument
            {
                StandardBusinessDocumentHeader = new StandardBusinessDocumentHeader
                {
                    DocumentIdentification = { Type = EnvelopeType.etSenderEnvelope, InstanceIdentifier = Guid.NewGuid().ToString(), TypeVersion = "1.2" }
                }
            };
            var sender = new Partner("urn:mail:defaultgb@dorlevel.com.tr");
            sender.AddContactInformation(new ContactInformation("Dorlevel Yazılım A.Ş.", ContactTypeIdentifierType.itName));
            sender.AddContactInformation(new ContactInformation("1234567890", ContactTypeIdentifierType.itIdentifier));
            envelope.StandardBusinessDocumentHeader.AddSender(sender);
            var receiver = new Partner("urn:mail:defaultpk@ornek.com.tr");
            receiver.AddContactInformation(new ContactInformation("Örnek Ticaret Ltd. Şti.", ContactTypeIdentifierType.itName));
            receiver.AddContactInformation(new ContactInformation("9876543210", ContactTypeIdentifierType.itIdentifier));
            envelope.StandardBusinessDocumentHeader.AddReceiver(receiver);
            foreach (var document in documents)
                envelope.Package.AddElement(Serialization.SerializeObject(document), document.GetElementType());
            return envelope;
        }

        /// <summary>The envelope as the library receives it: its XML zipped, read back by GetInsertEnvelopeRequest.</summary>
        internal static InsertEnvelopeRequest Received(StandardBusinessDocument envelope)
        {
            var facade = new EFaturaFacade { Obj = envelope };
            var xmlPath = Path.Combine(Path.GetTempPath(), envelope.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier + ".xml");
            File.WriteAllText(xmlPath, facade.SerializeObject(), new UTF8Encoding(false));
            var zipPath = Path.ChangeExtension(xmlPath, ".zip");
            facade.ZipFile(xmlPath, zipPath);
            return EnvelopeHelper.Instance.GetInsertEnvelopeRequest(File.ReadAllBytes(zipPath));
        }

        [Fact]
        public void Envelope_WrapsDocumentsAndParsesThemBack()
        {
            var first = Invoice();
            var second = Invoice();
            second.ID.Value = "GIB2024000000043";
            var envelope = Envelope(first, second, Despatch());

            var request = Received(envelope);
            Assert.Contains("<sh:Type>SENDERENVELOPE</sh:Type>", request.XmlString);
            Assert.Equal(envelope.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier, request.EnvelopeId);
            var header = request.StandardBusinessDocument.StandardBusinessDocumentHeader;
            Assert.Equal("urn:mail:defaultpk@ornek.com.tr", header.Receiver[0].Identifier.Value);
            Assert.Equal("9876543210", header.Receiver[0].ContactInformation.Single(c => c.ContactTypeIdentifier == ContactTypeIdentifierType.itIdentifier).Contact);
            Assert.Equal(new[] { 2, 1 }, request.StandardBusinessDocument.Package.Elements.Select(e => e.ElementCount));

            var elements = request.PackageElements;
            Assert.Equal(new[] { first.UUID.Value, second.UUID.Value }, elements.OfType<InvoiceType>().Select(i => i.UUID.Value));
            Assert.Equal("GIB2024000000043", elements.OfType<InvoiceType>().Last().ID.Value);
            Assert.Equal("SEVK", elements.OfType<DespatchAdviceType>().Single().DespatchAdviceTypeCode.Value);
            Assert.Contains("GIB2024000000043", elements[1].XmlContent);
        }

        [Fact]
        public void ApplicationResponse_ForAReceivedInvoiceAnswersItsSender()
        {
            var envelope = Envelope(Invoice());
            var request = Received(envelope);
            request.StateCode = StateCodeType.stEnvelopeHandledSuccessfully;

            // As CreateAndSendApplicationResponse does before it sends the answer.
            var response = EnvelopeHelper.Instance.CreateEnvelope(EnvelopeType.etSystemEnvelope, request.StandardBusinessDocument,
                EnvelopeHelper.Instance.PrepareApplicationResponse(request));
            var xml = new EFaturaFacade { Obj = response }.SerializeObject();

            var read = (StandardBusinessDocument)Serialization.DeSerializeObject(xml, typeof(StandardBusinessDocument));
            Assert.Equal(EnvelopeType.etSystemEnvelope, read.StandardBusinessDocumentHeader.DocumentIdentification.Type);
            Assert.Equal("urn:mail:defaultpk@ornek.com.tr", read.StandardBusinessDocumentHeader.Sender[0].Identifier.Value);
            Assert.Equal("urn:mail:defaultgb@dorlevel.com.tr", read.StandardBusinessDocumentHeader.Receiver[0].Identifier.Value);

            var answer = (ApplicationResponseType)read.Package.ParseElements().Single();
            Assert.Equal(request.EnvelopeId, answer.GetReferenceId());
            Assert.Equal(((int)StateCodeType.stEnvelopeHandledSuccessfully).ToString(), answer.GetResponseCode());
            Assert.Equal(StateCodeValue.GetStateDescription(StateCodeType.stEnvelopeHandledSuccessfully), answer.GetResponseDesc());
            Assert.Equal("S_APR", answer.GetApplicationResponseCode());
            Assert.Equal("9876543210", answer.SenderParty.PartyIdentification[0].ID.Value);
            Assert.Equal("1234567890", answer.ReceiverParty.PartyIdentification[0].ID.Value);
        }
    }
}
