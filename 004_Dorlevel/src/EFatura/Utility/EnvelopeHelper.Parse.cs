/*
 * Turns the tax and note parts of a parsed UBL invoice line into row objects attached to a
 * TBLEFATKALEM, loads stored envelopes through EFaturaRepository, and builds reply envelopes
 * around an application response. The two parse methods are private and fill the line object
 * passed to them, so the caller creates the TBLEFATKALEM first and sets I_YEDEK1 if the tax rows
 * should carry a line id. Both lookups throw EnvelopeNotFoundException instead of returning null.
 * CreateEnvelope mirrors the parties of a received envelope so that the reply is addressed back to
 * where the document came from.
 */
using EFatura.Enums;
using EFatura.Utility;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Service;
using Dorlevel.Framework.Utils.Extensions;
using Dorlevel.EFatura.WebService;
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlevel.EFatura.Utility;

namespace EFatura.Utility
{
  public partial class EnvelopeHelper
    {
        /// <summary>
        /// Adds one TBLEFATKALEMTAX to the line for each subtotal under TaxTotal, then one for each
        /// subtotal under every WithholdingTaxTotal entry. All rows go through AddTax, so regular
        /// and withholding rows end up in the same collection, in that order. Each optional UBL
        /// amount is stored as null when it is absent, not as zero.
        /// </summary>
        private void ParseEFatKalemTax(Dorlevel.EFatura.Common.InvoiceLineType invoiceLineType, Dorlevel.EFatura.DataObjects.TBLEFATKALEM efatKalem)
        {
            // This typed null is the false branch of each conditional below, so an absent amount
            // gives a decimal? with no value.
            decimal? nullOne = null;
            // A line with no TaxTotal, or with an empty subtotal array, adds no regular tax rows,
            // but the withholding part below still runs.
            if (invoiceLineType.TaxTotal != null && invoiceLineType.TaxTotal.TaxSubtotal != null && invoiceLineType.TaxTotal.TaxSubtotal.Length > 0)
            {
                foreach (Dorlevel.EFatura.Common.TaxSubtotalType taxSubtotali in invoiceLineType.TaxTotal.TaxSubtotal)
                {
                    TBLEFATKALEMTAX tblefatkalemtax = new TBLEFATKALEMTAX()
                    {
                        TAXABLEAMOUNT = (taxSubtotali.TaxableAmount != null ? new decimal?(taxSubtotali.TaxableAmount.Value.ToDecimal()) : nullOne),
                        TAXAMOUNT = (taxSubtotali.TaxAmount != null ? new decimal?(taxSubtotali.TaxAmount.Value.ToDecimal()) : nullOne),
                        CALCULATIONSEQUENCENUMERIC = (taxSubtotali.CalculationSequenceNumeric != null ? new decimal?(taxSubtotali.CalculationSequenceNumeric.Value.ToDecimal()) : nullOne),
                        TRANSACTIONCURRENCYTAXAMOUNT = (taxSubtotali.TransactionCurrencyTaxAmount != null ? new decimal?(taxSubtotali.TransactionCurrencyTaxAmount.Value.ToDecimal()) : nullOne),
                        TAXPERCENT = (taxSubtotali.Percent != null ? new decimal?(taxSubtotali.Percent.Value.ToDecimal()) : nullOne),
                        BASEUNITMEASURE = (taxSubtotali.BaseUnitMeasure != null ? new decimal?(taxSubtotali.BaseUnitMeasure.Value.ToDecimal()) : nullOne),
                        PERUNITAMOUNT = (taxSubtotali.PerUnitAmount != null ? new decimal?(taxSubtotali.PerUnitAmount.Value.ToDecimal()) : nullOne)
                    };
                    // The row takes its line id from I_YEDEK1 on the line object, not from the UBL
                    // line ID. When I_YEDEK1 has no value, the id is 0.
                    tblefatkalemtax.INVOICELINEID = (efatKalem.I_YEDEK1.HasValue ? efatKalem.I_YEDEK1.Value : 0);
                    if (taxSubtotali.TaxCategory != null)
                    {
                        tblefatkalemtax.TAXEXEMPTIONREASON = (taxSubtotali.TaxCategory.TaxExemptionReason != null ? taxSubtotali.TaxCategory.TaxExemptionReason.Value : null);
                        // If Convert.ToInt32 rejects the exemption reason code, the exception is
                        // swallowed, the code is left unset, and the row is still added with its
                        // other fields.
                        try
                        {
                            tblefatkalemtax.TAXEXEMPTIONREASONCODE = (taxSubtotali.TaxCategory.TaxExemptionReasonCode != null ? new int?(Convert.ToInt32(taxSubtotali.TaxCategory.TaxExemptionReasonCode.Value)) : null);
                        }
                        catch
                        {
                        }
                        // NAME and TAXTYPECODE come only from the TaxScheme, so a category without
                        // a scheme leaves both unset.
                        if (taxSubtotali.TaxCategory.TaxScheme != null)
                        {
                            tblefatkalemtax.NAME = (taxSubtotali.TaxCategory.TaxScheme.Name != null ? taxSubtotali.TaxCategory.TaxScheme.Name.Value : null);
                            tblefatkalemtax.TAXTYPECODE = (taxSubtotali.TaxCategory.TaxScheme.TaxTypeCode != null ? taxSubtotali.TaxCategory.TaxScheme.TaxTypeCode.Value : null);
                        }
                    }
                    efatKalem.AddTax(tblefatkalemtax);
                }
            }
            // Withholding totals are handled separately from TaxTotal. A null or empty array skips
            // this part entirely.
            if (invoiceLineType.WithholdingTaxTotal != null && invoiceLineType.WithholdingTaxTotal.Length != 0)
            {
                Dorlevel.EFatura.Common.TaxTotalType[] withholdingTaxTotal = invoiceLineType.WithholdingTaxTotal;
                for (int j = 0; j < withholdingTaxTotal.Length; j++)
                {
                    // Each withholding total's own subtotal list is walked with the same field
                    // mapping as the regular taxes.
                    foreach (TaxSubtotalType taxSubtotali1 in withholdingTaxTotal[j].TaxSubtotal)
                    {
                        TBLEFATKALEMTAX tblefatkalemtax2 = new TBLEFATKALEMTAX()
                        {
                            TAXABLEAMOUNT = (taxSubtotali1.TaxableAmount != null ? new decimal?(taxSubtotali1.TaxableAmount.Value.ToDecimal()) : nullOne),
                            TAXAMOUNT = (taxSubtotali1.TaxAmount != null ? new decimal?(taxSubtotali1.TaxAmount.Value.ToDecimal()) : nullOne),
                            CALCULATIONSEQUENCENUMERIC = (taxSubtotali1.CalculationSequenceNumeric != null ? new decimal?(taxSubtotali1.CalculationSequenceNumeric.Value.ToDecimal()) : nullOne),
                            TRANSACTIONCURRENCYTAXAMOUNT = (taxSubtotali1.TransactionCurrencyTaxAmount != null ? new decimal?(taxSubtotali1.TransactionCurrencyTaxAmount.Value.ToDecimal()) : nullOne),
                            TAXPERCENT = (taxSubtotali1.Percent != null ? new decimal?(taxSubtotali1.Percent.Value.ToDecimal()) : nullOne),
                            BASEUNITMEASURE = (taxSubtotali1.BaseUnitMeasure != null ? new decimal?(taxSubtotali1.BaseUnitMeasure.Value.ToDecimal()) : nullOne),
                            PERUNITAMOUNT = (taxSubtotali1.PerUnitAmount != null ? new decimal?(taxSubtotali1.PerUnitAmount.Value.ToDecimal()) : nullOne)
                        };
                        // Same line id rule as for regular tax rows: I_YEDEK1, or 0 when it has no
                        // value.
                        tblefatkalemtax2.INVOICELINEID = (efatKalem.I_YEDEK1.HasValue ? efatKalem.I_YEDEK1.Value : 0);
                        if (taxSubtotali1.TaxCategory != null)
                        {
                            tblefatkalemtax2.TAXEXEMPTIONREASON = (taxSubtotali1.TaxCategory.TaxExemptionReason != null ? taxSubtotali1.TaxCategory.TaxExemptionReason.Value : null);
                            try
                            {
                                tblefatkalemtax2.TAXEXEMPTIONREASONCODE = (taxSubtotali1.TaxCategory.TaxExemptionReasonCode != null ? new int?(Convert.ToInt32(taxSubtotali1.TaxCategory.TaxExemptionReasonCode.Value)) : null);
                            }
                            catch
                            {
                            }
                            if (taxSubtotali1.TaxCategory.TaxScheme != null)
                            {
                                tblefatkalemtax2.NAME = (taxSubtotali1.TaxCategory.TaxScheme.Name != null ? taxSubtotali1.TaxCategory.TaxScheme.Name.Value : null);
                                tblefatkalemtax2.TAXTYPECODE = (taxSubtotali1.TaxCategory.TaxScheme.TaxTypeCode != null ? taxSubtotali1.TaxCategory.TaxScheme.TaxTypeCode.Value : null);
                            }
                        }
                        // Withholding rows are appended after the regular tax rows of the same
                        // line.
                        efatKalem.AddTax(tblefatkalemtax2);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the line one TBLEFATKALEMNOTES per UBL note, in the notes' order. Every note
        /// carries the line id parsed from the UBL line ID, unlike the tax rows, which use
        /// I_YEDEK1.
        /// </summary>
        private void ParseEFatKalemNotes(Dorlevel.EFatura.Common.InvoiceLineType invoiceLineType, Dorlevel.EFatura.DataObjects.TBLEFATKALEM efatKalem)
        {
            // Stays 0 when the line has no ID. For example, an ID of "3" gives 3.
            int result = 0;
            if (invoiceLineType.ID != null && invoiceLineType.ID.Value != null)
            {
                // TryParse sets result to 0 when the text is not an integer, so an ID like "3a"
                // also gives 0 rather than throwing.
                int.TryParse(invoiceLineType.ID.Value, out result);
            }
            // With no notes, the method returns before touching TblEfatKalemNotes, so any list
            // already on the line is kept. When notes exist, an earlier list is replaced, not
            // appended to.
            if (invoiceLineType.Note == null || !invoiceLineType.Note.Any())
            {
                return;
            }
            efatKalem.TblEfatKalemNotes = new List<TBLEFATKALEMNOTES>();
            Dorlevel.EFatura.Common.NoteType[] note = invoiceLineType.Note;
            for (int i = 0; i < note.Length; i++)
            {
                NoteType noteType = note[i];
                efatKalem.TblEfatKalemNotes.Add(new TBLEFATKALEMNOTES()
                {
                    NOTE = noteType.Value,
                    INVOICELINEID = result
                });
            }
        }

        /// <summary>
        /// Finds the stored envelope by instance identifier, branch code and ioType, and throws
        /// instead of returning null when none matches.
        /// </summary>
        public TBLEFATZARF GetEnvelopeWithBranchCode(string instanceIdentifier, short branchCode, byte ioType)
        {
            var envelope = EFaturaRepository.GetEnvelopeWithBranch(instanceIdentifier, branchCode, ioType);
            if (envelope == null)
            {
                throw new EnvelopeNotFoundException();
            }

            return envelope;
        }

        /// <summary>
        /// Same not-found rule as the branch lookup, keyed only by inckeyno.
        /// </summary>
        public TBLEFATZARF GetEnvelope(int inckeyno)
        {
            var envelope = EFaturaRepository.GetEnvelopeWithInckeyNo(inckeyno);
            if (envelope == null)
            {
                throw new EnvelopeNotFoundException();
            }

            return envelope;
        }

        /// <summary>
        /// Builds a reply envelope whose package holds the serialized application response. The
        /// parties of sendDocument are swapped: its receivers become the new sender, and its
        /// senders become the new receiver. Returns null when sendDocument, its header, or either
        /// party list is missing or empty.
        /// </summary>
        public Dorlevel.EFatura.Envelope.StandardBusinessDocument CreateEnvelope(Dorlevel.EFatura.Enums.EnvelopeType envelopeType, Dorlevel.EFatura.Envelope.StandardBusinessDocument sendDocument, Dorlevel.EFatura.MainDoc.ApplicationResponseType applicationResponse)
        {
            Dorlevel.EFatura.Envelope.StandardBusinessDocument standardBusinessDocument = new Dorlevel.EFatura.Envelope.StandardBusinessDocument();
            standardBusinessDocument.StandardBusinessDocumentHeader = new Dorlevel.EFatura.Envelope.StandardBusinessDocumentHeader();
            standardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.Type = envelopeType;
            // Fixed header values for every envelope built here. Only the envelope type varies
            // between calls.
            standardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.TypeVersion = "1.2";
            standardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.Standard = "UBLTR";
            standardBusinessDocument.xsiSchemaLocation = "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader PackageProxy_1_2.xsd";

            // Checked before any party is copied. A null result means no reply envelope is
            // produced, and the caller has to handle it.
            if (sendDocument == null || sendDocument.StandardBusinessDocumentHeader == null || sendDocument.StandardBusinessDocumentHeader.Receiver == null || sendDocument.StandardBusinessDocumentHeader.Receiver.Count() <= 0)
            {
                return null;
            }

            Dorlevel.EFatura.Envelope.Partner sender;

            if (sendDocument.StandardBusinessDocumentHeader != null && sendDocument.StandardBusinessDocumentHeader.Receiver != null && sendDocument.StandardBusinessDocumentHeader.Receiver.Any())
            {
                // The party that received sendDocument becomes the sender of the reply.
                standardBusinessDocument.StandardBusinessDocumentHeader.Sender = sendDocument.StandardBusinessDocumentHeader.Receiver;
            }
            else
            {
                sender = new Dorlevel.EFatura.Envelope.Partner("defaultpk");
                sender.AddContactInformation(new Dorlevel.EFatura.Envelope.ContactInformation("Unvan", ContactTypeIdentifierType.itName));
                sender.AddContactInformation(new Dorlevel.EFatura.Envelope.ContactInformation("Vno", ContactTypeIdentifierType.itIdentifier));
                standardBusinessDocument.StandardBusinessDocumentHeader.AddSender(sender);
            }

            // The sender list is checked only after the new sender has been set. If it is missing,
            // the partly built document is discarded and null is returned.
            if (sendDocument.StandardBusinessDocumentHeader == null || sendDocument.StandardBusinessDocumentHeader.Sender == null || sendDocument.StandardBusinessDocumentHeader.Sender.Count() <= 0)
            {
                return null;
            }

            Dorlevel.EFatura.Envelope.Partner reciever;

            if (sendDocument.StandardBusinessDocumentHeader != null && sendDocument.StandardBusinessDocumentHeader.Sender != null && sendDocument.StandardBusinessDocumentHeader.Sender.Any())
            {
                // The original sender becomes the receiver, so the reply goes back to it.
                standardBusinessDocument.StandardBusinessDocumentHeader.Receiver = sendDocument.StandardBusinessDocumentHeader.Sender;
            }
            else
            {
                reciever = new Dorlevel.EFatura.Envelope.Partner("defaultgb");
                reciever.AddContactInformation(new Dorlevel.EFatura.Envelope.ContactInformation("Unvan", ContactTypeIdentifierType.itName));
                reciever.AddContactInformation(new Dorlevel.EFatura.Envelope.ContactInformation("Vno", ContactTypeIdentifierType.itIdentifier));
                standardBusinessDocument.StandardBusinessDocumentHeader.AddReceiver(reciever);
            }

            // The response is serialized to an XML string and added to the package together with
            // its element type. applicationResponse is used only here, after both party checks
            // have passed.
            string xmlDocument = Serialization.SerializeObject(applicationResponse);
            standardBusinessDocument.Package.AddElement(xmlDocument, applicationResponse.GetElementType());

            return standardBusinessDocument;
        }
    }
}
