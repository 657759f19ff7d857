/*
 * Full view of one order, adding to the Order fields a total, description, sales rep, shipping
 * address and the discount, VAT, additional tax, cost and payable amounts. Unlike Order it has no
 * Key, no table attribute and no flattened customer id.
 */
namespace TalroVia.Models
{
    using System;
    using System.Text.Json.Serialization;

    public class OrderDetail
    {
        [JsonPropertyName("id")]
        public string? ID { get; set; }

        [JsonPropertyName("orderNumber")]
        public string? ORDERNUMBER { get; set; }

        /// <summary>
        /// ORDERDATE is non-nullable, so a missing date reads as DateTime.MinValue.
        /// </summary>
        [JsonPropertyName("orderDate")]
        public DateTime ORDERDATE { get; set; }

        [JsonPropertyName("orderType")]
        public string? ORDERTYPE { get; set; }

        /// <summary>
        /// All amounts are non-nullable doubles, so absent JSON values read as 0 and look the same
        /// as a real zero.
        /// </summary>
        [JsonPropertyName("price")]
        public double PRICE { get; set; }

        [JsonPropertyName("total")]
        public double TOTAL { get; set; }

        [JsonPropertyName("currency")]
        public Currency? currency { get; set; }

        [JsonPropertyName("customer")]
        public OrderCustomer? customer { get; set; }

        [JsonPropertyName("orderStatus")]
        public OrderStatus? orderStatus { get; set; }

        [JsonPropertyName("description")]
        public string? DESCRIPTION { get; set; }

        [JsonPropertyName("salesRep")]
        public SalesRep? salesRep { get; set; }

        [JsonPropertyName("shippingAddress")]
        public ShippingAddress? shippingAddress { get; set; }

        [JsonPropertyName("discount")]
        public double DISCOUNT { get; set; }

        [JsonPropertyName("vatTotal")]
        public double VATTOTAL { get; set; }

        [JsonPropertyName("additionalTax")]
        public double ADDITIONALTAX { get; set; }

        [JsonPropertyName("cost")]
        public double COST { get; set; }

        [JsonPropertyName("amountPayable")]
        public double AMOUNTPAYABLE { get; set; }
    }
}
