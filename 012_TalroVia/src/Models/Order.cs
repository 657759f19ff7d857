/*
 * Models an order list row keyed by ID, with date, type, price, currency, customer and status, and
 * exposes the customer's id as a flat CUSTOMER_ID so the NtMblTable attribute can name it beside
 * ID and ORDERNUMBER.
 */
namespace TalroVia.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Text.Json.Serialization;
    using TalroVia.Attributes;
    using TalroVia.Helpers;

    [NtMblTable(".", "ID", "ORDERNUMBER", "CUSTOMER_ID")]
    public class Order
    {
        [Key]
        [JsonPropertyName("id")]
        public string? ID { get; set; }

        [JsonPropertyName("orderNumber")]
        public string? ORDERNUMBER { get; set; }

        [JsonPropertyName("orderDate")]
        public DateTime ORDERDATE { get; set; }

        [JsonPropertyName("orderType")]
        public string? ORDERTYPE { get; set; }

        [JsonPropertyName("price")]
        public double PRICE { get; set; }

        [JsonPropertyName("currency")]
        public Currency? currency { get; set; }

        [JsonPropertyName("customer")]
        public OrderCustomer? customer { get; set; }

        [JsonPropertyName("orderStatus")]
        public OrderStatus? orderStatus { get; set; }


        /// <summary>
        /// Read-only and computed: the nested customer's id, or an empty string when customer is
        /// null; a customer whose id is null yields null.
        /// </summary>
        [JsonPropertyName("customer_id")]
        public string CUSTOMER_ID { get { return customer.isAssigned() ? customer!.CUSTOMER_ID! : ""; } }
    }
}
