/*
 * The customer side of an order, with id, code and title and the id as Key; Order and OrderDetail
 * embed one, and Order reads CUSTOMER_ID from it.
 */
namespace TalroVia.Models
{
    using System.ComponentModel.DataAnnotations;
    using System.Text.Json.Serialization;
    using TalroVia.Attributes;

    [NtMblTable(".", "ID", "CODE", "TITLE")]
    public class OrderCustomer
    {
        [Key]
        [JsonPropertyName("id")]
        public string? CUSTOMER_ID { get; set; }


        [JsonPropertyName("code")]
        public string? CUSTOMER_CODE { get; set; }

        [JsonPropertyName("title")]
        public string? CUSTOMER_TITLE { get; set; }
    }
}
