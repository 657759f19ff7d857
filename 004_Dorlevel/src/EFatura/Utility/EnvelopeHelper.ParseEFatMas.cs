/*
 * Converts a parsed invoice or despatch-advice document into a TBLEFATMAS record, together with
 * its line, tax and note collections. ParseEFatMas fills the counterparty, totals, tax breakdown,
 * order reference and type code from an InvoiceType. It then hands the same efatMas to the line
 * and tax parsers, which add to the lists it has just created. ParseEFatMasForDespatch does the
 * same for a DespatchAdviceType with far fewer fields. ParseExportInfo and ParseEfatKalemDelivery
 * copy export details from the first payment-means, delivery and shipment entries they find.
 */
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.Framework.Utils.Extensions;
using Dorlevel.EFatura.WebService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EFatura.Utility
{
    public partial class EnvelopeHelper
    {
        /// <summary>
        /// Builds the record for a despatch advice. Only the keys from efatura, the issue date,
        /// line items and notes are filled; no party, currency, totals or tax fields are mapped
        /// here.
        /// </summary>
        private TBLEFATMAS ParseEFatMasForDespatch(DespatchAdviceType despatchType, TBLEFATURA efatura, string ioType)
        {
            // DURUM and PROFILEID are fixed values. PROFILEID 4 is not produced by the invoice
            // mapping in ParseEFatMas, so despatch records can be told apart by it.
            var efatMas = new TBLEFATMAS
            {
                EFATINCKEYNO = efatura.INCKEYNO,
                FATIRS_NO = efatura.GIB_FATIRS_NO,
                FTIRSIP = ioType,
                DURUM = 2,
                UUID = efatura.UUID,
                PROFILEID = 4,
                SUBE_KODU = efatura.SUBE_KODU
            };

            // IssueDate is read without a null check, so the despatch document must carry an issue
            // date.
            efatMas.TARIH = despatchType.IssueDate.Value;
            efatMas.TIPI = 0;

            // The list must exist before ParseEfatKalemForDespatch runs, because that call
            // receives efatMas and works on this collection.
            efatMas.TblEfatKalems = new List<TBLEFATKALEM>();

            ParseEfatKalemForDespatch(despatchType, efatMas);
            
            // TblEfatNotes is assigned only when the document has at least one note; with no notes
            // the property keeps whatever value the object already had.
            if (despatchType.Note != null && despatchType.Note.Any())
            {
                efatMas.TblEfatNotes = new List<TBLEFATNOTES>();
                foreach (var item in despatchType.Note)
                {
                    efatMas.TblEfatNotes.Add(new TBLEFATNOTES
                    {
                        NOTE = item.Value
                    });
                }
            }


            return efatMas;
        }


        /// <summary>
        /// Builds the record for an invoice. ioType decides which party becomes the counterparty,
        /// and the parsed profile decides whether export data is read instead. After that come
        /// dates, currency, totals, tax splits, the order reference, the type code, then lines, tax
        /// rows and notes, in that order.
        /// </summary>
        private TBLEFATMAS ParseEFatMas(InvoiceType invoiceType, TBLEFATURA efatura, string ioType)
        {
            // Stays 0 when ProfileID is missing or empty, which is the same value an explicit
            // "TEMELFATURA" gets.
            byte profileId = 0;

            // String comparisons ignore case. For example, "ihracat" gives 2 and "HKS" gives 5.
            if (invoiceType.ProfileID != null && !string.IsNullOrEmpty(invoiceType.ProfileID.Value))
            {
                if (invoiceType.ProfileID.Value.Equals("TICARIFATURA", StringComparison.InvariantCultureIgnoreCase))
                {
                    profileId = 1;
                }
                else if (invoiceType.ProfileID.Value.Equals("TEMELFATURA", StringComparison.InvariantCultureIgnoreCase))
                {
                    profileId = 0;
                }
                else if (invoiceType.ProfileID.Value.Equals("IHRACAT", StringComparison.InvariantCultureIgnoreCase))
                {
                    profileId = 2;
                }
                else if (invoiceType.ProfileID.Value.Equals("HKS", StringComparison.InvariantCultureIgnoreCase))
                {
                    profileId = 5;
                }
                else if (invoiceType.ProfileID.Value.Equals("ENERJI", StringComparison.InvariantCultureIgnoreCase))
                {
                    profileId = 6;
                }
                else
                {
                    // Any non-empty profile outside the listed strings falls into this catch-all
                    // value.
                    profileId = 3;
                }
            }

            // The keys, number and UUID are copied from the stored efatura row. DURUM is fixed at
            // 2 for every parsed invoice.
            var efatMas = new TBLEFATMAS
            {
                EFATINCKEYNO = efatura.INCKEYNO,
                FATIRS_NO = efatura.GIB_FATIRS_NO,
                FTIRSIP = ioType,
                DURUM = 2,
                UUID = efatura.UUID,
                PROFILEID = profileId,
                SUBE_KODU = efatura.SUBE_KODU
            };

            // When ioType is "2", the supplier party becomes the counterparty. In every other case
            // the export branch or the customer party is used.
            if (ioType.Equals("2", StringComparison.InvariantCultureIgnoreCase))
            {
                if (invoiceType.AccountingSupplierParty != null)
                {
                    if (invoiceType.AccountingSupplierParty.Party != null)
                    {
                        if (invoiceType.AccountingSupplierParty.Party.PartyIdentification != null && invoiceType.AccountingSupplierParty.Party.PartyIdentification.Any())
                        {
                            // Keeps only identifications whose schemeID is VKN or TCKN, compared
                            // without regard to case. All other schemes are ignored.
                            var identificationList = invoiceType.AccountingSupplierParty.Party.PartyIdentification.Where(t =>
                                t.ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) ||
                                t.ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase));

                            if (identificationList.Any())
                            {
                                // Only the first match is used, and the other field is set to
                                // empty. For example, with [TCKN 111, VKN 222], CARI_TCKIMLIKNO
                                // becomes 111 and CARI_VERGINUMARASI becomes "", even though a VKN
                                // exists.
                                efatMas.CARI_VERGINUMARASI = identificationList.First().ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) ?
                                           identificationList.First().ID.Value : string.Empty;
                                efatMas.CARI_TCKIMLIKNO = identificationList.First().ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase) ?
                                           identificationList.First().ID.Value : string.Empty;
                            }

                            if (invoiceType.AccountingSupplierParty.Party.PostalAddress != null)
                            {
                                // The street is cut to 100 characters, and the district below to
                                // 50. The city name is copied with no length limit.
                                efatMas.CARI_ADRES = (invoiceType.AccountingSupplierParty.Party.PostalAddress.StreetName != null &&
                                    !string.IsNullOrEmpty(invoiceType.AccountingSupplierParty.Party.PostalAddress.StreetName.Value))
                                    ? invoiceType.AccountingSupplierParty.Party.PostalAddress.StreetName.Value.Length <= 100
                                    ? invoiceType.AccountingSupplierParty.Party.PostalAddress.StreetName.Value
                                    : invoiceType.AccountingSupplierParty.Party.PostalAddress.StreetName.Value.Substring(0, 100)
                                     : string.Empty;
                                // The country code is always set to "TR", whatever country the
                                // address holds.
                                efatMas.CARI_ULKEKODU = "TR";
                                efatMas.CARI_IL = invoiceType.AccountingSupplierParty.Party.PostalAddress.CityName != null &&
                                    invoiceType.AccountingSupplierParty.Party.PostalAddress.CityName.Value != null
                                    ? invoiceType.AccountingSupplierParty.Party.PostalAddress.CityName.Value : string.Empty;
                                efatMas.CARI_ILCE = (invoiceType.AccountingSupplierParty.Party.PostalAddress.CitySubdivisionName != null &&
                                    !string.IsNullOrEmpty(invoiceType.AccountingSupplierParty.Party.PostalAddress.CitySubdivisionName.Value))
                                    ? invoiceType.AccountingSupplierParty.Party.PostalAddress.CitySubdivisionName.Value.Length <= 50
                                    ? invoiceType.AccountingSupplierParty.Party.PostalAddress.CitySubdivisionName.Value
                                    : invoiceType.AccountingSupplierParty.Party.PostalAddress.CitySubdivisionName.Value.Substring(0, 50)
                                     : string.Empty;
                            }

                            // The party name is cut to 100 characters. A missing or empty name
                            // gives string.Empty, which lets the Person fallback below take over.
                            efatMas.CARI_ISIM = (invoiceType.AccountingSupplierParty.Party.PartyName != null &&
                                invoiceType.AccountingSupplierParty.Party.PartyName.Name != null &&
                                !string.IsNullOrEmpty(invoiceType.AccountingSupplierParty.Party.PartyName.Name.Value))
                                ? invoiceType.AccountingSupplierParty.Party.PartyName.Name.Value.Length <= 100
                                ? invoiceType.AccountingSupplierParty.Party.PartyName.Name.Value
                                : invoiceType.AccountingSupplierParty.Party.PartyName.Name.Value.Substring(0, 100)
                                : string.Empty;


                            // The fallback joins the first and family names with a space. When
                            // both name parts are null, the formatted value is a single space, so
                            // CARI_ISIM is no longer empty.
                            if (string.IsNullOrEmpty(efatMas.CARI_ISIM) && invoiceType.AccountingSupplierParty.Party.Person != null)
                            {
                                efatMas.CARI_ISIM = string.Format("{0} {1}",
                                    invoiceType.AccountingSupplierParty.Party.Person.FirstName == null ? string.Empty : invoiceType.AccountingSupplierParty.Party.Person.FirstName.Value,
                                    invoiceType.AccountingSupplierParty.Party.Person.FamilyName == null ? string.Empty : invoiceType.AccountingSupplierParty.Party.Person.FamilyName.Value).
                                    SafeSubstring(0, 100);
                            }
                        }

                        // Prefers the tax number and uses the identity number only when the tax
                        // number is empty. This runs even when no identifications were present, so
                        // CARIKOD then takes whatever CARI_TCKIMLIKNO already holds.
                        efatMas.CARIKOD = !string.IsNullOrEmpty(efatMas.CARI_VERGINUMARASI) ?
                            efatMas.CARI_VERGINUMARASI : efatMas.CARI_TCKIMLIKNO;
                    }
                }
            }
            else if (profileId == 2) //Explort satısları
            {
                // For export profiles, no AccountingCustomerParty data is read. Buyer, payment and
                // delivery-terms data come from ParseExportInfo instead.
                ParseExportInfo(invoiceType, efatMas);
            }
            else
            {
                // The customer branch mirrors the supplier branch. Here, however, the address and
                // district are copied without truncation, and there is no Person fallback for the
                // name.
                if (invoiceType.AccountingCustomerParty != null)
                {
                    if (invoiceType.AccountingCustomerParty.Party != null)
                    {
                        if (invoiceType.AccountingCustomerParty.Party.PartyIdentification != null && invoiceType.AccountingCustomerParty.Party.PartyIdentification.Any())
                        {
                            var identificationList = invoiceType.AccountingCustomerParty.Party.PartyIdentification.
                                Where(t =>
                                t.ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) ||
                                t.ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase));

                            if (identificationList.Any())
                            {
                                efatMas.CARI_VERGINUMARASI = identificationList.First().ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) ?
                                        identificationList.First().ID.Value : string.Empty;
                                efatMas.CARI_TCKIMLIKNO = identificationList.First().ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase) ?
                                        identificationList.First().ID.Value : string.Empty;
                            }

                            if (invoiceType.AccountingCustomerParty.Party.PostalAddress != null)
                            {
                                efatMas.CARI_ADRES = invoiceType.AccountingCustomerParty.Party.PostalAddress.StreetName != null ?
                                                invoiceType.AccountingCustomerParty.Party.PostalAddress.StreetName.Value : string.Empty;
                                efatMas.CARI_ULKEKODU = "TR";

                                if (efatMas.CARI_ULKEKODU != null && efatMas.CARI_ULKEKODU.Length > 4)
                                {
                                    efatMas.CARI_ULKEKODU = efatMas.CARI_ULKEKODU.Substring(0, 4);
                                }

                                efatMas.CARI_IL = invoiceType.AccountingCustomerParty.Party.PostalAddress.CityName != null &&
                                    invoiceType.AccountingCustomerParty.Party.PostalAddress.CityName.Value != null
                                    ? invoiceType.AccountingCustomerParty.Party.PostalAddress.CityName.Value : string.Empty;
                                efatMas.CARI_ILCE = invoiceType.AccountingCustomerParty.Party.PostalAddress.CitySubdivisionName != null ?
                                                invoiceType.AccountingCustomerParty.Party.PostalAddress.CitySubdivisionName.Value : string.Empty;
                            }

                            // The name is checked only for null, not for empty. An empty name
                            // therefore passes through as an empty string, and values over 100
                            // characters are cut to 100.
                            efatMas.CARI_ISIM = (invoiceType.AccountingCustomerParty.Party.PartyName != null &&
                                invoiceType.AccountingCustomerParty.Party.PartyName.Name != null && invoiceType.AccountingCustomerParty.Party.PartyName.Name.Value != null) ? invoiceType.AccountingCustomerParty.Party.PartyName.Name.Value.Length <= 100
                                ? invoiceType.AccountingCustomerParty.Party.PartyName.Name.Value
                                : invoiceType.AccountingCustomerParty.Party.PartyName.Name.Value.Substring(0, 100) : string.Empty;
                        }

                        efatMas.CARIKOD = !string.IsNullOrEmpty(efatMas.CARI_VERGINUMARASI) ?
                            efatMas.CARI_VERGINUMARASI : efatMas.CARI_TCKIMLIKNO;
                    }
                }
            }

            // IssueDate and DocumentCurrencyCode are read without null checks, so every invoice
            // reaching this point must carry both.
            efatMas.TARIH = invoiceType.IssueDate.Value;
            // The comparison with "TRY" is exact and case-sensitive. Any other code, including
            // "try", is resolved through EFaturaRepository.GetDorlevelCurrencyCode.
            efatMas.DOVIZTIP = invoiceType.DocumentCurrencyCode.Value == "TRY" ? (byte)0 :
                EFaturaRepository.GetDorlevelCurrencyCode(invoiceType.DocumentCurrencyCode.Value);

            // Defaults to 1 when the rate is missing or not positive. For example, a rate of 0 or
            // -2 is stored as 1, while 32.5 is stored as is.
            var taxExchangeRate = (invoiceType.PricingExchangeRate != null && invoiceType.PricingExchangeRate.CalculationRate != null &&
                invoiceType.PricingExchangeRate.CalculationRate.DoubleValue.ToDecimal() > decimal.Zero) ? invoiceType.PricingExchangeRate.CalculationRate.DoubleValue.ToDecimal() : decimal.One;

            efatMas.F_YEDEK2 = taxExchangeRate;

            if (invoiceType.LegalMonetaryTotal != null)
            {
                // PayableAmount is stored in both the currency and the general total fields with
                // no conversion by the exchange rate. The same holds for TaxExclusiveAmount in
                // both gross fields.
                efatMas.DOVIZTUTAR = invoiceType.LegalMonetaryTotal.PayableAmount.Value.ToDecimal();
                efatMas.GENELTOPLAM = invoiceType.LegalMonetaryTotal.PayableAmount.Value.ToDecimal();
                efatMas.BRUTTUTAR = invoiceType.LegalMonetaryTotal.TaxExclusiveAmount.Value.ToDecimal();
                efatMas.DOVIZBRUTTUTAR = invoiceType.LegalMonetaryTotal.TaxExclusiveAmount.Value.ToDecimal();

                if (invoiceType.LegalMonetaryTotal.AllowanceTotalAmount != null)
                {
                    // F_YEDEK1 first receives the allowance total. It may be replaced further down
                    // by the OIV sum.
                    efatMas.F_YEDEK1 = invoiceType.LegalMonetaryTotal.AllowanceTotalAmount.Value.ToDecimal();
                }
            }

            // Only the first TaxTotal is used. KDV and DOVIZKDV receive its whole TaxAmount, which
            // covers all of its subtotals, not just the KDV ones.
            if (invoiceType.TaxTotal != null && invoiceType.TaxTotal.Length > 0)
            {
                TaxTotalType taxTotal = invoiceType.TaxTotal[0];
                efatMas.KDV = (decimal)taxTotal.TaxAmount.Value;
                efatMas.DOVIZKDV = (decimal)taxTotal.TaxAmount.Value;

                if (taxTotal.TaxSubtotal != null && taxTotal.TaxSubtotal.Length > 0)
                {
                    // A subtotal counts as OTV when its scheme name contains "OTV" or its
                    // TaxTypeCode is one of the listed codes. The KDV and OIV filters below work
                    // the same way, each with its own text and codes.
                    var otvItems = taxTotal.TaxSubtotal.Where(t => t.TaxCategory.TaxScheme != null && (
                        (t.TaxCategory.TaxScheme.Name != null && !string.IsNullOrEmpty(t.TaxCategory.TaxScheme.Name.Value) && t.TaxCategory.TaxScheme.Name.Value.IndexOf("OTV", StringComparison.InvariantCultureIgnoreCase) != -1)
                        || (t.TaxCategory.TaxScheme.TaxTypeCode != null && t.TaxCategory.TaxScheme.TaxTypeCode.Value != null
                            && t.TaxCategory.TaxScheme.TaxTypeCode.Value.isInList("0071", "0073", "0074", "0075", "0076", "0077"))));

                    var kdvItems = taxTotal.TaxSubtotal.Where(t => t.TaxCategory.TaxScheme != null && (
                        (t.TaxCategory.TaxScheme.Name != null && !string.IsNullOrEmpty(t.TaxCategory.TaxScheme.Name.Value) && t.TaxCategory.TaxScheme.Name.Value.IndexOf("KDV", StringComparison.InvariantCultureIgnoreCase) != -1)
                        || (t.TaxCategory.TaxScheme.TaxTypeCode != null && t.TaxCategory.TaxScheme.TaxTypeCode.Value != null 
                            && t.TaxCategory.TaxScheme.TaxTypeCode.Value.isInList("0015"))));

                    var oivItems = taxTotal.TaxSubtotal.Where(t => t.TaxCategory.TaxScheme != null && ((t.TaxCategory.TaxScheme.Name != null && !string.IsNullOrEmpty(t.TaxCategory.TaxScheme.Name.Value) && t.TaxCategory.TaxScheme.Name.Value.IndexOf("OIV", StringComparison.InvariantCultureIgnoreCase) != -1)
                        ||(t.TaxCategory.TaxScheme.TaxTypeCode != null && t.TaxCategory.TaxScheme.TaxTypeCode.Value != null && t.TaxCategory.TaxScheme.TaxTypeCode.Value.isInList("4081"))));

                    // OTV holds the sum of all matching subtotals. OTVTIP takes the TaxTypeCode of
                    // the first matching subtotal only.
                    if (otvItems.Any())
                    {
                        efatMas.OTV = (decimal)otvItems.Sum(t => t.TaxAmount.Value);
                        efatMas.OTVTIP = otvItems.First().TaxCategory.TaxScheme.TaxTypeCode.Value;
                        efatMas.DOVIZOTV = efatMas.OTV;
                    }

                    // When OIV subtotals exist, their sum overwrites the allowance total written
                    // into F_YEDEK1 above.
                    if (oivItems.Any())
                    {
                        efatMas.F_YEDEK1 = oivItems.Sum(t => t.TaxAmount.Value).ToDecimal();
                    }

                    if (kdvItems.Any())
                    {
                        // Each KDV subtotal fills a numbered pair of properties found by
                        // reflection. The first fills KDV1O and KDV1T, the second fills KDV2O and
                        // KDV2T, and so on. When a numbered property does not exist on TBLEFATMAS,
                        // GetProperty returns null and that value is skipped.
                        for (int i = 0; i < kdvItems.Count(); i++)
                        {
                            var kdvItem = kdvItems.ElementAt(i);

                            // The rate is taken from Percent when present. Otherwise it is derived
                            // from the amounts, as long as the taxable amount is not effectively
                            // zero; the 1e-9 check avoids a division by zero.
                            var kdvOran = efatMas.GetType().GetProperty(String.Format("KDV{0}O", i + 1));

                            if (kdvOran != default(System.Reflection.PropertyInfo))
                            {
                                if (kdvItem.Percent != null)
                                {
                                    kdvOran.SetValue(efatMas, kdvItem.Percent.Value.ToDecimal(), null);
                                }
                                else if (kdvItem.TaxableAmount != null && Math.Abs(kdvItem.TaxableAmount.Value) > 1e-9)
                                {
                                    // The derived rate is tax * 100 / taxable, rounded to whole
                                    // numbers. For example, 19.8 on 110 gives 1980 / 110 = 18, and
                                    // 9 on 100 gives 9.
                                    kdvOran.SetValue(efatMas, Math.Round((kdvItem.TaxAmount.Value.ToDecimal() * 100) /
                                        kdvItem.TaxableAmount.Value.ToDecimal(), 0), null);
                                }
                            }

                            // The subtotal's tax amount goes into KDV{n}T whether or not a rate
                            // could be set for that index.
                            var kdvToplam = efatMas.GetType().GetProperty(String.Format("KDV{0}T", i + 1));

                            if (kdvToplam != default(PropertyInfo))
                            {
                                kdvToplam.SetValue(efatMas, kdvItem.TaxAmount.Value.ToDecimal(), null);
                            }
                        }
                    }
                }
            }

            if (invoiceType.OrderReference != null)
            {
                // A missing or empty order ID gives null rather than empty. Longer IDs are cut to
                // 15 characters, so "ORD-2024-000123456" is stored as its first 15 characters.
                efatMas.SIPARISNO = (invoiceType.OrderReference.ID == null || string.IsNullOrEmpty(invoiceType.OrderReference.ID.Value)) ? null :
                     invoiceType.OrderReference.ID.Value.Length <= 15 ? invoiceType.OrderReference.ID.Value : invoiceType.OrderReference.ID.Value.Substring(0, 15);


                // The order date is copied only when it is a real date, so a default DateTime
                // leaves SIPARIS_TARIH unchanged.
                if (invoiceType.OrderReference.IssueDate != null && invoiceType.OrderReference.IssueDate.Value != default(DateTime)
                    && invoiceType.OrderReference.IssueDate.Value != DateTime.MinValue)
                {
                    efatMas.SIPARIS_TARIH = invoiceType.OrderReference.IssueDate.Value;
                }
            }

            // InvoiceTypeCode is matched exactly and case-sensitively. A lower-case or unknown
            // code falls to the default of 0.
            switch (invoiceType.InvoiceTypeCode.Value)
            {
                case "IADE":
                    efatMas.TIPI = 1;
                    break;
                case "IHRACKAYITLI":
                    efatMas.TIPI = 2;
                    break;
                case "TEVKIFAT":
                    efatMas.TIPI = 3;
                    break;
                case "OZELMATRAH":
                    efatMas.TIPI = 4;
                    break;
                case "ISTISNA":
                    efatMas.TIPI = 5;
                    break;
                case "SGK":
                    efatMas.TIPI = 6;
                    break;
                case "KOMISYONCU":
                    efatMas.TIPI = 7;
                    break;
                // A sales invoice under the HKS profile gets its own type, 8. This reads
                // ProfileID.Value directly, so ProfileID must be present for SATIS invoices.
                case "SATIS":
                    if (invoiceType.ProfileID.Value.Equals("HKS", StringComparison.InvariantCultureIgnoreCase))
                    {
                        efatMas.TIPI = 8;
                    }
                    else
                    {
                        efatMas.TIPI = 0;
                    }
                    break;
                case "TEVKIFATIADE":
                    efatMas.TIPI = 9;
                    break;
                case "SARJ":
                    efatMas.TIPI = 10;
                    break;
                case "SARJANLIK":
                    efatMas.TIPI = 11;
                    break;
                default:
                    efatMas.TIPI = 0;
                    break;
            }

            // Keeps the raw document currency code next to the numeric code resolved into
            // DOVIZTIP.
            efatMas.S_YEDEK1 = invoiceType.DocumentCurrencyCode.Value;

            // Both lists are created empty here, before ParseEFatKalem and ParseEFatMasTax receive
            // efatMas and fill them. Reversing this order would hand those methods the lists'
            // previous values.
            efatMas.TblEfatKalems = new List<TBLEFATKALEM>();
            efatMas.TblEfatMasTaxes = new List<TBLEFATMASTAX>();

            ParseEFatKalem(invoiceType, efatMas);
            ParseEFatMasTax(invoiceType, efatMas);

            // As in the despatch path, notes are added only when present, one TBLEFATNOTES per
            // note value, in document order.
            if (invoiceType.Note != null && invoiceType.Note.Any())
            {
                efatMas.TblEfatNotes = new List<TBLEFATNOTES>();
                foreach (var item in invoiceType.Note)
                {
                    efatMas.TblEfatNotes.Add(new TBLEFATNOTES
                    {
                        NOTE = item.Value
                    });
                }
            }

            return efatMas;
        }

        /// <summary>
        /// Fills export-only fields from the invoice. Each of its three parts runs independently,
        /// so a missing buyer does not stop payment or delivery-terms data from being read.
        /// </summary>
        private void ParseExportInfo(InvoiceType invoiceType, TBLEFATMAS efatMas)
        {
            if (invoiceType.BuyerCustomerParty != null && invoiceType.BuyerCustomerParty.Party != null)
            {
                ParseExportBuyer(invoiceType, efatMas);
            }

            if (invoiceType.PaymentMeans != null && invoiceType.PaymentMeans.Length > 0)
            {
                // Only the first payment-means entry is read. Its code is used only when non-empty
                // and goes through SafeSubstring with a length of 5.
                var paymentMeansType = invoiceType.PaymentMeans[0];
                if (paymentMeansType != null && paymentMeansType.PaymentMeansCode != null
                   && !string.IsNullOrEmpty(paymentMeansType.PaymentMeansCode.Value))
                {
                    efatMas.PAYMENTMEANSCODE = paymentMeansType.PaymentMeansCode.Value.SafeSubstring(0, 5);
                }
            }

            // Delivery terms come from the first delivery of the first invoice line only; other
            // lines are not checked. DLVTERMSID becomes empty when any step of that chain is
            // missing.
            if (invoiceType.InvoiceLine != null && invoiceType.InvoiceLine.Length > 0 && invoiceType.InvoiceLine[0] != null)
            {
                var invoiceLineTye = invoiceType.InvoiceLine[0];
                if (invoiceLineTye.Delivery != null && invoiceLineTye.Delivery.Length > 0 && invoiceLineTye.Delivery[0] != null)
                {
                    var deliveryType = invoiceLineTye.Delivery[0];

                    efatMas.DLVTERMSID = (deliveryType.DeliveryTerms != null && deliveryType.DeliveryTerms.Length != 0 && deliveryType.DeliveryTerms[0] != null && deliveryType.DeliveryTerms[0].ID != null) ?
                        deliveryType.DeliveryTerms[0].ID.Value.SafeSubstring(0, 5) : string.Empty;
                }
            }
        }

        /// <summary>
        /// Copies delivery address, customs ID and transport mode from a line's first Delivery
        /// entry into the given line record.
        /// </summary>
        private void ParseEfatKalemDelivery(InvoiceLineType invoiceLineType, TBLEFATKALEM efatKalem)
        {
            // Both early returns leave every delivery field on efatKalem untouched, not cleared.
            if (invoiceLineType.Delivery == null || invoiceLineType.Delivery.Length == 0)
            {
                return;
            }

            var deliveryType = invoiceLineType.Delivery[0];

            if (deliveryType == null || deliveryType.DeliveryAddress == null)
            {
                return;
            }

            // A missing address element gives null. Present values go through SafeSubstring with
            // the column length shown, for example 50 for the street and 10 for the building
            // number.
            efatKalem.DLVADDSTREET = deliveryType.DeliveryAddress.StreetName != null ?
                deliveryType.DeliveryAddress.StreetName.Value.SafeSubstring(0, 50) : null;

            efatKalem.DLVADDBUILDNAME = deliveryType.DeliveryAddress.BuildingName != null ?
                deliveryType.DeliveryAddress.BuildingName.Value.SafeSubstring(0, 10) : null;

            efatKalem.DLVADDBUILDNUMBER = deliveryType.DeliveryAddress.BuildingNumber != null ?
                deliveryType.DeliveryAddress.BuildingNumber.Value.SafeSubstring(0, 10) : null;


            efatKalem.DLVADDCITYNAME = deliveryType.DeliveryAddress.CityName != null ?
                deliveryType.DeliveryAddress.CityName.Value.SafeSubstring(0, 30) : null;

            efatKalem.DLVADDCOUNTRY = deliveryType.DeliveryAddress.Country != null && 
                deliveryType.DeliveryAddress.Country.Name != null ?
                deliveryType.DeliveryAddress.Country.Name.Value.SafeSubstring(0, 30) : null;

            efatKalem.DLVADDPOSTALZONE = deliveryType.DeliveryAddress.PostalZone != null ?
                deliveryType.DeliveryAddress.PostalZone.Value.SafeSubstring(0, 10) : null;

            // Unlike the address fields, a missing customs ID gives string.Empty rather than null.
            // Only the first goods item is checked.
            if (deliveryType.Shipment == null || deliveryType.Shipment.GoodsItem == null || deliveryType.Shipment.GoodsItem.Length == 0
                || deliveryType.Shipment.GoodsItem[0] == null || deliveryType.Shipment.GoodsItem[0].RequiredCustomsID == null
                || string.IsNullOrEmpty(deliveryType.Shipment.GoodsItem[0].RequiredCustomsID.Value))
            {
                efatKalem.DLVSHPGOODCUSTOMID = string.Empty;
            }
            else
            {
                efatKalem.DLVSHPGOODCUSTOMID = deliveryType.Shipment.GoodsItem[0].RequiredCustomsID.Value.SafeSubstring(0, 35);
            }

            // The transport mode comes from the first shipment stage only. A missing or empty code
            // also gives string.Empty, and present values are limited to 10 characters.
            if (deliveryType.Shipment == null || deliveryType.Shipment.ShipmentStage == null || deliveryType.Shipment.ShipmentStage.Length == 0
                || deliveryType.Shipment.ShipmentStage[0] == null
                || deliveryType.Shipment.ShipmentStage[0].TransportModeCode == null
                || string.IsNullOrEmpty(deliveryType.Shipment.ShipmentStage[0].TransportModeCode.Value))
            {
                efatKalem.DLVSHPTRAMODECODE = string.Empty;
            }
            else
            {
                efatKalem.DLVSHPTRAMODECODE = deliveryType.Shipment.ShipmentStage[0].TransportModeCode.Value.SafeSubstring(0, 10);
            }
        }
    }
}
