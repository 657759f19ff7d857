/*
 * Carries the full view of one customer: tax identity fields, e-invoice and e-dispatch flags,
 * payment type, debt, receivable and balance, a currency, a list of Communication entries and a
 * Risk object. Unlike Customer it has no Key or table attribute and holds many communication
 * entries instead of one.
 */
namespace TalroVia.Models
{
    using System.Text.Json.Serialization;

    public class CustomerDetail
    {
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

        [JsonPropertyName("taxOffice")]
        public string? TAXOFFICE { get; set; }

        [JsonPropertyName("taxNo")]
        public string? TAXNO { get; set; }

        [JsonPropertyName("tckn")]
        public string? TCKN { get; set; }

        [JsonPropertyName("eInvoice")]
        public bool EINVOICE { get; set; }

        [JsonPropertyName("eDispatch")]
        public bool EDISPATCH { get; set; }

        [JsonPropertyName("paymentType")]
        public string? PAYMENTTYPE { get; set; }

        /// <summary>
        /// The three amounts are non-nullable doubles, so absent values read as 0.
        /// </summary>
        [JsonPropertyName("debt")]
        public double DEBT { get; set; }

        [JsonPropertyName("receivable")]
        public double RECEIVABLE { get; set; }

        [JsonPropertyName("balance")]
        public double BALANCE { get; set; }

        [JsonPropertyName("currency")]
        public Currency? currency { get; set; }

        /// <summary>
        /// Null when the JSON has no communications value; an empty array gives an empty list.
        /// </summary>
        [JsonPropertyName("communications")]
        public List<Communication>? communications { get; set; }

        [JsonPropertyName("risk")]
        public Risk? risk { get; set; }
    }
}
