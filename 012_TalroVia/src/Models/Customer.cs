/*
 * Models a customer list row keyed by ID, with debt, a nested currency and one communication
 * entry; the NtMblTable attribute is given "." and the names ID, CODE and TITLE.
 */
namespace TalroVia.Models
{
    using System.ComponentModel.DataAnnotations;
    using System.Text.Json.Serialization;
    using TalroVia.Attributes;

    [NtMblTable(".", "ID", "CODE", "TITLE")]
    public class Customer
    {
        [Key]
        [JsonPropertyName("id")]
        public string? ID { get; set; }

        [JsonPropertyName("code")]
        public string? CODE { get; set; }

        [JsonPropertyName("title")]
        public string? TITLE { get; set; }

        [JsonPropertyName("accountType")]
        public string? ACCOUNTTYPE { get; set; }

        [JsonPropertyName("isPersonCompany")]
        public bool ISPERSONCOMPANY { get; set; }

        /// <summary>
        /// DEBT is a non-nullable double, so a missing JSON value reads as 0.
        /// </summary>
        [JsonPropertyName("debt")]
        public double DEBT { get; set; }

        [JsonPropertyName("currency")]
        public Currency? currency { get; set; }

        [JsonPropertyName("communication")]
        public Communication? communication { get; set; }
    }
}
