/*
 * Maps deserialized invoice and despatch-advice objects into database entity rows. A master record
 * (TBLEFATMAS or TBLEIRSMAS) receives buyer data, document-level tax rows and one line entity per
 * document line. ParseEFatKalem drives the invoice path: it builds each TBLEFATKALEM from the
 * line's own elements, passes it to ParseEFatKalemTax, ParseEfatKalemDelivery,
 * ParseDeliveryPackage and ParseEFatKalemNotes, and then adds it to the master's line list. Line
 * entities copy the master's INCKEYNO, so the master key should be assigned before these methods
 * run. Free-text values are cut to fixed lengths, and line numbers that fail to parse as integers
 * become 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Xsl;
using Dorlevel.EFatura;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.Framework.Utils.Extensions;
using Dorlevel.EFatura.WebService;
using AttachmentType = Dorlevel.EFatura.Common.AttachmentType;
using CreditNoteLineType = Dorlevel.EFatura.Common.CreditNoteLineType;
using CustomerPartyType = Dorlevel.EFatura.Common.CustomerPartyType;
using DateType = Dorlevel.EFatura.Common.DateType;
using DespatchAdviceType = Dorlevel.EFatura.MainDoc.DespatchAdviceType;
using DespatchLineType = Dorlevel.EFatura.Common.DespatchLineType;
using DocumentReferenceType = Dorlevel.EFatura.Common.DocumentReferenceType;
using ExtensionContentType = Dorlevel.EFatura.Common.ExtensionContentType;
using IDType = Dorlevel.EFatura.Common.IDType;
using IdentifierType = Dorlevel.EFatura.Common.IdentifierType;
using InvoiceLineType = Dorlevel.EFatura.Common.InvoiceLineType;
using InvoiceType = Dorlevel.EFatura.MainDoc.InvoiceType;
using ItemType = Dorlevel.EFatura.Common.ItemType;
using LocationType = Dorlevel.EFatura.Common.LocationType;
using MonetaryTotalType = Dorlevel.EFatura.Common.MonetaryTotalType;
using PartyType = Dorlevel.EFatura.Common.PartyType;
using PaymentMeansType = Dorlevel.EFatura.Common.PaymentMeansType;
using PaymentTermsType = Dorlevel.EFatura.Common.PaymentTermsType;
using PaymentType = Dorlevel.EFatura.Common.PaymentType;
using PriceType = Dorlevel.EFatura.Common.PriceType;
using QuantityType = Dorlevel.EFatura.Common.QuantityType;
using SignatureType = Dorlevel.EFatura.Common.SignatureType;
using SupplierPartyType = Dorlevel.EFatura.Common.SupplierPartyType;
using ProfileIDType = Dorlevel.EFatura.Common.ProfileIDType;
using PackageType = Dorlevel.EFatura.Common.PackageType;

namespace EFatura.Utility
{
    public partial class EnvelopeHelper
    {
        /// <summary>
        /// Creates one TBLEFATKALEMDELIVERY per non-null ActualPackage found under every Delivery,
        /// Shipment and TransportHandlingUnit of the line, and hands each one to
        /// efatKalem.AddDelivery. For example, two deliveries that each hold one unit with two
        /// packages yield four rows, and all four carry the same INVOICELINEID. A null entry at any
        /// level is skipped and the walk continues.
        /// </summary>
        private void ParseDeliveryPackage(InvoiceLineType invoiceLineType, TBLEFATKALEM efatKalem)
        {
            // This is the line number for every package row. It stays 0 when the line has no ID or
            // when the ID text is not an integer, because int.TryParse writes 0 on failure: "12"
            // gives 12, but "12a" gives 0.
            var linesira = 0;
            if ((invoiceLineType.ID != null) && (invoiceLineType.ID.Value != null))
            {
                int.TryParse(invoiceLineType.ID.Value, out linesira);
            }

            // A line with no deliveries produces no package rows, and the line number parsed above
            // then goes unused.
            if ((invoiceLineType.Delivery == null) || (invoiceLineType.Delivery.Length == 0))
            {
                return;
            }

            foreach (var delivery in invoiceLineType.Delivery)
            {
                // Shipment and its handling units are optional for each delivery. A delivery that
                // lacks them is passed over, and the loop moves on to the next delivery.
                if ((delivery != null) && (delivery.Shipment != null) && (delivery.Shipment.TransportHandlingUnit != null) && (delivery.Shipment.TransportHandlingUnit.Length > 0))
                {
                    foreach (var unit in delivery.Shipment.TransportHandlingUnit)
                    {
                        if ((unit != null) && (unit.ActualPackage != null) && (unit.ActualPackage.Length > 0))
                        {
                            foreach (var package in unit.ActualPackage)
                            {
                                if (package != null)
                                {
                                    // The initializer gives every string field an empty value and
                                    // the quantity zero, so a field whose source element is absent
                                    // still ends up non-null. EFATMASINC falls back to 0 when the
                                    // line entity's master key is null, so this method should run
                                    // after EFATMASINC is set on efatKalem, as ParseEFatKalem
                                    // does.
                                    var efatKalemDelivery = new TBLEFATKALEMDELIVERY
                                    {
                                        EFATMASINC = efatKalem.EFATMASINC ?? 0, INVOICELINEID = linesira, DLVSHPTRAHNDACTID = string.Empty, DLVSHPTRAHNDACTQUANTITY = decimal.Zero, DLVSHPTRAHNDACTPCKTYPCODE = string.Empty
                                    };
                                    // The package ID and the packaging type code go through
                                    // SafeSubstring with limits of 20 and 10. A missing element
                                    // yields an empty string, and a missing quantity stays zero
                                    // rather than null.
                                    efatKalemDelivery.DLVSHPTRAHNDACTID = package.ID != null ? package.ID.Value.SafeSubstring(0, 20) : string.Empty;
                                    efatKalemDelivery.DLVSHPTRAHNDACTQUANTITY = package.Quantity != null ? package.Quantity.Value.ToDecimal() : decimal.Zero;
                                    efatKalemDelivery.DLVSHPTRAHNDACTPCKTYPCODE = package.PackagingTypeCode != null ? package.PackagingTypeCode.Value.SafeSubstring(0, 10) : string.Empty;
                                    efatKalem.AddDelivery(efatKalemDelivery);
                                }
                            }
                        }
                    }
                }
            }
        }




        /// <summary>
        /// Copies buyer identity and address from BuyerCustomerParty.Party onto the master record's
        /// CARI_ fields. BuyerCustomerParty and its Party are read without null checks, so callers
        /// must supply both.
        /// </summary>
        private void ParseExportBuyer(InvoiceType invoiceType, TBLEFATMAS efatMas)
        {
            // CARI_VERGINUMARASI and CARI_VERGIDAIRESI are overwritten only when the source value
            // is non-empty. Otherwise any value already on efatMas survives.
            if ((invoiceType.BuyerCustomerParty.Party.PartyTaxScheme != null) && (invoiceType.BuyerCustomerParty.Party.PartyTaxScheme.CompanyID != null) && !string.IsNullOrEmpty(invoiceType.BuyerCustomerParty.Party.PartyTaxScheme.CompanyID.Value))
            {

                efatMas.CARI_VERGINUMARASI = invoiceType.BuyerCustomerParty.Party.PartyTaxScheme.CompanyID.Value;
            }

            if ((invoiceType.BuyerCustomerParty.Party.PartyTaxScheme != null) && (invoiceType.BuyerCustomerParty.Party.PartyTaxScheme.RegistrationName != null) && !string.IsNullOrEmpty(invoiceType.BuyerCustomerParty.Party.PartyTaxScheme.RegistrationName.Value))
            {
                efatMas.CARI_VERGIDAIRESI = invoiceType.BuyerCustomerParty.Party.PartyTaxScheme.RegistrationName.Value;
            }

            // Without a postal address, CARI_ADRES, CARI_ULKEKODU, CARI_IL and CARI_ILCE keep
            // whatever values efatMas already had. Inside this block, a missing sub-element gives
            // an empty string instead.
            if (invoiceType.BuyerCustomerParty.Party.PostalAddress != null)
            {
                efatMas.CARI_ADRES = invoiceType.BuyerCustomerParty.Party.PostalAddress.StreetName != null ? invoiceType.BuyerCustomerParty.Party.PostalAddress.StreetName.Value : string.Empty;
                efatMas.CARI_ULKEKODU = invoiceType.BuyerCustomerParty.Party.PostalAddress.Country != null && invoiceType.BuyerCustomerParty.Party.PostalAddress.Country.IdentificationCode != null ? invoiceType.BuyerCustomerParty.Party.PostalAddress.Country.IdentificationCode.Value : string.Empty;

                // The country code is capped at four characters, so a six-character code keeps
                // only its first four. The null check is needed because IdentificationCode.Value
                // itself can be null.
                if ((efatMas.CARI_ULKEKODU != null) && efatMas.CARI_ULKEKODU.Length > 4)
                {
                    efatMas.CARI_ULKEKODU = efatMas.CARI_ULKEKODU.Substring(0, 4);
                }

                efatMas.CARI_IL = invoiceType.BuyerCustomerParty.Party.PostalAddress.CityName != null && invoiceType.BuyerCustomerParty.Party.PostalAddress.CityName.Value != null ? invoiceType.BuyerCustomerParty.Party.PostalAddress.CityName.Value : string.Empty;
                efatMas.CARI_ILCE = invoiceType.BuyerCustomerParty.Party.PostalAddress.CitySubdivisionName != null ? invoiceType.BuyerCustomerParty.Party.PostalAddress.CitySubdivisionName.Value : string.Empty;
            }

            // The party name is cut to its first 100 characters, so a 130-character name is stored
            // as characters 0 to 99. A missing PartyName, Name or value gives an empty string.
            efatMas.CARI_ISIM = invoiceType.BuyerCustomerParty.Party.PartyName != null && invoiceType.BuyerCustomerParty.Party.PartyName.Name != null && invoiceType.BuyerCustomerParty.Party.PartyName.Name.Value != null ? invoiceType.BuyerCustomerParty.Party.PartyName.Name.Value.Length <= 100 ? invoiceType.BuyerCustomerParty.Party.PartyName.Name.Value : invoiceType.BuyerCustomerParty.Party.PartyName.Name.Value.Substring(0, 100) : string.Empty;
            // CARIKOD prefers CARI_VERGINUMARASI. When that is null or empty, CARIKOD falls back
            // to CARI_TCKIMLIKNO, which this method never sets, so that value comes from whatever
            // populated efatMas earlier.
            efatMas.CARIKOD = !string.IsNullOrEmpty(efatMas.CARI_VERGINUMARASI) ? efatMas.CARI_VERGINUMARASI : efatMas.CARI_TCKIMLIKNO;
        }











        /// <summary>
        /// Builds one TBLEIRSKALEM per despatch line and appends it to efatMas.TblEirsKalems, keyed
        /// by efatMas.INCKEYNO. DespatchLine and each line's DeliveredQuantity are dereferenced
        /// directly, so both must be present. Only the quantity, unit, line number, item code and
        /// name, and the first order reference are read.
        /// </summary>
        private void ParseEIrsKalemForDespatch(DespatchAdviceType despatchType, TBLEIRSMAS efatMas)
        {
            for (var i = 0; i < despatchType.DespatchLine.Length; i++)
            {
                var despatchLine = despatchType.DespatchLine.ElementAt(i);
                // The unit code is normalized to empty when absent, so the truncation below never
                // sees null.
                var unitCode = despatchLine.DeliveredQuantity.unitCode ?? string.Empty;
                var sira = 0;
                if ((despatchLine.ID != null) && (despatchLine.ID.Value != null))
                {
                    // A failed parse leaves sira at 0, so every non-numeric line ID maps to SIRA
                    // 0.
                    int.TryParse(despatchLine.ID.Value, out sira);
                }

                // Here OLCUBR keeps up to three characters, so "KGM" stays "KGM". The invoice-line
                // mappings further down keep only two.
                var efatKalem = new TBLEIRSKALEM {
                    EIRSMASINC = efatMas.INCKEYNO, STRA_GCMIK = despatchLine.DeliveredQuantity.Value.ToDecimal(), OLCUBR = string.IsNullOrEmpty(unitCode) ? unitCode : unitCode.Length > 3 ? unitCode.Substring(0, 3) : unitCode, SIRA = sira
                };

                if (despatchLine.Item != null)
                {
                    // When SellersItemIdentification exists, its ID is read without a null check
                    // and passed through SafeSubstring with a limit of 35. Item.Name is also
                    // assumed present, and its value is cut to 100 characters.
                    efatKalem.STOK_KODU = despatchLine.Item.SellersItemIdentification != null ? despatchLine.Item.SellersItemIdentification.ID.Value.SafeSubstring(0, 35) : string.Empty;
                    efatKalem.STOK_ADI = despatchLine.Item.Name.Value != null ? despatchLine.Item.Name.Value.Length <= 100 ? despatchLine.Item.Name.Value : despatchLine.Item.Name.Value.Substring(0, 100) : string.Empty;
                }
                // Only the first OrderLineReference is used, and any further references on the
                // same line are ignored. Its LineID is read only when an OrderReference is
                // attached, so a bare line reference contributes nothing.
                if ((despatchLine.OrderLineReference != null) && despatchLine.OrderLineReference.Any())
                {
                    var lineRef = despatchLine.OrderLineReference.First();
                    if (lineRef.OrderReference != null)
                    {
                        int lineSira;
                        // SIPKONT is assigned only after a successful parse. An empty or
                        // non-numeric LineID therefore leaves the field at its default rather than
                        // forcing 0.
                        if ((lineRef.LineID != null) && !string.IsNullOrEmpty(lineRef.LineID.Value) && int.TryParse(lineRef.LineID.Value, out lineSira))
                        {
                            efatKalem.SIPKONT = lineSira;
                        }

                        if (lineRef.OrderReference != null)
                        {
                            // The issue date and the order number are copied independently, so
                            // either can be set without the other.
                            if (lineRef.OrderReference.IssueDate != null)
                            {
                                efatKalem.SIPARIS_TARIH = lineRef.OrderReference.IssueDate.Value;
                            }

                            if ((lineRef.OrderReference.ID != null) && (lineRef.OrderReference.ID.Value != null))
                            {
                                efatKalem.SIPARISNO = lineRef.OrderReference.ID.Value;
                            }
                        }
                    }
                }

                efatMas.TblEirsKalems.Add(efatKalem);
            }
        }

        /// <summary>
        /// Builds TBLEFATKALEM line entities from despatch lines, in the same shape ParseEFatKalem
        /// uses for invoice lines, and appends them to efatMas.TblEfatKalems. The line currency
        /// comes from the master's DOVIZTIP. Price, tax, allowance and delivery fields are not read
        /// here and keep their defaults. The line number goes into I_YEDEK1, not SIRA.
        /// </summary>
        private void ParseEfatKalemForDespatch(DespatchAdviceType despatchType, TBLEFATMAS efatMas)
        {
            for (var i = 0; i < despatchType.DespatchLine.Length; i++)
            {
                var despatchLine = despatchType.DespatchLine.ElementAt(i);
                var unitCode = despatchLine.DeliveredQuantity.unitCode ?? string.Empty;
                var sira = 0;
                if ((despatchLine.ID != null) && (despatchLine.ID.Value != null))
                {
                    int.TryParse(despatchLine.ID.Value, out sira);
                }

                // S_YEDEK2 keeps the full unit code, while OLCUBR keeps only the first two
                // characters, so "KGM" is stored as "KG" in OLCUBR and "KGM" in S_YEDEK2. Only the
                // first note is copied, through SafeSubstring with a limit of 3999.
                var efatKalem = new TBLEFATKALEM
                {
                    EFATMASINC = efatMas.INCKEYNO,
                    STRA_DOVTIP = efatMas.DOVIZTIP,
                    STRA_GCMIK = despatchLine.DeliveredQuantity.Value.ToDecimal(),
                    S_YEDEK2 = unitCode,
                    OLCUBR = string.IsNullOrEmpty(unitCode) ? unitCode : unitCode.Length > 2 ? unitCode.Substring(0, 2) : unitCode,
                    ACIKLAMA = (despatchLine.Note != null) && despatchLine.Note.Any() ? despatchLine.Note.First().Value.SafeSubstring(0, 3999) : string.Empty,
                    I_YEDEK1 = sira
                };

                if (despatchLine.Item != null)
                {
                    efatKalem.STOK_KODU = despatchLine.Item.SellersItemIdentification != null ? despatchLine.Item.SellersItemIdentification.ID.Value.SafeSubstring(0, 35) : string.Empty;
                    efatKalem.STOK_ADI = despatchLine.Item.Name.Value != null ? despatchLine.Item.Name.Value.Length <= 100 ? despatchLine.Item.Name.Value : despatchLine.Item.Name.Value.Substring(0, 100) : string.Empty;
                    // URETICI_KODU is copied without truncation and needs the manufacturer ID
                    // element whenever its identification exists. ALICI_STOK_KODU is filled only
                    // for a non-empty buyer item ID and is cut to 35 characters.
                    efatKalem.URETICI_KODU = despatchLine.Item.ManufacturersItemIdentification != null ? despatchLine.Item.ManufacturersItemIdentification.ID.Value : string.Empty;
                    efatKalem.ALICI_STOK_KODU = despatchLine.Item.BuyersItemIdentification != null && (despatchLine.Item.BuyersItemIdentification.ID != null) && !string.IsNullOrEmpty(despatchLine.Item.BuyersItemIdentification.ID.Value) ? despatchLine.Item.BuyersItemIdentification.ID.Value.Length <= 35 ? despatchLine.Item.BuyersItemIdentification.ID.Value : despatchLine.Item.BuyersItemIdentification.ID.Value.Substring(0, 35) : string.Empty;
                }

                // The same first-reference rule applies as in ParseEIrsKalemForDespatch. SIPKONT,
                // SIPARIS_TARIH and SIPARISNO come only from the first OrderLineReference, and
                // only when it has an OrderReference.
                if ((despatchLine.OrderLineReference != null) && despatchLine.OrderLineReference.Any())
                {
                    var lineRef = despatchLine.OrderLineReference.First();
                    if (lineRef.OrderReference != null)
                    {
                        int lineSira;
                        if ((lineRef.LineID != null) && !string.IsNullOrEmpty(lineRef.LineID.Value) && int.TryParse(lineRef.LineID.Value, out lineSira))
                        {
                            efatKalem.SIPKONT = lineSira;
                        }

                        if (lineRef.OrderReference != null)
                        {
                            if (lineRef.OrderReference.IssueDate != null)
                            {
                                efatKalem.SIPARIS_TARIH = lineRef.OrderReference.IssueDate.Value;
                            }

                            if ((lineRef.OrderReference.ID != null) && (lineRef.OrderReference.ID.Value != null))
                            {
                                efatKalem.SIPARISNO = lineRef.OrderReference.ID.Value;
                            }
                        }
                    }
                }

                efatMas.TblEfatKalems.Add(efatKalem);
            }
        }

        /// <summary>
        /// Converts each InvoiceLine, in array order, into a TBLEFATKALEM and fills it from the
        /// line's own elements. It then calls ParseEFatKalemTax, ParseEfatKalemDelivery,
        /// ParseDeliveryPackage and ParseEFatKalemNotes on the entity before appending it to
        /// efatMas.TblEfatKalems. InvoiceLine and each line's InvoicedQuantity are dereferenced
        /// directly, so both must be non-null.
        /// </summary>
        private void ParseEFatKalem(InvoiceType invoiceType, TBLEFATMAS efatMas)
        {
            for (var i = 0; i < invoiceType.InvoiceLine.Length; i++)
            {
                var invoiceLine = invoiceType.InvoiceLine.ElementAt(i);
                var unitCode = invoiceLine.InvoicedQuantity.unitCode ?? string.Empty;
                var sira = 0;
                if ((invoiceLine.ID != null) && (invoiceLine.ID.Value != null))
                {
                    int.TryParse(invoiceLine.ID.Value, out sira);
                }

                // The field mapping matches ParseEfatKalemForDespatch: OLCUBR holds two
                // characters, S_YEDEK2 the full code, ACIKLAMA the first note only, and I_YEDEK1
                // the parsed line number.
                var efatKalem = new TBLEFATKALEM
                {
                    EFATMASINC = efatMas.INCKEYNO,
                    STRA_DOVTIP = efatMas.DOVIZTIP,
                    STRA_GCMIK = invoiceLine.InvoicedQuantity.Value.ToDecimal(),
                    S_YEDEK2 = unitCode,
                    OLCUBR = string.IsNullOrEmpty(unitCode) ? unitCode : unitCode.Length > 2 ? unitCode.Substring(0, 2) : unitCode,
                    ACIKLAMA = (invoiceLine.Note != null) && invoiceLine.Note.Any() ? invoiceLine.Note.First().Value.SafeSubstring(0, 3999) : string.Empty,
                    I_YEDEK1 = sira
                };

                if (invoiceLine.Item != null)
                {
                    efatKalem.STOK_KODU = invoiceLine.Item.SellersItemIdentification != null ? invoiceLine.Item.SellersItemIdentification.ID.Value.SafeSubstring(0, 35) : string.Empty;
                    efatKalem.STOK_ADI = invoiceLine.Item.Name.Value != null ? invoiceLine.Item.Name.Value.Length <= 100 ? invoiceLine.Item.Name.Value : invoiceLine.Item.Name.Value.Substring(0, 100) : string.Empty;
                    efatKalem.URETICI_KODU = invoiceLine.Item.ManufacturersItemIdentification != null ? invoiceLine.Item.ManufacturersItemIdentification.ID.Value : string.Empty;
                    efatKalem.ALICI_STOK_KODU = invoiceLine.Item.BuyersItemIdentification != null && (invoiceLine.Item.BuyersItemIdentification.ID != null) && !string.IsNullOrEmpty(invoiceLine.Item.BuyersItemIdentification.ID.Value) ? invoiceLine.Item.BuyersItemIdentification.ID.Value.Length <= 35 ? invoiceLine.Item.BuyersItemIdentification.ID.Value : invoiceLine.Item.BuyersItemIdentification.ID.Value.Substring(0, 35) : string.Empty;
                }

                // F_YEDEK1 is set only when LineExtensionAmount is present; otherwise it keeps its
                // default.
                if (invoiceLine.LineExtensionAmount != null)
                {
                    efatKalem.F_YEDEK1 = invoiceLine.LineExtensionAmount.Value.ToDecimal();
                }

                // The unit price fills both STRA_BF and STRA_DOVFIAT with the same value.
                // PriceAmount is assumed present whenever Price is.
                if (invoiceLine.Price != null)
                {
                    efatKalem.STRA_BF = invoiceLine.Price.PriceAmount.Value.ToDecimal();
                    efatKalem.STRA_DOVFIAT = efatKalem.STRA_BF;
                }

                // KDV takes the percent of the first TaxSubtotal only, so a line whose subtotals
                // carry 18 and then 10 records just 18. TaxSubtotal is dereferenced without a null
                // check once TaxTotal exists.
                if ((invoiceLine.TaxTotal != null) && (invoiceLine.TaxTotal.TaxSubtotal.Length > 0))
                {
                    if (invoiceLine.TaxTotal.TaxSubtotal.First().Percent != null)
                    {
                        efatKalem.KDV = invoiceLine.TaxTotal.TaxSubtotal.First().Percent.Value.ToDecimal();
                    }
                }

                // Only the first AllowanceCharge is mapped: its amount goes to ISKTUT, and its
                // reason, or an empty string, goes to ISKACIK. Amount must be present whenever the
                // element exists.
                if ((invoiceLine.AllowanceCharge != null) && invoiceLine.AllowanceCharge.Any())
                {
                    efatKalem.ISKTUT = invoiceLine.AllowanceCharge.First().Amount.Value.ToDecimal();
                    efatKalem.ISKACIK = invoiceLine.AllowanceCharge.First().AllowanceChargeReason != null ? invoiceLine.AllowanceCharge.First().AllowanceChargeReason.Value : string.Empty;
                }

                if ((invoiceLine.OrderLineReference != null) && invoiceLine.OrderLineReference.Any())
                {
                    var lineRef = invoiceLine.OrderLineReference.First();
                    if (lineRef.OrderReference != null)
                    {
                        int lineSira;
                        if ((lineRef.LineID != null) && !string.IsNullOrEmpty(lineRef.LineID.Value) && int.TryParse(lineRef.LineID.Value, out lineSira))
                        {
                            efatKalem.SIPKONT = lineSira;
                        }

                        if (lineRef.OrderReference != null)
                        {
                            if (lineRef.OrderReference.IssueDate != null)
                            {
                                efatKalem.SIPARIS_TARIH = lineRef.OrderReference.IssueDate.Value;
                            }

                            if ((lineRef.OrderReference.ID != null) && (lineRef.OrderReference.ID.Value != null))
                            {
                                efatKalem.SIPARISNO = lineRef.OrderReference.ID.Value;
                            }
                        }
                    }
                }

                // Despatch references differ from order references. IRSKONT is set from a numeric
                // LineID even when no DocumentReference is attached, while IRSALIYE_TARIH and
                // IRSALIYENO need the DocumentReference.
                if ((invoiceLine.DespatchLineReference != null) && invoiceLine.DespatchLineReference.Any())
                {
                    var lineRef = invoiceLine.DespatchLineReference.First();
                    int lineSira;
                    if ((lineRef.LineID != null) && !string.IsNullOrEmpty(lineRef.LineID.Value) && int.TryParse(lineRef.LineID.Value, out lineSira))
                    {
                        efatKalem.IRSKONT = lineSira;
                    }

                    if (lineRef.DocumentReference != null)
                    {
                        if (lineRef.DocumentReference.IssueDate != null)
                        {
                            efatKalem.IRSALIYE_TARIH = lineRef.DocumentReference.IssueDate.Value;
                        }

                        if ((lineRef.DocumentReference.ID != null) && (lineRef.DocumentReference.ID.Value != null))
                        {
                            efatKalem.IRSALIYENO = lineRef.DocumentReference.ID.Value;
                        }
                    }
                }

                // The tax list is initialized before ParseEFatKalemTax is called on this line. All
                // four helper calls come after EFATMASINC has been assigned, which
                // ParseDeliveryPackage reads. The entity joins the master's list only after every
                // helper has run.
                efatKalem.TblEfatKalemTaxes = new List<TBLEFATKALEMTAX>();
                ParseEFatKalemTax(invoiceLine, efatKalem);
                ParseEfatKalemDelivery(invoiceLine, efatKalem);
                ParseDeliveryPackage(invoiceLine, efatKalem);
                ParseEFatKalemNotes(invoiceLine, efatKalem);
                efatMas.TblEfatKalems.Add(efatKalem);
            }
        }

        /// <summary>
        /// Flattens every TaxSubtotal from all TaxTotal entries, and then from all
        /// WithholdingTaxTotal entries, into TBLEFATMASTAX rows added through efatMas.AddTax. Both
        /// sources use an identical field mapping, and nothing set here records which source a row
        /// came from.
        /// </summary>
        private void ParseEFatMasTax(InvoiceType invoiceType, TBLEFATMAS efatMas)
        {
            // A typed null is used as the fallback, so an absent numeric element becomes null in
            // the row rather than zero, keeping a missing amount distinct from a real 0.
            decimal? defaultValue = null;
            // A null or empty TaxTotal array skips straight to the withholding section.
            if (invoiceType.TaxTotal != null && invoiceType.TaxTotal.Length > 0)
            {
                foreach (var taxTotal in invoiceType.TaxTotal)
                {
                    if (taxTotal.TaxSubtotal != null && taxTotal.TaxSubtotal.Length > 0)
                    {
                        foreach (var taxSubTotal in taxTotal.TaxSubtotal)
                        {
                            var efatTax = new TBLEFATMASTAX()
                            {
                                TAXABLEAMOUNT = taxSubTotal.TaxableAmount != null ? taxSubTotal.TaxableAmount.Value.ToDecimal() : defaultValue,
                                TAXAMOUNT = taxSubTotal.TaxAmount != null ? taxSubTotal.TaxAmount.Value.ToDecimal() : defaultValue,
                                CALCULATIONSEQUENCENUMERIC = taxSubTotal.CalculationSequenceNumeric != null ? taxSubTotal.CalculationSequenceNumeric.Value.ToDecimal() : defaultValue,
                                TRANSACTIONCURRENCYTAXAMOUNT = taxSubTotal.TransactionCurrencyTaxAmount != null ? taxSubTotal.TransactionCurrencyTaxAmount.Value.ToDecimal() : defaultValue,
                                TAXPERCENT = taxSubTotal.Percent != null ? taxSubTotal.Percent.Value.ToDecimal() : defaultValue,
                                BASEUNITMEASURE = taxSubTotal.BaseUnitMeasure != null ? taxSubTotal.BaseUnitMeasure.Value.ToDecimal() : defaultValue,
                                PERUNITAMOUNT = taxSubTotal.PerUnitAmount != null ? taxSubTotal.PerUnitAmount.Value.ToDecimal() : defaultValue
                            };

                            if (taxSubTotal.TaxCategory != null)
                            {
                                // The exemption reason is copied as-is, with null when absent and
                                // no truncation.
                                efatTax.TAXEXEMPTIONREASON = taxSubTotal.TaxCategory.TaxExemptionReason != null ? taxSubTotal.TaxCategory.TaxExemptionReason.Value : null;
                                try
                                {
                                    // Convert.ToInt32 turns code text such as "351" into 351. Text
                                    // that is not an integer throws, and the exception is
                                    // swallowed. TAXEXEMPTIONREASONCODE then stays unset, and the
                                    // rest of the row is still added.
                                    efatTax.TAXEXEMPTIONREASONCODE = taxSubTotal.TaxCategory.TaxExemptionReasonCode != null ? Convert.ToInt32(taxSubTotal.TaxCategory.TaxExemptionReasonCode.Value) : (int?)null;
                                }
                                catch
                                {
                                    // ignored
                                }

                                if (taxSubTotal.TaxCategory.TaxScheme != null)
                                {
                                    // The tax scheme name and type code are copied untruncated and
                                    // are null when absent.
                                    efatTax.NAME = taxSubTotal.TaxCategory.TaxScheme.Name != null ? taxSubTotal.TaxCategory.TaxScheme.Name.Value : null;
                                    efatTax.TAXTYPECODE = taxSubTotal.TaxCategory.TaxScheme.TaxTypeCode != null ? taxSubTotal.TaxCategory.TaxScheme.TaxTypeCode.Value : null;
                                }
                            }

                            efatMas.AddTax(efatTax);
                        }
                    }
                }
            }

            // Withholding subtotals go through exactly the same mapping as the regular ones above,
            // and a null or empty array adds nothing.
            if (invoiceType.WithholdingTaxTotal != null && invoiceType.WithholdingTaxTotal.Length > 0)
            {
                foreach (var withHoldingTaxTotal in invoiceType.WithholdingTaxTotal)
                {
                    if (withHoldingTaxTotal.TaxSubtotal != null && withHoldingTaxTotal.TaxSubtotal.Length > 0)
                    {
                        foreach (var taxSubTotal in withHoldingTaxTotal.TaxSubtotal)
                        {
                            var efatTax = new TBLEFATMASTAX()
                            {
                                TAXABLEAMOUNT = taxSubTotal.TaxableAmount != null ? taxSubTotal.TaxableAmount.Value.ToDecimal() : defaultValue,
                                TAXAMOUNT = taxSubTotal.TaxAmount != null ? taxSubTotal.TaxAmount.Value.ToDecimal() : defaultValue,
                                CALCULATIONSEQUENCENUMERIC = taxSubTotal.CalculationSequenceNumeric != null ? taxSubTotal.CalculationSequenceNumeric.Value.ToDecimal() : defaultValue,
                                TRANSACTIONCURRENCYTAXAMOUNT = taxSubTotal.TransactionCurrencyTaxAmount != null ? taxSubTotal.TransactionCurrencyTaxAmount.Value.ToDecimal() : defaultValue,
                                TAXPERCENT = taxSubTotal.Percent != null ? taxSubTotal.Percent.Value.ToDecimal() : defaultValue,
                                BASEUNITMEASURE = taxSubTotal.BaseUnitMeasure != null ? taxSubTotal.BaseUnitMeasure.Value.ToDecimal() : defaultValue,
                                PERUNITAMOUNT = taxSubTotal.PerUnitAmount != null ? taxSubTotal.PerUnitAmount.Value.ToDecimal() : defaultValue
                            };

                            if (taxSubTotal.TaxCategory != null)
                            {
                                efatTax.TAXEXEMPTIONREASON = taxSubTotal.TaxCategory.TaxExemptionReason != null ? taxSubTotal.TaxCategory.TaxExemptionReason.Value : null;
                                try
                                {
                                    // As above, a non-integer exemption code is dropped silently
                                    // while the withholding row itself is kept.
                                    efatTax.TAXEXEMPTIONREASONCODE = taxSubTotal.TaxCategory.TaxExemptionReasonCode != null ? Convert.ToInt32(taxSubTotal.TaxCategory.TaxExemptionReasonCode.Value) : (int?)null;
                                }
                                catch
                                {
                                    // ignored
                                }

                                if (taxSubTotal.TaxCategory.TaxScheme != null)
                                {
                                    efatTax.NAME = taxSubTotal.TaxCategory.TaxScheme.Name != null ? taxSubTotal.TaxCategory.TaxScheme.Name.Value : null;
                                    efatTax.TAXTYPECODE = taxSubTotal.TaxCategory.TaxScheme.TaxTypeCode != null ? taxSubTotal.TaxCategory.TaxScheme.TaxTypeCode.Value : null;
                                }
                            }

                            // One row is added per subtotal, so two withholding subtotals add two
                            // rows after all the regular tax rows.
                            efatMas.AddTax(efatTax);
                        }
                    }
                }
            }
        }
    }
}
