/*
 * Models one account movement of a customer as a list row keyed by ID, with its dates, amount,
 * activity type, branch, currency and the document it belongs to; the NtMblTable attribute is
 * given "." and five property names.
 */
namespace TalroVia.Models
{
    using System.ComponentModel.DataAnnotations;
    using System.Text.Json.Serialization;
    using TalroVia.Attributes;

    [NtMblTable(".", "ID", "CODE", "TITLE", "DESCRIPTION", "DOCUMENT_ID")]
    public class CustomerTransaction
    {
        [Key]
        [JsonPropertyName("id")]
        public string? ID { get; set; }

        [JsonPropertyName("code")]
        public string? CODE { get; set; }

        [JsonPropertyName("title")]
        public string? TITLE { get; set; }

        /// <summary>
        /// Both dates are non-nullable and use the default converter, unlike the dates in
        /// LoginResultInfo, so a missing value reads as DateTime.MinValue.
        /// </summary>
        [JsonPropertyName("transactionDate")]
        public DateTime TRANSACTIONDATE { get; set; }

        [JsonPropertyName("transactionType")]
        public string? TRANSACTIONTYPE { get; set; }

        [JsonPropertyName("expiryDate")]
        public DateTime EXPIRYDATE { get; set; }

        [JsonPropertyName("price")]
        public double PRICE { get; set; }

        /// <summary>
        /// ACTIVITYTYPE is an int, so the JSON value must be a number.
        /// </summary>
        [JsonPropertyName("activityType")]
        public int ACTIVITYTYPE { get; set; }

        [JsonPropertyName("description")]
        public string? DESCRIPTION { get; set; }

        [JsonPropertyName("branchCode")]
        public string? BRANCHCODE { get; set; }

        [JsonPropertyName("currency")]
        public Currency? currency { get; set; }

        [JsonPropertyName("document")]
        public NetDocument? document { get; set; }
    }
}
