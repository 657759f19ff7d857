/*
 * Merges the lines of an invoice held in the shared field fObj so that lines with identical item,
 * price, unit, currency, tax, withholding, allowance, order, despatch and customs data become one
 * line. GroupBy builds the groups and a second filter over the same line array selects each
 * group's lines again. The first such line takes the summed quantities, amounts and numeric text
 * fields and a new sequential ID. The other lines get a null Item and are dropped at the end. The
 * invoice's monetary totals are then shifted to the new tax-exclusive sum.
 */
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.Enums;
using Dorlevel.EFatura.WebService;
using NReco.PdfGenerator;
using System;
using System.Globalization;
using System.Linq;

namespace Dorlevel.EFatura
{
    public partial class EFaturaFacade
    {
        /// <summary>
        /// Changes fObj in place and returns nothing; any other document type in fObj is left
        /// untouched.
        /// </summary>
        private void CumulateForSKTS()
        {


            // The type check is exact, so only an object whose runtime type is InvoiceType is
            // merged.
            if (fObj.GetType() == typeof(MainDoc.InvoiceType))
            {
                // Adds up each group's rounded line-extension sum; it later replaces
                // TaxExclusiveAmount.
                var totalAmount = 0.0;
                MainDoc.InvoiceType invoice = (MainDoc.InvoiceType)fObj;
                // For the IHRACAT profile the seller, buyer and manufacturer IDs are blanked in
                // the key, so lines that differ only in those IDs still merge.
                bool IsIhracat = invoice.ProfileID.Value == "IHRACAT" ? true : false;


                // The anonymous-type key compares every property by value, and list-valued parts
                // are joined with ";" into one string. Groups come out in the order their keys
                // first appear, which sets the new line numbering.
                var group = invoice.InvoiceLine.GroupBy(line => new
                {
                    Name = line.Item.Name.Value,
                    SellersItem = IsIhracat || line.Item.SellersItemIdentification == null ? "" : line.Item.SellersItemIdentification.ID.Value,
                    BuyersItem = IsIhracat ? "" : (line.Item.BuyersItemIdentification == null ? "" : line.Item.BuyersItemIdentification.ID.Value),
                    ManufacturerItem = IsIhracat ? "" : (line.Item.ManufacturersItemIdentification == null ? "" : line.Item.ManufacturersItemIdentification.ID.Value),
                    Amount = line.Price.PriceAmount.Value,
                    Currency = line.Price.PriceAmount.currencyID,
                    UnitCode = line.InvoicedQuantity.unitCode,
                    TaxPercent = line.TaxTotal == null ? "" : string.Join(";", line.TaxTotal.TaxSubtotal.Select(t => t.Percent.Value)),
                    TaxType = line.TaxTotal == null ? "" : string.Join(";", line.TaxTotal.TaxSubtotal.Select(t => t.TaxCategory.TaxScheme.TaxTypeCode.Value)),
                    WithHoldPercent = line.WithholdingTaxTotal == null ? "" : string.Join(";", line.WithholdingTaxTotal.SelectMany(t => t.TaxSubtotal.Select(k => k.Percent.Value))),
                    WithHoldName = line.WithholdingTaxTotal == null ? "" : string.Join(";", line.WithholdingTaxTotal.SelectMany(t => t.TaxSubtotal.Select(k => k.TaxCategory.TaxScheme.Name.Value))),
                    WithHoldTaxTypeCode = line.WithholdingTaxTotal == null ? "" : string.Join(";", line.WithholdingTaxTotal.SelectMany(t => t.TaxSubtotal.Select(k => k.TaxCategory.TaxScheme.TaxTypeCode.Value))),
                    AllowancePercent = line.AllowanceCharge == null ? "" : string.Join(";", line.AllowanceCharge.Select(t => t.MultiplierFactorNumeric.Value)),
                    AllowanceDesc = line.AllowanceCharge == null || line.AllowanceCharge[0].AllowanceChargeReason == null ? "" : string.Join(";", line.AllowanceCharge.Select(t => t.AllowanceChargeReason.Value)),
                    OrderID = line.OrderLineReference == null ? "" : string.Join(";", line.OrderLineReference.Select(t => t.OrderReference == null ? "" : t.OrderReference.ID.Value)),
                    DespatchID = line.DespatchLineReference == null ? "" : string.Join(";", line.DespatchLineReference.Select(t => t.DocumentReference.ID.Value)),
                    GTip = line.Delivery == null ? "" : string.Join(";", line.Delivery.Select(t => t.Shipment == null ? "" : string.Join(";", t.Shipment.GoodsItem.Select(l => l.RequiredCustomsID.Value)))),

                },
                (k) => k).ToArray();


                // Surviving lines are renumbered 1, 2, 3… in group order, whatever their old IDs
                // were.
                var lineid = 1;
                foreach (var item in group)
                {
                    // Tax amount is summed with a missing TaxTotal counted as 0.
                    var sumInvoicedQuantity = item.Sum(t => t.InvoicedQuantity.Value);
                    var sumInvoicedTaxAmount = item.Sum(t => t.TaxTotal == null ? 0.0 : t.TaxTotal.TaxAmount.Value);
                    // Only the line-extension sum is rounded, to 2 decimals with halves away from
                    // zero: 10.005 + 10.0 = 20.005 becomes 20.01.
                    var sumLineExtensionAmounts = Math.Round(item.Sum(t => t.LineExtensionAmount.Value), 2, MidpointRounding.AwayFromZero);


                    // BrandName, ModelName, Description and the seller item ID are read as numbers
                    // after a comma becomes a dot ("1,5" → 1.5). A missing field counts as 0, and
                    // text that is not numeric makes double.Parse throw.
                    var sumBrandNames = item.Sum(t => t.Item.BrandName == null ? 0.0 : double.Parse(t.Item.BrandName.Value.Replace(",", "."), CultureInfo.InvariantCulture));
                    var sumModelNames = item.Sum(t => t.Item.ModelName == null ? 0.0 : double.Parse(t.Item.ModelName.Value.Replace(",", "."), CultureInfo.InvariantCulture));
                    var sumDescriptions = item.Sum(t => t.Item.Description == null ? 0.0 : double.Parse(t.Item.Description.Value.Replace(",", "."), CultureInfo.InvariantCulture));
                    var sumSellersItemIds = item.Sum(t => t.Item.SellersItemIdentification == null ? 0.0 : double.Parse(t.Item.SellersItemIdentification.ID.Value.Replace(",", "."), CultureInfo.InvariantCulture));


                    // Selects again from invoice.InvoiceLine, in original order, the lines whose
                    // recomputed key fields equal this group's key; lines whose Item is already
                    // null are skipped. The first match is the line that survives.
                    var filteredLines = invoice.InvoiceLine.Where(t => t.Item != null && t.Item.Name.Value.Equals(item.Key.Name) &&
                    t.Price.PriceAmount.Value.Equals(item.Key.Amount) &&
                    (t.Item.BuyersItemIdentification == null || IsIhracat ? "" : t.Item.BuyersItemIdentification.ID.Value).Equals(item.Key.BuyersItem) &&
                    (t.Item.ManufacturersItemIdentification == null || IsIhracat ? "" : t.Item.ManufacturersItemIdentification.ID.Value).Equals(item.Key.ManufacturerItem) &&
                    (t.Item.SellersItemIdentification == null || IsIhracat ? "" : t.Item.SellersItemIdentification.ID.Value).Equals(item.Key.SellersItem) &&
                    t.Price.PriceAmount.currencyID.Equals(item.Key.Currency) &&
                    t.InvoicedQuantity.unitCode.Equals(item.Key.UnitCode) &&
                    ((t.TaxTotal == null ? "" : string.Join(";", t.TaxTotal.TaxSubtotal.Select(k => k.Percent.Value))).Equals(item.Key.TaxPercent)) &&
                    ((t.TaxTotal == null ? "" : string.Join(";", t.TaxTotal.TaxSubtotal.Select(k => k.TaxCategory.TaxScheme.TaxTypeCode.Value))).Equals(item.Key.TaxType)) &&
                    ((t.AllowanceCharge == null ? "" : string.Join(";", t.AllowanceCharge.Select(k => k.MultiplierFactorNumeric.Value))).Equals(item.Key.AllowancePercent)) &&
                    ((t.AllowanceCharge == null || t.AllowanceCharge[0].AllowanceChargeReason == null ? "" : string.Join(";", t.AllowanceCharge.Select(k => k.AllowanceChargeReason.Value))).Equals(item.Key.AllowanceDesc)) &&
                    ((t.OrderLineReference == null ? "" : string.Join(";", t.OrderLineReference.Select(k => k.OrderReference == null ? "" : k.OrderReference.ID.Value))).Equals(item.Key.OrderID)) &&
                    ((t.DespatchLineReference == null ? "" : string.Join(";", t.DespatchLineReference.Select(k => k.DocumentReference.ID.Value))).Equals(item.Key.DespatchID)) &&
                    ((t.WithholdingTaxTotal == null ? "" : string.Join(";", t.WithholdingTaxTotal.SelectMany(k => k.TaxSubtotal.Select(l => l.Percent.Value)))).Equals(item.Key.WithHoldPercent)) &&
                    ((t.WithholdingTaxTotal == null ? "" : string.Join(";", t.WithholdingTaxTotal.SelectMany(k => k.TaxSubtotal.Select(l => l.TaxCategory.TaxScheme.Name.Value)))).Equals(item.Key.WithHoldName)) &&
                    ((t.WithholdingTaxTotal == null ? "" : string.Join(";", t.WithholdingTaxTotal.SelectMany(k => k.TaxSubtotal.Select(l => l.TaxCategory.TaxScheme.TaxTypeCode.Value)))).Equals(item.Key.WithHoldTaxTypeCode)) &&
                    ((t.Delivery == null ? "" : string.Join(";", t.Delivery.Select(k => k.Shipment == null ? "" : string.Join(";", k.Shipment.GoodsItem.Select(l => l.RequiredCustomsID.Value))))).Equals(item.Key.GTip))).ToList();

                    // Example: two lines priced 10 with quantities 3 and 2 leave the first with
                    // quantity 5.
                    filteredLines.First().InvoicedQuantity.Value = sumInvoicedQuantity;

                    if (filteredLines.First().TaxTotal != null)
                    {
                        filteredLines.First().TaxTotal.TaxAmount.Value = sumInvoicedTaxAmount;
                        // Tax subtotals are matched by position: slot i of the survivor gets the
                        // sum of slot i from every line in the group.
                        for (int i = 0; i < filteredLines.First().TaxTotal.TaxSubtotal.Count(); i++)
                        {
                            filteredLines.First().TaxTotal.TaxSubtotal.ElementAt(i).TaxableAmount.Value = item.Sum(t => t.TaxTotal == null ? 0.0 : t.TaxTotal.TaxSubtotal.ElementAt(i).TaxableAmount.Value);
                            filteredLines.First().TaxTotal.TaxSubtotal.ElementAt(i).TaxAmount.Value = item.Sum(t => t.TaxTotal == null ? 0.0 : t.TaxTotal.TaxSubtotal.ElementAt(i).TaxAmount.Value);
                        }

                    }



                    // The ID becomes the group's sequence number as a string.
                    filteredLines.First().ID.Value = lineid.ToString();
                    filteredLines.First().LineExtensionAmount.Value = sumLineExtensionAmounts;

                    // The running total uses the rounded group sum, so it can differ slightly from
                    // the sum of the raw line amounts.
                    totalAmount = totalAmount + sumLineExtensionAmounts;




                    // Withholding totals are summed by position at two levels: each total j and
                    // each subtotal i within it.
                    if (filteredLines.First().WithholdingTaxTotal != null)
                    {
                        for (int j = 0; j < filteredLines.First().WithholdingTaxTotal.Count(); j++)
                        {
                            filteredLines.First().WithholdingTaxTotal.ElementAt(j).TaxAmount.Value = item.Sum(t => t.WithholdingTaxTotal == null ? 0.0 : t.WithholdingTaxTotal.ElementAt(j).TaxAmount.Value);
                            for (int i = 0; i < filteredLines.First().WithholdingTaxTotal.ElementAt(j).TaxSubtotal.Count(); i++)
                            {
                                filteredLines.First().WithholdingTaxTotal.ElementAt(j).TaxSubtotal.ElementAt(i).TaxAmount.Value = item.Sum(t => t.WithholdingTaxTotal == null ? 0.0 : t.WithholdingTaxTotal.ElementAt(j).TaxSubtotal.ElementAt(i).TaxAmount.Value);
                            }
                        }
                    }
                    // The summed numbers are written back with Convert.ToString, which formats
                    // using the current culture. Fields that are null on the surviving line stay
                    // null even if other lines in the group had values.
                    if (filteredLines.First().Item.SellersItemIdentification != null) filteredLines.First().Item.SellersItemIdentification.ID.Value = Convert.ToString(sumSellersItemIds);
                    if (filteredLines.First().Item.ModelName != null) filteredLines.First().Item.ModelName.Value = Convert.ToString(sumModelNames);
                    if (filteredLines.First().Item.BrandName != null) filteredLines.First().Item.BrandName.Value = Convert.ToString(sumBrandNames);
                    if (filteredLines.First().Item.Description != null) filteredLines.First().Item.Description.Value = Convert.ToString(sumDescriptions);
                    // Advances only once per group, so numbering stays consecutive.
                    lineid++;
                    //remaining items
                    foreach (var it in filteredLines.Skip(1))
                        it.Item = null;



                }





                // Keeps the gap between the old inclusive and exclusive amounts and moves the base
                // to the new total: old exclusive 100, inclusive 118, new total 99.99 gives
                // inclusive 117.99.
                invoice.LegalMonetaryTotal.TaxInclusiveAmount.Value = totalAmount + invoice.LegalMonetaryTotal.TaxInclusiveAmount.Value - invoice.LegalMonetaryTotal.TaxExclusiveAmount.Value;
                // PayableAmount is shifted by the same difference between the new total and the
                // old exclusive amount.
                invoice.LegalMonetaryTotal.PayableAmount.Value = totalAmount + invoice.LegalMonetaryTotal.PayableAmount.Value - invoice.LegalMonetaryTotal.TaxExclusiveAmount.Value;
                // Must come after the two lines above, which still read the old
                // TaxExclusiveAmount.
                invoice.LegalMonetaryTotal.TaxExclusiveAmount.Value = totalAmount;

                // Removes the lines emptied inside the loop, leaving one line per group.
                invoice.InvoiceLine = invoice.InvoiceLine.Where(t => t.Item != null).ToArray();

            }

        }
    }
}
