/*
 * Holds one invoice to be sent, either as a deserialized InvoiceType or as its XML text, along
 * with the XSLT bytes, state code, IoType and branch code, and builds the outgoing
 * StandardBusinessDocument envelope from it. Invoice deserializes XmlString the first time it is
 * read and keeps the result. SupplierVno and CustomerVno read the party identifiers from that kept
 * invoice. CreateEnvelopeFromInvoice looks both numbers up through CompanyRepository to fill the
 * sender and receiver partners, then adds the raw XmlString to the envelope package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.DataObjects.Repository;

namespace EFatura.Utility
{
    [ComVisible(false)]
    public class InsertInvoiceRequest
    {
        #region Properties

        private InvoiceType? _invoice;

        public InvoiceType? Invoice
        {
            get
            {
                // Deserializes only when no invoice is held and XmlString is non-empty. An invoice
                // set directly takes precedence over XmlString, and changing XmlString later does
                // not refresh an invoice already held.
                if (_invoice == null && !string.IsNullOrEmpty(XmlString))
                {
                    _invoice = (InvoiceType)Dorlevel.EFatura.Utility.Serialization.DeSerializeObject(XmlString, typeof(InvoiceType));
                }
                return _invoice;
            }
            set { _invoice = value; }
        }

        public string? XmlString { get; set; }

        public byte[]? XsltBytes { get; set; }

        public EFatura.Enums.StateCodeType StateCode { get; set; }

        public byte IoType { get; set; }

        public short BranchCode { get; set; }

        private string? _supplierVno;
        public string? SupplierVno
        {
            get
            {
                // A found number is kept and returned from then on, even if Invoice is replaced.
                if (!string.IsNullOrEmpty(_supplierVno))
                    return _supplierVno;
                // Reads the backing field rather than Invoice, so an invoice given only as
                // XmlString is seen here only after Invoice has been read once.
                if (_invoice == null || _invoice.AccountingSupplierParty == null || _invoice.AccountingSupplierParty.Party == null ||
                    _invoice.AccountingSupplierParty.Party.PartyIdentification == null || !_invoice.AccountingSupplierParty.Party.PartyIdentification.Any())
                    return _supplierVno;
                // Matches scheme VKN or TCKN in any letter case, and the first match in list order
                // wins. For example, identifiers [MERSISNO, VKN=1234567890] give "1234567890".
                // With no match the result is an empty string, which fails the check above, so the
                // lookup runs again on every read.
                IEnumerable<PartyIdentificationType> identifications = _invoice.AccountingSupplierParty.Party.PartyIdentification.Where(t => t.ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) || t.ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase));
                _supplierVno = identifications.Any() ? identifications.First().ID.Value : string.Empty;
                return _supplierVno;
            }
        }

        private string? _customerVno;
        public string? CustomerVno
        {
            get
            {
                if (!string.IsNullOrEmpty(_customerVno))
                    return _customerVno;
                // Same rules as SupplierVno, applied to the customer party.
                if (_invoice == null || _invoice.AccountingCustomerParty == null || _invoice.AccountingCustomerParty.Party == null ||
                    _invoice.AccountingCustomerParty.Party.PartyIdentification == null || !_invoice.AccountingCustomerParty.Party.PartyIdentification.Any())
                    return _customerVno;
                IEnumerable<PartyIdentificationType> identifications = _invoice.AccountingCustomerParty.Party.PartyIdentification.Where(t => t.ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) || t.ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase));
                _customerVno = identifications.Any() ? identifications.First().ID.Value : string.Empty;
                return _customerVno;
            }
        }

        #endregion Properties

        /// <summary>
        /// Xmlstring, Invoice ve Xsltbytes alanlarini null a ceker
        /// </summary>
        public void Clear()
        {
            XmlString = null;
            // A null invoice lets the next read deserialize XmlString again if one is set; the
            // kept SupplierVno and CustomerVno values are not reset here.
            Invoice = null;
            XsltBytes = null;
        }

        public StandardBusinessDocument? CreateEnvelopeFromInvoice(string envelopeId)
        {
            // Reading Invoice here also performs any pending deserialization, which SupplierVno
            // and CustomerVno below depend on.
            if (Invoice == null)
                return null;
            var repo = new CompanyRepository();
            var resSup = repo.GetTblEfatCari(SupplierVno);
            var supplierCompany = resSup == null ? null : resSup.Any() ? resSup.First() : null;
            var resCust = repo.GetTblEfatCari(CustomerVno);
            var customerCompany = resCust == null ? null : resCust.Any() ? resCust.First() : null;

            // Both parties must be found in the company records; the messages show the identifier
            // numbers that were looked up.
            if (supplierCompany == null)
                throw new Exception(string.Format("supplier icin {0} identifier degeri bulunamadi", _supplierVno));
            if (customerCompany == null)
                throw new Exception(string.Format("customer icin {0} identifier degeri bulunamadi", _customerVno));

            // The header is marked as a sender envelope, and its creation time is the invoice
            // IssueDate, which therefore must have a value.
            var sbd = new StandardBusinessDocument
            {
                StandardBusinessDocumentHeader = new StandardBusinessDocumentHeader
                {
                    DocumentIdentification =
                {
                    Type = Dorlevel.EFatura.Enums.EnvelopeType.etSenderEnvelope,
                    InstanceIdentifier = envelopeId,
                    CreationDateAndTime = Invoice.IssueDate.Value
                }
                }
            };

            string alias = supplierCompany.ALIAS;
            // If the alias holds no "pk", LastIndexOf returns -1 and Remove throws; the empty
            // catch then keeps the alias unchanged.
            try
            {
                if (alias.IndexOf("@", StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    var spiltedAlias = alias.Split("@".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (spiltedAlias.Length > 0)
                    {
                        spiltedAlias[0] = ReplaceLastOccurrence(spiltedAlias[0], "pk", "gb");
                        alias = string.Join("@", spiltedAlias);
                    }
                }
                else
                {
                    alias = ReplaceLastOccurrence(alias, "pk", "gb");
                }
            }
            catch { }

            var senderPartner = new Partner(alias);
            senderPartner.AddContactInformation(new ContactInformation(supplierCompany.TITLE, Enums.ContactTypeIdentifierType.itName));
            senderPartner.AddContactInformation(new ContactInformation(supplierCompany.IDENTIFIER, Enums.ContactTypeIdentifierType.itIdentifier));
            sbd.StandardBusinessDocumentHeader.AddSender(senderPartner);

            // The receiver alias is used exactly as stored, with no rewrite.
            var receiverPartner = new Partner(customerCompany.ALIAS);
            receiverPartner.AddContactInformation(new ContactInformation(customerCompany.TITLE, Enums.ContactTypeIdentifierType.itName));
            receiverPartner.AddContactInformation(new ContactInformation(customerCompany.IDENTIFIER, Enums.ContactTypeIdentifierType.itIdentifier));
            sbd.StandardBusinessDocumentHeader.AddReceiver(receiverPartner);

            // Packs the original XML text rather than a re-serialized Invoice, and types the
            // element from the invoice.
            sbd.Package.AddElement(XmlString, Invoice.GetElementType());

            return sbd;
        }

        private static string ReplaceLastOccurrence(string source, string find, string replace)
        {
            // The match ignores case, but the replacement is inserted as given. For example, "xPK"
            // with find "pk" and replace "gb" gives "xgb".
            int place = source.LastIndexOf(find, StringComparison.InvariantCultureIgnoreCase);
            return source.Remove(place, find.Length).Insert(place, replace);
        }
    }
}
