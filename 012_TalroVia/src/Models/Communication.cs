/*
 * Holds one contact and location entry of a customer for JSON exchange, mapping camel-case JSON
 * names onto upper-case properties; Customer embeds a single entry while CustomerDetail carries a
 * list of them.
 */
namespace TalroVia.Models
{
    using System.Text.Json.Serialization;

    public class Communication
    {
        [JsonPropertyName("id")]
        public string? COMMUNICATION_ID { get; set; }

        [JsonPropertyName("type")]
        public string? COMMUNICATION_TYPE { get; set; }

        /// <summary>
        /// Latitude and longitude are nullable, so a missing coordinate stays null rather than
        /// reading as 0.
        /// </summary>
        [JsonPropertyName("latitude")]
        public double? COMMUNICATION_LATITUDE { get; set; }

        [JsonPropertyName("longitude")]
        public double? COMMUNICATION_LONGITUDE { get; set; }

        [JsonPropertyName("address")]
        public string? COMMUNICATION_ADDRESS { get; set; }

        [JsonPropertyName("postCode")]
        public string? COMMUNICATION_POSTCODE { get; set; }

        /// <summary>
        /// The two flags are plain bools, so absent JSON values read as false.
        /// </summary>
        [JsonPropertyName("eInvoice")]
        public bool COMMUNICATION_EINVOICE { get; set; }

        [JsonPropertyName("eDispatch")]
        public bool COMMUNICATION_EDISPATCH { get; set; }

        [JsonPropertyName("telephone")]
        public string? COMMUNICATION_TELEPHONE { get; set; }

        [JsonPropertyName("fax")]
        public string? COMMUNICATION_FAX { get; set; }

        [JsonPropertyName("eMail")]
        public string? COMMUNICATION_EMAIL { get; set; }

        [JsonPropertyName("website")]
        public string? COMMUNICATION_WEBSITE { get; set; }
    }
}
