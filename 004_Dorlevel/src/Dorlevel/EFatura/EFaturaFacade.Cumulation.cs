/*
 * Merges repeated document lines into one line each, for whichever of an invoice, despatch advice
 * or credit note the facade's fObj holds. For each kind, lines are grouped by an anonymous key of
 * descriptive fields. The first line of every group is found again by a filter that repeats the
 * key, and it receives the group's summed quantities and amounts and a new sequential ID. The
 * other lines of the group have Item set to null and are then dropped when the line array is
 * rebuilt. Invoices with profile IHRACAT, or EARSIVFATURA with no tax or zero tax, go to
 * CumulateForSKTS instead when GetSKTSIhracat returns true.
 */
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.MainDoc;
using System;
using System.Linq;

namespace Dorlevel.EFatura
{
    public partial class EFaturaFacade
    {

        /// <summary>
        /// Mutates fObj in place and returns nothing. The type tests compare GetType exactly, so an
        /// object of a subclass of these types matches no branch and is left unchanged.
        /// </summary>
        public void CumulateObject()
        {
            if (fObj.GetType() == typeof(InvoiceType))
            {
                InvoiceType invoice = (InvoiceType)fObj;
                bool isIhracat = invoice.ProfileID.Value == "IHRACAT" ? true : false;
                bool isEarsiv = invoice.ProfileID.Value == "EARSIVFATURA" ? true : false;
                // An EARSIVFATURA invoice stays flagged when it has no tax totals, or when its
                // first tax total amount is exactly zero; a first TaxAmount of 18, for example,
                // clears the flag.
                if (isEarsiv && invoice.TaxTotal != null && invoice.TaxTotal.Length != 0)
                {
                    isEarsiv = invoice.TaxTotal[0].TaxAmount.Value != 0 ? false : true;
                }

                // When the repository setting is on, flagged invoices skip the generic merge
                // entirely, and the return also ends the method before the other type checks.
                if (EFaturaRepository.GetSKTSIhracat() && (isIhracat || isEarsiv))
                {
                    CumulateForSKTS();
                    return;
                }

                // Anonymous types compare by value across every property, so lines merge only when
                // all key parts match exactly: name, the three item IDs, unit price as a double,
                // currency, unit code, and the ';'-joined lists of tax, withholding, allowance,
                // order, despatch and customs values. The joined lists depend on order, so the
                // same taxes listed in a different order keep lines apart. Missing parts become
                // empty strings. Quantities and amounts stay out of the key because they are what
                // gets summed.
                var invoicelines = invoice.InvoiceLine.GroupBy(line => new
                {
                    Name = line.Item.Name.Value,
                    SellersItem = line.Item.SellersItemIdentification == null ? "" : line.Item.SellersItemIdentification.ID.Value,
                    BuyersItem = line.Item.BuyersItemIdentification == null ? "" : line.Item.BuyersItemIdentification.ID.Value,
                    ManufacturerItem = line.Item.ManufacturersItemIdentification == null ? "" : line.Item.ManufacturersItemIdentification.ID.Value,
                    Amount = line.Price.PriceAmount.Value,
                    Currency = line.Price.PriceAmount.currencyID,
                    UnitCode = line.InvoicedQuantity.unitCode,
                    TaxPercent = line.TaxTotal == null ? "" : string.Join(";", line.TaxTotal.TaxSubtotal.Select(t => t.Percent.Value)),
                    TaxType = line.TaxTotal == null ? "" : string.Join(";", line.TaxTotal.TaxSubtotal.Select(t => t.TaxCategory.TaxScheme.TaxTypeCode.Value)),
                    WithHoldPercent = line.WithholdingTaxTotal == null ? "" : string.Join(";", line.WithholdingTaxTotal.SelectMany(t => t.TaxSubtotal.Select(k => k.Percent.Value))),
                    WithHoldName = line.WithholdingTaxTotal == null ? "" : string.Join(";", line.WithholdingTaxTotal.SelectMany(t => t.TaxSubtotal.Select(k => k.TaxCategory.TaxScheme.Name.Value))),
                    WithHoldTaxTypeCode = line.WithholdingTaxTotal == null ? "" : string.Join(";", line.WithholdingTaxTotal.SelectMany(t => t.TaxSubtotal.Select(k => k.TaxCategory.TaxScheme.TaxTypeCode.Value))),
                    AllowancePercent = line.AllowanceCharge == null ? "" : string.Join(";", line.AllowanceCharge.Select(t => t.MultiplierFactorNumeric.Value)),
                    AllowanceDesc = (line.AllowanceCharge == null || line.AllowanceCharge[0].AllowanceChargeReason == null) ? "" : string.Join(";", line.AllowanceCharge.Select(t => t.AllowanceChargeReason.Value)),
                    OrderID = (line.OrderLineReference == null) ? "" : string.Join(";", line.OrderLineReference.Select(t => t.OrderReference == null ? "" : t.OrderReference.ID.Value)),
                    DespatchID = (line.DespatchLineReference == null) ? "" : string.Join(";", line.DespatchLineReference.Select(t => t.DocumentReference.ID.Value)),
                    GTip = (line.Delivery == null) ? "" : string.Join(";", line.Delivery.Select(t => t.Shipment == null ? "" : string.Join( ";", t.Shipment.GoodsItem.Select(k => k.RequiredCustomsID.Value))))
                });

                // GroupBy yields groups in order of first appearance. Lines A, B, A therefore
                // become A with ID 1 and both quantities summed, followed by B with ID 2.
                int lineid = 1;

                foreach (var cumline in invoicelines)
                {
                    // These sums are taken before the surviving line is changed, because that line
                    // is itself one of the members of cumline.
                    double sumInvoicedQuantity = cumline.Sum(t => t.InvoicedQuantity.Value);
                    double sumInvoicedTaxAmount = cumline.Sum(t => t.TaxTotal == null ? 0 : t.TaxTotal.TaxAmount.Value);
                    double sumLineExtensionAmounts = cumline.Sum(t => t.LineExtensionAmount.Value);
                    // Only the first allowance's amount counts, and only for lines whose first
                    // allowance has a reason; every other line adds 0.
                    double sumAllowanceAmount = cumline.Sum(t => (t.AllowanceCharge == null || t.AllowanceCharge[0].AllowanceChargeReason == null) ? 0 : t.AllowanceCharge.First().Amount.Value);

                    // The filter repeats every key part against the live line array. The Item !=
                    // null test matters because lines merged away by earlier groups already have a
                    // null Item and would otherwise fail at Item.Name. The query is deferred and
                    // runs again at each First() call. It keeps returning the same line because
                    // none of the fields written below (quantity, amounts, ID) takes part in the
                    // match.
                    var filteredLines = invoice.InvoiceLine.Where(t =>
                        t.Item != null && t.Item.Name.Value.Equals(cumline.Key.Name) &&
                        t.Price.PriceAmount.Value.Equals(cumline.Key.Amount) &&
                        (t.Item.BuyersItemIdentification == null ? "" : t.Item.BuyersItemIdentification.ID.Value).Equals(cumline.Key.BuyersItem) &&
                        (t.Item.ManufacturersItemIdentification == null ? "" : t.Item.ManufacturersItemIdentification.ID.Value).Equals(cumline.Key.ManufacturerItem) &&
                        (t.Item.SellersItemIdentification == null ? "" : t.Item.SellersItemIdentification.ID.Value).Equals(cumline.Key.SellersItem) &&
                        t.Price.PriceAmount.currencyID.Equals(cumline.Key.Currency) &&
                        t.InvoicedQuantity.unitCode.Equals(cumline.Key.UnitCode) &&
                        (t.TaxTotal == null ? "" : string.Join(";", t.TaxTotal.TaxSubtotal.Select(k => k.Percent.Value)))
                            .Equals(cumline.Key.TaxPercent) &&
                        (t.TaxTotal == null ? "" : string.Join(";", t.TaxTotal.TaxSubtotal.Select(k => k.TaxCategory.TaxScheme.TaxTypeCode.Value)))
                            .Equals(cumline.Key.TaxType) &&
                        (t.AllowanceCharge == null ? "" : string.Join(";", t.AllowanceCharge.Select(k => k.MultiplierFactorNumeric.Value)))
                            .Equals(cumline.Key.AllowancePercent) &&
                        (t.AllowanceCharge == null || t.AllowanceCharge[0].AllowanceChargeReason == null ? "" : string.Join(";", t.AllowanceCharge.Select(k => k.AllowanceChargeReason.Value)))
                            .Equals(cumline.Key.AllowanceDesc) &&
                        (t.OrderLineReference == null ? "" : string.Join(";", t.OrderLineReference.Select(k => k.OrderReference == null ? "" : k.OrderReference.ID.Value)))
                            .Equals(cumline.Key.OrderID) &&
                        (t.DespatchLineReference == null ? "" : string.Join(";", t.DespatchLineReference.Select(k => k.DocumentReference.ID.Value)))
                            .Equals(cumline.Key.DespatchID) &&
                        (t.WithholdingTaxTotal == null ? "" : string.Join(";", t.WithholdingTaxTotal.SelectMany(k => k.TaxSubtotal.Select(l => l.Percent.Value))))
                            .Equals(cumline.Key.WithHoldPercent) &&
                        (t.WithholdingTaxTotal == null ? "" : string.Join(";", t.WithholdingTaxTotal.SelectMany(k => k.TaxSubtotal.Select(l => l.TaxCategory.TaxScheme.Name.Value))))
                            .Equals(cumline.Key.WithHoldName) &&
                        (t.WithholdingTaxTotal == null ? "" : string.Join(";", t.WithholdingTaxTotal.SelectMany(k => k.TaxSubtotal.Select(l => l.TaxCategory.TaxScheme.TaxTypeCode.Value))))
                            .Equals(cumline.Key.WithHoldTaxTypeCode) &&
                        (t.Delivery == null ? "" : string.Join(";", t.Delivery.Select(k => k.Shipment == null ? "" : string.Join(";", k.Shipment.GoodsItem.Select(l => l.RequiredCustomsID.Value)))))
                            .Equals(cumline.Key.GTip)
                    );

                    // The surviving line is the first match in document order, and it takes the
                    // group's total quantity.
                    filteredLines.First().InvoicedQuantity.Value = sumInvoicedQuantity;

                    if (filteredLines.First().TaxTotal != null)
                    {
                        filteredLines.First().TaxTotal.TaxAmount.Value = sumInvoicedTaxAmount;
                        // Group members share the same joined tax percent list, so their subtotals
                        // line up by position. Subtotal i of the survivor receives the sum of
                        // subtotal i across the group. Each sum is computed before its assignment,
                        // so the survivor's own original value is counted once.
                        for (int i = 0; i < filteredLines.First().TaxTotal.TaxSubtotal.Count(); i++)
                        {
                            filteredLines.First().TaxTotal.TaxSubtotal.ElementAt(i).TaxableAmount.Value = cumline.Sum(t => t.TaxTotal == null ? 0 : t.TaxTotal.TaxSubtotal.ElementAt(i).TaxableAmount.Value);
                            filteredLines.First().TaxTotal.TaxSubtotal.ElementAt(i).TaxAmount.Value = cumline.Sum(t => t.TaxTotal == null ? 0 : t.TaxTotal.TaxSubtotal.ElementAt(i).TaxAmount.Value);
                        }
                    }
                    // IDs restart at 1, so the survivors are numbered consecutively regardless of
                    // their old IDs.
                    filteredLines.First().ID.Value = lineid.ToString();
                    filteredLines.First().LineExtensionAmount.Value = sumLineExtensionAmounts;

                    if (filteredLines.First().WithholdingTaxTotal != null)
                    {
                        // Withholding totals are summed by position as well: total j gets the
                        // group sum of every member's total j, and each of its subtotals i gets
                        // the sum of subtotal i.
                        for (int j = 0; j < filteredLines.First().WithholdingTaxTotal.Count(); j++)
                        {
                            filteredLines.First().WithholdingTaxTotal.ElementAt(j).TaxAmount.Value = cumline.Sum(t => t.WithholdingTaxTotal == null ? 0 : t.WithholdingTaxTotal.ElementAt(j).TaxAmount.Value);
                            for (int i = 0; i < filteredLines.First().WithholdingTaxTotal.ElementAt(j).TaxSubtotal.Count(); i++)
                            {
                                filteredLines.First().WithholdingTaxTotal.ElementAt(j).TaxSubtotal.ElementAt(i).TaxAmount.Value = cumline.Sum(t => t.WithholdingTaxTotal == null ? 0 : t.WithholdingTaxTotal.ElementAt(j).TaxSubtotal.ElementAt(i).TaxAmount.Value);
                            }
                        }
                    }

                    // The allowance is updated under the same condition that decided whether
                    // amounts were added to sumAllowanceAmount. A survivor whose first allowance
                    // has no reason keeps its own amount.
                    if (filteredLines.First().AllowanceCharge != null && filteredLines.First().AllowanceCharge[0].AllowanceChargeReason != null)
                    {
                        filteredLines.First().AllowanceCharge.First().Amount.Value = sumAllowanceAmount;
                    }

                    lineid++;

                    // Nulling Item marks the duplicates for removal. They stay in the array, and
                    // are skipped by later filters, until the array is rebuilt after the loop.
                    foreach (var line in filteredLines.Skip(1))
                    {
                        line.Item = null;
                    }
                }
                // Rebuilding keeps the survivors in their original relative order and drops every
                // marked line.
                invoice.InvoiceLine = invoice.InvoiceLine.Where(t => t.Item != null).ToArray();
            }

            if (fObj.GetType() == typeof(DespatchAdviceType))
            {
                DespatchAdviceType despatchAdvice = (DespatchAdviceType)fObj;

                // The despatch key takes Price from the first invoice line of the first goods item
                // of the first shipment, or 0 when the line has no shipment. No tax or currency
                // fields take part.
                var despatchlines = despatchAdvice.DespatchLine.GroupBy(line => new
                {
                    Name = line.Item.Name.Value,
                    SellersItem = line.Item.SellersItemIdentification == null ? "" : line.Item.SellersItemIdentification.ID.Value,
                    BuyersItem = line.Item.BuyersItemIdentification == null ? "" : line.Item.BuyersItemIdentification.ID.Value,
                    ManufacturerItem = line.Item.ManufacturersItemIdentification == null ? "" : line.Item.ManufacturersItemIdentification.ID.Value,
                    Price = line.Shipment == null ? 0 : line.Shipment.First().GoodsItem.First().InvoiceLine.First().Price.PriceAmount.Value,
                    UnitCode = line.DeliveredQuantity.unitCode,
                    OrderID = (line.OrderLineReference == null) ? "" : string.Join(";", line.OrderLineReference.Select(t => t.OrderReference == null ? "" : t.OrderReference.ID.Value)),
                });

                int lineid = 1;

                foreach(var cumline in despatchlines)
                {
                    // Delivered quantities are summed across the group and become the survivor's
                    // quantity.
                    double mult = cumline.Sum(t => t.DeliveredQuantity.Value);                 
                    // The amount adds LineExtensionAmount over every shipment, goods item and
                    // nested invoice line of each member, not just the first path used for the
                    // price.
                    double amount = cumline.Sum(t => t.Shipment == null ? 0 : t.Shipment.Sum(k => k.GoodsItem.Sum(z => z.InvoiceLine.Sum(m => m.LineExtensionAmount.Value))));

                    // As in the invoice branch, the Item != null test skips lines already merged
                    // away, and the nested price is compared as a double with the same 0 default
                    // as the key.
                    var filteredLines = despatchAdvice.DespatchLine.Where(t =>
                        t.Item != null && t.Item.Name.Value.Equals(cumline.Key.Name) &&
                        (t.Shipment == null ? 0 : t.Shipment.First().GoodsItem.First().InvoiceLine.First().Price.PriceAmount.Value).Equals(cumline.Key.Price) &&
                        (t.Item.BuyersItemIdentification == null ? "" : t.Item.BuyersItemIdentification.ID.Value).Equals(cumline.Key.BuyersItem) &&
                        (t.Item.ManufacturersItemIdentification == null ? "" : t.Item.ManufacturersItemIdentification.ID.Value).Equals(cumline.Key.ManufacturerItem) &&
                        (t.Item.SellersItemIdentification == null ? "" : t.Item.SellersItemIdentification.ID.Value).Equals(cumline.Key.SellersItem) &&
                        t.DeliveredQuantity.unitCode.Equals(cumline.Key.UnitCode) &&
                        (t.OrderLineReference == null ? "" : string.Join(";", t.OrderLineReference.Select(k => k.OrderReference == null ? "" : k.OrderReference.ID.Value)))
                            .Equals(cumline.Key.OrderID)
                    );
                    filteredLines.First().DeliveredQuantity.Value = mult;
                    filteredLines.First().ID.Value = lineid.ToString();
                    if(filteredLines.First().Shipment != null)
                    {
                        // The total goes only into the first nested invoice line. Any other nested
                        // lines of the survivor keep their own amounts.
                        filteredLines.First().Shipment.First().GoodsItem.First().InvoiceLine.First().LineExtensionAmount.Value = amount;
                    }
                    lineid++;

                    foreach (var line in filteredLines.Skip(1))
                    {
                        line.Item = null;
                    }
                }
                // Drops the despatch lines whose Item was nulled, leaving one line per group.
                despatchAdvice.DespatchLine = despatchAdvice.DespatchLine.Where(t => t.Item != null).ToArray();
            }

            if (fObj.GetType() == typeof(CreditNoteType))
            {
                CreditNoteType creditNoteType = (CreditNoteType)fObj;
                // The credit note key uses a price of 0 and a null currency when Price is missing.
                // Tax parts come only from the first TaxTotal, with null subtotals skipped.
                var creditnotelines = creditNoteType.CreditNoteLine.GroupBy(line => new
                {
                    Name = line.Item.Name.Value,
                    Price = line.Price == null ? 0 : line.Price.PriceAmount.Value,
                    Currency = line.Price?.PriceAmount.currencyID,
                    UnitCode = line.CreditedQuantity.unitCode,
                    TaxPercent = line.TaxTotal == null ? "" : string.Join(";", line.TaxTotal[0].TaxSubtotal.Where(x => x != null).Select(t => t.Percent.Value)),
                    TaxType = line.TaxTotal == null ? "" : string.Join(";", line.TaxTotal[0].TaxSubtotal.Where(x => x != null).Select(t => t.TaxCategory.TaxScheme.TaxTypeCode.Value)),
                });

                int lineid = 1;

                foreach(var cumline in creditnotelines)
                {
                    double mult = cumline.Sum(t => t.CreditedQuantity.Value);
                    double amount = cumline.Sum(t => t.LineExtensionAmount.Value);
                    // Only each member's first TaxTotal amount is added.
                    double taxTotal = cumline.Sum(t => t.TaxTotal == null ? 0 : t.TaxTotal.First().TaxAmount.Value);
                    // These sums run across all non-null subtotals that have a TaxableAmount, so
                    // several subtotals collapse into one number. Two lines each holding subtotals
                    // of 100 and 50 taxable give 300.
                    double taxableAmount = cumline.Sum(t => t.TaxTotal == null ? 0 : t.TaxTotal[0].TaxSubtotal.Where(x => x != null && x.TaxableAmount != null).Sum(k => k.TaxableAmount.Value));
                    double taxAmount = cumline.Sum(t => t.TaxTotal == null ? 0 : t.TaxTotal[0].TaxSubtotal.Where(x => x != null && x.TaxableAmount != null).Sum(k => k.TaxAmount.Value));

                    // Currency is matched with the static Equals, so two lines without a Price,
                    // whose currency is null, still match.
                    var filteredLines = creditNoteType.CreditNoteLine.Where(t =>
                        t.Item != null && t.Item.Name.Value.Equals(cumline.Key.Name) &&
                        (t.TaxTotal == null ? "" : string.Join(";", t.TaxTotal[0].TaxSubtotal.Where(x => x != null).Select(k => k.Percent.Value)))
                            .Equals(cumline.Key.TaxPercent) &&
                        (t.TaxTotal == null ? "" : string.Join(";", t.TaxTotal[0].TaxSubtotal.Where(x => x != null).Select(k => k.TaxCategory.TaxScheme.TaxTypeCode.Value)))
                            .Equals(cumline.Key.TaxType) &&
                        Equals(t.Price?.PriceAmount.currencyID, cumline.Key.Currency) &&
                        (t.Price == null ? 0 : t.Price.PriceAmount.Value).Equals(cumline.Key.Price) &&
                        t.CreditedQuantity.unitCode.Equals(cumline.Key.UnitCode)
                    );
                    // The survivor takes the summed quantity, a fresh sequential ID and the summed
                    // line amount.
                    filteredLines.First().CreditedQuantity.Value = mult;
                    filteredLines.First().ID.Value = lineid.ToString();
                    filteredLines.First().LineExtensionAmount.Value = amount;

                    if (filteredLines.First().TaxTotal != null)
                    {
                        // The collapsed taxable and tax totals are written into the first subtotal
                        // only. Any further subtotals on the survivor keep their original values.
                        filteredLines.First().TaxTotal[0].TaxAmount.Value = taxTotal;
                        filteredLines.First().TaxTotal[0].TaxSubtotal.First().TaxableAmount.Value = taxableAmount;
                        filteredLines.First().TaxTotal[0].TaxSubtotal.First().TaxAmount.Value = taxAmount;
                    }

                    lineid++;

                    // Nulling Item here marks the remaining group members for removal, as in the
                    // other branches.
                    foreach (var line in filteredLines.Skip(1))
                    {
                        line.Item = null;
                    }
                }
                // Rebuilds the credit note lines without the marked duplicates, preserving the
                // order of the survivors.
                creditNoteType.CreditNoteLine = creditNoteType.CreditNoteLine.Where(t => t.Item != null).ToArray();
            }
        }
    }
}
